/*
 * Builds in code the visual tree for a vote screen. It is a two-row grid: the top row holds a vote
 * control, a message shown when voting is off, and a round share button floating over them, and
 * the bottom row is a colored bar with check-in and send-vote image buttons. Every element takes
 * its data from bindings to property paths on the inherited binding context, so this method only
 * wires paths and creates no data. Converters and colors are looked up in
 * Application.Current.Resources, so those keys must be registered before the method is called.
 */
namespace SELDENOR.Mobile.Vote {
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using SELDENOR.Mobile.Vote.Controls;
	using SELDENOR.Mobile.Vote.Extensions;
	using SELDENOR.Mobile.Vote.Behaviors;
	using ImageCircle.Forms.Plugin.Abstractions;

	public partial class App : Application {

		private sealed partial class VoteDataTemplate {
			/// <summary>
			/// Builds a new tree on each call and returns the root Grid typed as object. Its
			/// visibility follows SecondContent.HasVote.
			/// </summary>
			internal object LoadDataTemplate() {
				// Resolves an embedded image resource through the markup extension. It passes a
				// null service provider, so resolution relies only on the Source path.
				ImageSource LoadImage(string source) =>
					(ImageSource)new ImageResourceExtension { Source = source }.ProvideValue(null);

				// Both buttons are created before the bar because the bar's trigger uses them as
				// binding sources before they are configured.
				var checkInButton = new SELDENOR.Mobile.Vote.Controls.ImageButton();
				var sendVoteButton = new SELDENOR.Mobile.Vote.Controls.ImageButton();
				// A StyleId is assigned only when none exists, so an identifier set elsewhere is
				// kept.
				if(checkInButton.StyleId == null) checkInButton.StyleId = "checkInButton";
				if(sendVoteButton.StyleId == null) sendVoteButton.StyleId = "sendVoteButton";

				var rootGrid = new Grid();
				rootGrid.SetBinding(VisualElement.IsVisibleProperty, "SecondContent.HasVote");
				rootGrid.VerticalOptions = LayoutOptions.FillAndExpand;
				// Row 0 takes all height left over after row 1, which sizes itself to the 60-unit
				// button bar.
				rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var contentStack = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };

				var voteControl = new VoteControl();
				voteControl.SetBinding(VoteControl.VoteDataProperty, "VoteData");
				voteControl.SetBinding(VoteControl.AnswerSelectedCommandProperty, "AnswerSelectedCommand");
				voteControl.SetBinding(VoteControl.CheckInCommandProperty, "CheckInCommand");
				voteControl.SetBinding(VoteControl.IsWaitingForResultProperty, "IsWaitingForResults");
				voteControl.SetBinding(VisualElement.IsVisibleProperty, "IsVoteEnabled");
				voteControl.SetBinding(VoteControl.IsResultDownloadErrorProperty, "IsResultDownloadError");
				voteControl.SetBinding(VoteControl.DesignConfigProperty, "ProgramViewModel.ProgramDesignConfig");
				voteControl.SetBinding(VoteControl.IsCheckInSuccessProperty, "IsCheckInSuccess");
				// TwoWay bindings write the user's answer, score and scroll selections back into
				// the context.
				voteControl.SetBinding(VoteControl.SelectedAnswersProperty, "SelectedAnswers", BindingMode.TwoWay);
				voteControl.VerticalOptions = LayoutOptions.FillAndExpand;
				voteControl.SetBinding(VoteControl.ScoreValueProperty, "ScoreValue", BindingMode.TwoWay);
				voteControl.SetBinding(VoteControl.AppDictionaryProperty, "ProgramViewModel.AppDictionary");
				voteControl.SetBinding(VoteControl.SelectedScrollAnswer1Property, "SelectedScrollAnswer1", BindingMode.TwoWay);
				voteControl.SetBinding(VoteControl.SelectedScrollAnswer2Property, "SelectedScrollAnswer2", BindingMode.TwoWay);
				contentStack.Children.Add(voteControl);

				var closedMessageGrid = new Grid { Padding = new Thickness(12, 0) };
				// This binds the same IsVoteEnabled path as the vote control, but through the
				// inverse converter, so only one of the two is visible at a time.
				closedMessageGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVoteEnabled",
					converter: (IValueConverter)Application.Current.Resources["InverseBooleanConverter"]));

				var closedMessageLabel = new Label();
				// The indexer path looks up a localized text by key in the dictionary's Values
				// collection.
				closedMessageLabel.SetBinding(Label.TextProperty, "ProgramViewModel.AppDictionary.Values[SecondScreenPage_CheckInClosedMessage]");
				closedMessageLabel.LineBreakMode = LineBreakMode.WordWrap;
				closedMessageLabel.TextColor = (Color)Application.Current.Resources["MainTextColor"];
				closedMessageGrid.Children.Add(closedMessageLabel);
				contentStack.Children.Add(closedMessageGrid);
				rootGrid.Children.Add(contentStack);

