namespace SELDENOR.Mobile.Vote {
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using SELDENOR.Mobile.Vote.Controls;
	using SELDENOR.Mobile.Vote.Extensions;
	using SELDENOR.Mobile.Vote.Behaviors;

	public partial class App : global::Xamarin.Forms.Application {

		private sealed partial class VoteDataTemplate {
			/// <summary>
			/// Builds the vote page tree in code; every binding path is resolved against the page's
			/// binding context, which must expose VoteData, ProgramViewModel and the vote commands.
			/// </summary>
			internal object LoadDataTemplate() {
				ImageSource LoadImage(string source) =>
					(ImageSource)((IMarkupExtension)new ImageResourceExtension { Source = source }).ProvideValue(null);

				var __control10 = new SELDENOR.Mobile.Vote.Controls.ImageButton();
				var __control11 = new SELDENOR.Mobile.Vote.Controls.ImageButton();
				// StyleIds are set first so both buttons carry their names before they are
				// referenced as binding sources by the bar's trigger.
				if(__control10.StyleId == null) __control10.StyleId = "checkInButton";
				if(__control11.StyleId == null) __control11.StyleId = "sendVoteButton";

				var __control5 = new Grid();
				__control5.SetBinding(VisualElement.IsVisibleProperty, "SecondContent.HasVote");
				__control5.VerticalOptions = LayoutOptions.FillAndExpand;
				// Row 0 takes all remaining height for the vote content and share icon; row 1
				// sizes to the button bar.
				__control5.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
				__control5.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var __control3 = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };

				var __control8 = new VoteControl();
				__control8.SetBinding(VoteControl.VoteDataProperty, "VoteData");
				__control8.SetBinding(VoteControl.AnswerSelectedCommandProperty, "AnswerSelectedCommand");
				__control8.SetBinding(VoteControl.CheckInCommandProperty, "CheckInCommand");
				__control8.SetBinding(VoteControl.IsWaitingForResultProperty, "IsWaitingForResults");
				__control8.SetBinding(VisualElement.IsVisibleProperty, "IsVoteEnabled");
				__control8.SetBinding(VoteControl.IsResultDownloadErrorProperty, "IsResultDownloadError");
				__control8.SetBinding(VoteControl.DesignConfigProperty, "ProgramViewModel.ProgramDesignConfig");
				__control8.SetBinding(VoteControl.IsCheckInSuccessProperty, "IsCheckInSuccess");
				// Answers, score and scroll picks are two-way so choices made in the control flow
				// back to the view model before SendVoteCommand runs.
				__control8.SetBinding(VoteControl.SelectedAnswersProperty, "SelectedAnswers", BindingMode.TwoWay);
				__control8.VerticalOptions = LayoutOptions.FillAndExpand;
				__control8.SetBinding(VoteControl.ScoreValueProperty, "ScoreValue", BindingMode.TwoWay);
				__control8.SetBinding(VoteControl.AppDictionaryProperty, "ProgramViewModel.AppDictionary");
				__control8.SetBinding(VoteControl.SelectedScrollAnswer1Property, "SelectedScrollAnswer1", BindingMode.TwoWay);
				__control8.SetBinding(VoteControl.SelectedScrollAnswer2Property, "SelectedScrollAnswer2", BindingMode.TwoWay);
				__control3.Children.Add(__control8);

				var __control2 = new Grid { Padding = new Thickness(12, 0) };
				// Shows the check-in-closed notice only while voting is off, so it and the vote
				// control never appear together.
				__control2.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVoteEnabled",
					converter: (IValueConverter)Application.Current.Resources["InverseBooleanConverter"]));

				var __control = new Label();
				// The text comes from the dictionary entry keyed
				// SecondScreenPage_CheckInClosedMessage.
				__control.SetBinding(Label.TextProperty, "ProgramViewModel.AppDictionary.Values[SecondScreenPage_CheckInClosedMessage]");
				__control.LineBreakMode = LineBreakMode.WordWrap;
				__control.TextColor = (Color)Application.Current.Resources["MainTextColor"];
				__control2.Children.Add(__control);
				__control3.Children.Add(__control2);
				__control5.Children.Add(__control3);

