/*
 * Builds, in code, the list cell for one vote answer: an image on the left and, on the right, the
 * answer text, a progress bar, a percent label and a selected mark. The nested template keeps its
 * VoteControl and looks up converters first in that control's resources, then in the
 * application's, and throws when neither has the key. Each view binds to paths under Answer and
 * Result on the cell's binding context. DataTriggers on Result.IsSelected switch the background
 * and text colors to the selected design. LoadDataTemplate builds and returns a new ViewCell on
 * each call.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote.Controls
{
    public partial class VoteControl : ContentView
	{
		private sealed class ResultCellTemplate
		{
			private readonly VoteControl owner;

			public ResultCellTemplate (VoteControl owner)
			{
				this.owner = owner;
			}

			internal object LoadDataTemplate ()
			{
				// Both converters are fetched once and shared by every binding below. A missing
				// key throws from FindResource before any view is built.
				var stringToColorConverter = (IValueConverter)FindResource ("StringToColorConverter");
				var urlConverter = (IValueConverter)FindResource ("UrlToDeviceIdiomSpecificUrlConverter");

				var answerGrid = new Grid ();
				answerGrid.SetBinding (VisualElement.BackgroundColorProperty,
					new Binding ("Answer.ListDesign.ItemDesign.BackgroundColor", converter: stringToColorConverter));

				// While Result.IsSelected is true, the setter replaces the item background binding
				// with the selected design color. When it turns false, the trigger reverts to the
				// base binding set above.
				var selectedBackgroundTrigger = new DataTrigger (typeof (Grid))
				{
					Binding = new Binding ("Result.IsSelected"),
					Value = true
				};
				selectedBackgroundTrigger.Setters.Add (new Setter
				{
					Property = VisualElement.BackgroundColorProperty,
					Value = new Binding ("Answer.ListDesign.SelectedItemDesign.BackgroundColor", converter: stringToColorConverter)
				});
				answerGrid.Triggers.Add (selectedBackgroundTrigger);

				// The image sits in an auto-width column and everything else in the star column.
				// The message row takes the leftover height, while the progress and percent rows
				// size to their content.
				answerGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
				answerGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) });
				answerGrid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1, GridUnitType.Star) });
				answerGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
				answerGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

				// The image height is 64 on iOS and Android and 150 on any other platform.
				var answerImage = new CachedImage
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center,
					HeightRequest = Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android ? 64d : 150d
				};
				answerImage.SetBinding (CachedImage.ImageUrlProperty, new Binding ("Answer.PictureURL", converter: urlConverter));
				// Spanning all three rows keeps the image in column 0 beside the message, bar and
				// percent rows.
				Grid.SetRowSpan (answerImage, 3);
				answerGrid.Children.Add (answerImage);

				var messageGrid = new Grid { Padding = new Thickness (6) };
				Grid.SetRow (messageGrid, 0);
				Grid.SetColumn (messageGrid, 1);

				var messageLabel = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					FontSize = Device.GetNamedSize (NamedSize.Large, typeof (Label))
				};
				messageLabel.SetBinding (Label.TextProperty, new Binding ("Answer.Message"));
				messageLabel.SetBinding (Label.TextColorProperty,
					new Binding ("Answer.ListDesign.ItemDesign.TextColor", converter: stringToColorConverter));

				var selectedTextTrigger = new DataTrigger (typeof (Label))
				{
					Binding = new Binding ("Result.IsSelected"),
					Value = true
				};
				selectedTextTrigger.Setters.Add (new Setter
				{
					Property = Label.TextColorProperty,
					Value = new Binding ("Answer.ListDesign.SelectedItemDesign.TextColor", converter: stringToColorConverter)
				});
				messageLabel.Triggers.Add (selectedTextTrigger);

				messageGrid.Children.Add (messageLabel);
				answerGrid.Children.Add (messageGrid);

				var progressGrid = new Grid { Padding = new Thickness (6) };
				Grid.SetRow (progressGrid, 1);
				Grid.SetColumn (progressGrid, 1);

				var progressBar = new ProgressBar
				{
					HeightRequest = 4d,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// ProgressBar draws 0 to 1 as empty to full, so Result.Percent (0 to 100) is
				// scaled to that range. The label below shows the percent followed by "%".
				progressBar.SetBinding (ProgressBar.ProgressProperty, new Binding ("Result.Percent", converter: (IValueConverter)FindResource ("PercentToProgressConverter")));
				// The bar color and the percent text color both come from Result.AdditionalData,
				// so the two always match.
				progressBar.SetBinding (ProgressBar.ProgressColorProperty,
					new Binding ("Result.AdditionalData", converter: stringToColorConverter));
				// A transparent track lets the grid's background show through the unfilled part of
				// the bar.
				progressBar.SetValue (ProgressBar.ProgressBackgroundColorProperty, Color.Transparent);

				progressGrid.Children.Add (progressBar);
				answerGrid.Children.Add (progressGrid);

				var percentGrid = new Grid { Padding = new Thickness (6) };
				Grid.SetRow (percentGrid, 2);
				Grid.SetColumn (percentGrid, 1);

				var percentLabel = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start
				};
				// For example, a Percent of 42 shows as "42%".
				percentLabel.SetBinding (Label.TextProperty, new Binding ("Result.Percent", stringFormat: "{0}%"));
				percentLabel.SetBinding (Label.TextColorProperty,
					new Binding ("Result.AdditionalData", converter: stringToColorConverter));

				percentGrid.Children.Add (percentLabel);
				answerGrid.Children.Add (percentGrid);

				var selectedMarkGrid = new Grid
				{
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.End,
					Padding = new Thickness (0, 0, 6, 0)
				};
				// This mark shares row 2, column 1 with the percent grid. End alignment keeps the
				// mark at the right edge while the percent label stays at the start, and it is
				// visible only while the result is selected.
				Grid.SetRow (selectedMarkGrid, 2);
				Grid.SetColumn (selectedMarkGrid, 1);
				selectedMarkGrid.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Result.IsSelected"));

				var selectedMarkImage = new CachedImage
				{
					HeightRequest = 30d,
					WidthRequest = 30d
				};
				selectedMarkImage.SetBinding (CachedImage.ImageUrlProperty,
					new Binding ("Answer.VoteDesign.SelectedAnswerImageURL", converter: urlConverter));

				selectedMarkGrid.Children.Add (selectedMarkImage);
				answerGrid.Children.Add (selectedMarkGrid);

				// With no bottom padding, cells are separated only by each cell's 6-unit top
				// padding.
				var layout = new StackLayout { Padding = new Thickness (6, 6, 6, 0) };
				layout.Children.Add (answerGrid);

				return new ViewCell { View = layout };
			}

			/// <summary>
			/// The owner's resources are checked first, so the control can override an
			/// application-wide entry with the same key.
			/// </summary>
			private object FindResource (string key)
			{
				object value;
				// The null checks let the lookup fall through to the application when the owner or
				// its dictionary is absent.
				if (owner != null && owner.Resources != null && owner.Resources.TryGetValue (key, out value))
					return value;
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
					return value;
				throw new KeyNotFoundException ("StaticResource not found for key " + key);
			}
		}
	}
}