				// The share button shares row 0 with the content stack. Its End alignments pin it
				// to the bottom-right corner, drawn over the content.
				var shareButton = new CircleImage();
				Grid.SetRow(shareButton, 0);
				shareButton.VerticalOptions = LayoutOptions.End;
				shareButton.HorizontalOptions = LayoutOptions.End;
				shareButton.WidthRequest = 60d;
				shareButton.HeightRequest = 60d;
				shareButton.Margin = new Thickness(12d);
				// The fill uses the same accent color as the bar below, with the converter
				// parameter "0.8" that the bar's binding does not pass.
				shareButton.SetBinding(CircleImage.FillColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.AccentColor",
					converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"],
					converterParameter: "0.8"));
				shareButton.SetBinding(VisualElement.IsVisibleProperty, "IsShareEnabled");
				// Both platform images are loaded eagerly, and OnPlatform picks one at runtime.
				shareButton.Source = new OnPlatform<ImageSource> {
					Android = LoadImage("SELDENOR.Mobile.Vote.Images.Icons.Share_Android.png"),
					iOS = LoadImage("SELDENOR.Mobile.Vote.Images.Icons.Share_iOS.png")
				};
				var shareTap = new TapGestureRecognizer();
				shareTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShareContentCommand");
				shareButton.GestureRecognizers.Add(shareTap);
				rootGrid.Children.Add(shareButton);

				var buttonBar = new Grid();
				Grid.SetRow(buttonBar, 1);
				buttonBar.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.AccentColor",
					converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"]));
				buttonBar.HeightRequest = 60d;
				// This is the bar's base visibility. The trigger below overrides it while active
				// and restores it when any condition stops holding.
				buttonBar.IsVisible = true;

				// Hides the bar only while both buttons are invisible, so an empty 60-unit colored
				// strip is not left on screen.
				var hideEmptyBarTrigger = new MultiTrigger(typeof(Grid));
				hideEmptyBarTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsVisible", source: checkInButton), Value = "False" });
				hideEmptyBarTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsVisible", source: sendVoteButton), Value = "False" });
				hideEmptyBarTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
				buttonBar.Triggers.Add(hideEmptyBarTrigger);

				checkInButton.SetBinding(SELDENOR.Mobile.Vote.Controls.ImageButton.CommandProperty, "CheckInCommand");
				checkInButton.VerticalOptions = LayoutOptions.Center;
				// Hidden by default. It becomes visible only through the trigger below, when
				// check-in is enabled, open and not yet successful.
				checkInButton.IsVisible = false;
				checkInButton.Source = LoadImage("SELDENOR.Mobile.Vote.Images.Buttons.Active.png");
				checkInButton.SourceDisabled = LoadImage("SELDENOR.Mobile.Vote.Images.Buttons.Inactive.png");
				checkInButton.SetBinding(SELDENOR.Mobile.Vote.Controls.ImageButton.TextProperty, "ProgramViewModel.AppDictionary.Values[SecondScreenPage_ButtonCheckInLabel]");
				checkInButton.TextColor = (Color)Application.Current.Resources["MainTextColor"];

				var showCheckInTrigger = new MultiTrigger(typeof(SELDENOR.Mobile.Vote.Controls.ImageButton));
				showCheckInTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("VoteData.IsCheckInEnabled"), Value = "True" });
				showCheckInTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("VoteData.IsCheckInOpen"), Value = "True" });
				showCheckInTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsCheckInSuccess"), Value = "False" });
				showCheckInTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
				checkInButton.Triggers.Add(showCheckInTrigger);

				// Check-in is 50 units high on Android, while send-vote is 40 there, so the two
				// buttons differ in height on that platform.
				checkInButton.HeightRequest = new OnPlatform<double> { WinPhone = 50d, Android = 50d, iOS = 40d };

				// Pulses the button to 1.1 scale, repeating indefinitely, while the context's
				// IsCheckInAlarm is true.
				var checkInPulse = new ScaleAnimationBehavior();
				checkInPulse.SetBinding(ScaleAnimationBehavior.IsAnimationRunningProperty, "VoteData.IsCheckInAlarm");
				checkInPulse.Scale = 1.1;
				checkInPulse.IsIndeterminate = true;
				checkInButton.Behaviors.Add(checkInPulse);
				// No row or column is set, so both buttons sit in the same cell of the bar.
				buttonBar.Children.Add(checkInButton);

				sendVoteButton.SetBinding(SELDENOR.Mobile.Vote.Controls.ImageButton.CommandProperty, "SendVoteCommand");
				// Unlike check-in, this visibility comes straight from one context property rather
				// than from a trigger.
				sendVoteButton.SetBinding(VisualElement.IsVisibleProperty, "IsSendVoteButtonVisible");
				sendVoteButton.Source = LoadImage("SELDENOR.Mobile.Vote.Images.Buttons.Active.png");
				sendVoteButton.SourceDisabled = LoadImage("SELDENOR.Mobile.Vote.Images.Buttons.Inactive.png");
				sendVoteButton.SetBinding(SELDENOR.Mobile.Vote.Controls.ImageButton.TextProperty, "SendButtonTitle");
				sendVoteButton.TextColor = (Color)Application.Current.Resources["MainTextColor"];

				sendVoteButton.HeightRequest = new OnPlatform<double> { WinPhone = 50d, Android = 40d, iOS = 40d };

				var sendVotePulse = new ScaleAnimationBehavior();
				// Same pulse as check-in, but it is driven by IsVoteAlarm.
				sendVotePulse.SetBinding(ScaleAnimationBehavior.IsAnimationRunningProperty, "VoteData.IsVoteAlarm");
				sendVotePulse.Scale = 1.1;
				sendVotePulse.IsIndeterminate = true;
				sendVoteButton.Behaviors.Add(sendVotePulse);
				buttonBar.Children.Add(sendVoteButton);

				rootGrid.Children.Add(buttonBar);
				// The bar is added last, so it is drawn above earlier children of the root grid.
				return rootGrid;
			}
		}
	}
}
