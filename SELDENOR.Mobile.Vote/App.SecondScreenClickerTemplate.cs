/*
 * Builds the clicker screen as a two-row grid, with an auto-height score panel on top and a
 * tappable image filling the rest. The method sets no data itself: every value, color and command
 * comes from a binding, so the view only shows content once it receives a BindingContext and
 * updates as that context raises changes. Most colors share one path, the app design's text color
 * string, which goes through the StringToColorConverter resource. The font family, score font size
 * and converters are looked up by key in Application.Current.Resources with direct casts, so they
 * must be registered with those types before this method runs.
 */
using Newtonsoft.Json;
using SELDENOR.Mobile.Core;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote
{
	public partial class App : Application
	{
		/// <summary>
		/// Builds the clicker view in code; every binding path is relative to the
		/// SecondScreenViewModel that becomes its BindingContext.
		/// </summary>
		object LoadSecondScreenClicker()
		{
				// Row 0 sizes to the score panel's content, and row 1 is star-sized, so the image
				// gets all the remaining height.
				var baseGrid = new Grid
				{
					RowDefinitions = new RowDefinitionCollection
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Star }
					}
				};

				#region Score holder

				// Three columns: the left gets one share, a fixed 2-unit column holds the
				// separators, and the right gets two shares. On a 302-unit-wide grid that gives
				// 100 on the left and 200 on the right. Row 0 holds the titles and row 1 the
				// numbers.
				var holderGrid = new Grid
				{
					ColumnDefinitions = new ColumnDefinitionCollection
					{
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = new GridLength(2) },
						new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
					},
					RowDefinitions = new RowDefinitionCollection
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					},
				};

				#region Score texts

				#region Own score

				// Sits in column 2, row 0, aligned Start and End, so it rests at the bottom-left
				// of its cell, beside the divider and above its number.
				var sumTitleLabel = new Label
				{
					Text = "ÖSSZ",
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.End,
					FontFamily = (string)Application.Current.Resources["RationaleFontFamily"],
				};
				sumTitleLabel.SetBinding(Label.TextColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.TextColor", converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"]));
				holderGrid.Children.Add(sumTitleLabel, 2, 0);

				// Stretches vertically in the 2-unit middle column to draw a divider between the
				// two titles, colored by the same text color binding.
				var topSeparator = new BoxView
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
				};
				topSeparator.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.TextColor", converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"]));
				holderGrid.Children.Add(topSeparator, 1, 0);

				// Mirrors the right-hand title: End alignment pushes it against the divider from
				// the left, in column 0.
				var ownTitleLabel = new Label
				{
					Text = "SAJÁT",
					FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.End,
					FontFamily = (string)Application.Current.Resources["RationaleFontFamily"],
				};
				ownTitleLabel.SetBinding(Label.TextColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.TextColor", converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"]));
				holderGrid.Children.Add(ownTitleLabel, 0, 0);


				// The score font size resource is cast to double, so it must be stored as a double
				// or this cast throws.
				var sumScoreLabel = new Label
				{
					FontSize = (double)Application.Current.Resources["ClickerScoreFontSize"],
					FontAttributes = FontAttributes.Bold,
					FontFamily = (string)Application.Current.Resources["RationaleFontFamily"],
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Start,
				};
				// N0 adds group separators and drops decimals, so 12345 shows as "12,345" under an
				// English culture.
				sumScoreLabel.SetBinding(Label.TextProperty, new Binding("ClickerSumClickCount", stringFormat: "{0:N0}"));
				sumScoreLabel.SetBinding(Label.TextColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.TextColor", converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"]));
				holderGrid.Children.Add(sumScoreLabel, 2, 1);

				#endregion

				#region Actual score

				var bottomSeparator = new BoxView
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
				};
				bottomSeparator.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.TextColor", converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"]));
				holderGrid.Children.Add(bottomSeparator, 1, 1);

				// Goes in column 0, row 1, and is right-aligned so the number meets the divider
				// opposite the sum.
				var actualScoreLabel = new Label
				{
					FontSize = (double)Application.Current.Resources["ClickerScoreFontSize"],
					FontAttributes = FontAttributes.Bold,
					FontFamily = (string)Application.Current.Resources["RationaleFontFamily"],
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Start,
				};
				actualScoreLabel.SetBinding(Label.TextProperty, new Binding("ClickerActualClickCount", stringFormat: "{0:N0}"));
				actualScoreLabel.SetBinding(Label.TextColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.TextColor", converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"]));
				holderGrid.Children.Add(actualScoreLabel, 0, 1);

				#endregion

				#endregion

				// Placed under the score grid, with 12 units of space above and below.
				var progress = new Controls.ProgressBar
				{
					Margin = new Thickness(0, 12)
				};
				// ClickerGoalProgress is a percent; the bar takes 0 to 1.
				progress.SetBinding(Controls.ProgressBar.ProgressProperty, new Binding("ClickerGoalProgress", converter: (IValueConverter)Application.Current.Resources["PercentToProgressConverter"]));
				// Bound with no converter, so IsClickerGoalProgressVisible must be a bool.
				progress.SetBinding(VisualElement.IsVisibleProperty, "IsClickerGoalProgressVisible");
				progress.SetBinding(Controls.ProgressBar.ProgressBackgroundColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.ProgressDesign.BackgroundColor", converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"]));
				progress.SetBinding(Controls.ProgressBar.ProgressColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.ProgressDesign.ProgressColor", converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"]));

				#region Waiting text

				var hintLabel = new Label
				{
					FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
					HorizontalOptions = LayoutOptions.Center,
					FontFamily = (string)Application.Current.Resources["RationaleFontFamily"],
				};
				hintLabel.SetBinding(Label.TextProperty, "ClickerData.WaitingText");
				hintLabel.SetBinding(Label.TextColorProperty, new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.TextColor", converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"]));
				#endregion

				// Stacks the score grid, the progress bar and the hint text vertically. Its
				// background comes from a vote design color, not from the text color.
				var scorePanel = new StackLayout
				{
					Padding = new Thickness(12, 12),
					Children =
					{
						holderGrid,
						progress,
						hintLabel
					}
				};
				scorePanel.SetBinding(
					StackLayout.BackgroundColorProperty,
					new Binding(
						path: "ProgramViewModel.ProgramDesignConfig.VoteDesign.YesNoTextBackgroundColor",
						converter: (IValueConverter)Application.Current.Resources["StringToColorConverter"])
					);

				// No row or column is given, so the panel lands in row 0, column 0.
				baseGrid.Children.Add(scorePanel);

				#endregion

				#region Image

				// The value 48 converts to a uniform Thickness, giving the same margin on all four
				// sides.
				var image = new Controls.ClickableImage
				{
					Margin = 48
				};
				// The URL goes through the UrlToDeviceIdiomSpecificUrlConverter resource before it
				// becomes the image source.
				image.SetBinding(Image.SourceProperty,
					new Binding(
						"ClickerData.PictureURL",
						converter: (IValueConverter)Application.Current.Resources["UrlToDeviceIdiomSpecificUrlConverter"]
					));
				// Taps are routed to ClickerClickCommand, and IsEnabled follows
				// ClickerData.IsClickerEnabled.
				image.SetBinding(Controls.ClickableImage.ClickCommandProperty, "ClickerClickCommand");
				image.SetBinding(VisualElement.IsEnabledProperty, "ClickerData.IsClickerEnabled");

				// Goes in row 1, the star-sized row below the score panel.
				baseGrid.Children.Add(image, 0, 1);

				#endregion

				// Returned as object, so the caller must cast it to a view before using it as page
				// content.
				return baseGrid;
		}
	}
}