				var __control9 = new CircleImage();
				// Placed in row 0 with the content and aligned bottom-right, so the share icon
				// floats over the vote control rather than taking its own row.
				Grid.SetRow(__control9, 0);
				__control9.VerticalOptions = LayoutOptions.End;
				__control9.HorizontalOptions = LayoutOptions.End;
				__control9.WidthRequest = 60d;
				__control9.HeightRequest = 60d;
				__control9.Margin = new Thickness(12d);
				// The parameter "0.8" is passed to the color converter, tinting the circle with
				// the accent color at that setting.
				__control9.SetBinding(CircleImage.FillColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.AccentColor",
					converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"],
					converterParameter: "0.8"));
				__control9.SetBinding(VisualElement.IsVisibleProperty, "IsShareEnabled");
				var __onplatform = new OnPlatform<ImageSource> {
					Android = LoadImage("SELDENOR.Mobile.Vote.Images.Icons.Share_Android.png"),
					iOS = LoadImage("SELDENOR.Mobile.Vote.Images.Icons.Share_iOS.png")
				};
				__control9.Source = __onplatform;
				var __control4 = new TapGestureRecognizer();
				__control4.SetBinding(TapGestureRecognizer.CommandProperty, "ShareContentCommand");
				__control9.GestureRecognizers.Add(__control4);
				__control5.Children.Add(__control9);

				var __control12 = new Grid();
				Grid.SetRow(__control12, 1);
				__control12.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.AccentColor",
					converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"]));
				__control12.HeightRequest = 60d;
				__control12.IsVisible = true;

				// Collapses the 60-unit button bar when neither button is visible, so no empty
				// accent strip is left under the vote area.
				var __control13 = new MultiTrigger(typeof(Grid));
				// BindingCondition compares against the bound value's text, so the booleans are
				// matched as "False" and "True".
				__control13.Conditions.Add(new BindingCondition { Binding = new Binding("IsVisible", source: __control10), Value = "False" });
				__control13.Conditions.Add(new BindingCondition { Binding = new Binding("IsVisible", source: __control11), Value = "False" });
				__control13.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
				__control12.Triggers.Add(__control13);

				__control10.SetBinding(SELDENOR.Mobile.Vote.Controls.ImageButton.CommandProperty, "CheckInCommand");
				__control10.VerticalOptions = LayoutOptions.Center;
				// The check-in button starts hidden; only the trigger below shows it, and only
				// while check-in is enabled, open and not yet successful.
				__control10.IsVisible = false;
				__control10.Source = LoadImage("SELDENOR.Mobile.Vote.Images.Buttons.Active.png");
				__control10.SourceDisabled = LoadImage("SELDENOR.Mobile.Vote.Images.Buttons.Inactive.png");
				__control10.SetBinding(SELDENOR.Mobile.Vote.Controls.ImageButton.TextProperty, "ProgramViewModel.AppDictionary.Values[SecondScreenPage_ButtonCheckInLabel]");
				__control10.TextColor = (Color)Application.Current.Resources["MainTextColor"];

				var __control21 = new MultiTrigger(typeof(SELDENOR.Mobile.Vote.Controls.ImageButton));
				__control21.Conditions.Add(new BindingCondition { Binding = new Binding("VoteData.IsCheckInEnabled"), Value = "True" });
				__control21.Conditions.Add(new BindingCondition { Binding = new Binding("VoteData.IsCheckInOpen"), Value = "True" });
				__control21.Conditions.Add(new BindingCondition { Binding = new Binding("IsCheckInSuccess"), Value = "False" });
				__control21.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
				__control10.Triggers.Add(__control21);

				// Check-in button is 50 on Android and 40 on iOS, while the send button uses 40 on
				// both.
				var __onplatform2 = new OnPlatform<double> { WinPhone = 50d, Android = 50d, iOS = 40d };
				__control10.HeightRequest = __onplatform2;

				var __scalebehave = new ScaleAnimationBehavior();
				// Pulses the check-in button by up to 1.1 times its size for as long as
				// VoteData.IsCheckInAlarm is true.
				__scalebehave.SetBinding(ScaleAnimationBehavior.IsAnimationRunningProperty, "VoteData.IsCheckInAlarm");
				__scalebehave.Scale = 1.1;
				// Indeterminate keeps the pulse repeating instead of playing it once.
				__scalebehave.IsIndeterminate = true;
				__control10.Behaviors.Add(__scalebehave);
				__control12.Children.Add(__control10);

				__control11.SetBinding(SELDENOR.Mobile.Vote.Controls.ImageButton.CommandProperty, "SendVoteCommand");
				__control11.SetBinding(VisualElement.IsVisibleProperty, "IsSendVoteButtonVisible");
				__control11.Source = LoadImage("SELDENOR.Mobile.Vote.Images.Buttons.Active.png");
				__control11.SourceDisabled = LoadImage("SELDENOR.Mobile.Vote.Images.Buttons.Inactive.png");
				// The send button label is bound to SendButtonTitle rather than the dictionary, so
				// its text can change with vote state.
				__control11.SetBinding(SELDENOR.Mobile.Vote.Controls.ImageButton.TextProperty, "SendButtonTitle");
				__control11.TextColor = (Color)Application.Current.Resources["MainTextColor"];

				var __onplatform3 = new OnPlatform<double> { WinPhone = 50d, Android = 40d, iOS = 40d };
				__control11.HeightRequest = __onplatform3;

				var __scalebehave2 = new ScaleAnimationBehavior();
				// Same pulse for the send button, driven by VoteData.IsVoteAlarm.
				__scalebehave2.SetBinding(ScaleAnimationBehavior.IsAnimationRunningProperty, "VoteData.IsVoteAlarm");
				__scalebehave2.Scale = 1.1;
				__scalebehave2.IsIndeterminate = true;
				__control11.Behaviors.Add(__scalebehave2);
				__control12.Children.Add(__control11);

				__control5.Children.Add(__control12);
				return __control5;
			}
		}
	}
}
