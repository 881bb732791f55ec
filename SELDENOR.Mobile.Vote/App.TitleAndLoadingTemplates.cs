/*
 * Builds the DataTemplates the app uses for page titles and busy overlays. Both title templates
 * produce a padded vertical stack with a large, bold, centered label bound to the item itself, and
 * the underlined one adds a second label of underscores. Both loading templates share
 * CreateLoadingOverlay, which differs only in the grid's background and holds a running activity
 * indicator positioned per platform.
 */
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote
{
	public partial class App : Application
	{
		private DataTemplate CreateUnderlinedTitleTemplate()
		{
			// The factory runs each time the template is instantiated, so the TitleTextColor
			// resource must exist and hold a Color at that point.
			return new DataTemplate(() =>
			{
				StackLayout stackLayout = new StackLayout
				{
					Padding = new Thickness(0.0, 12.0, 0.0, 12.0)
				};

				Label label = new Label
				{
					HorizontalTextAlignment = TextAlignment.Center,
					FontAttributes = FontAttributes.Bold,
					FontSize = 32.0,
					TextColor = (Color)Resources["TitleTextColor"]
				};
				// Binding "." shows the binding context itself, so the bound item is used directly
				// as the title text.
				label.SetBinding(Label.TextProperty, new Binding("."));
				stackLayout.Children.Add(label);

				Label underlineLabel = new Label
				{
					Text = "____",
					FontAttributes = FontAttributes.Bold,
					HorizontalTextAlignment = TextAlignment.Center,
					TextColor = (Color)Resources["TitleTextColor"]
				};
				Grid.SetRow(underlineLabel, 2);
				stackLayout.Children.Add(underlineLabel);

				return stackLayout;
			});
		}

		private DataTemplate CreateTitleTemplate()
		{
			return new DataTemplate(() =>
			{
				StackLayout stackLayout = new StackLayout
				{
					Padding = new Thickness(0.0, 12.0, 0.0, 12.0)
				};

				Label label = new Label
				{
					HorizontalTextAlignment = TextAlignment.Center,
					FontAttributes = FontAttributes.Bold,
					FontSize = 32.0,
					TextColor = (Color)Resources["TitleTextColor"]
				};
				label.SetBinding(Label.TextProperty, new Binding("."));
				stackLayout.Children.Add(label);

				return stackLayout;
			});
		}

		private DataTemplate CreateDimmedLoadingTemplate()
		{
			// Black with partial alpha, so content behind the overlay stays visible but dimmed.
			return new DataTemplate(() => CreateLoadingOverlay(new Color(0.0, 0.0, 0.0, 0.26666668057441711)));
		}

		private DataTemplate CreateTransparentLoadingTemplate()
		{
			return new DataTemplate(() => CreateLoadingOverlay(Color.Transparent));
		}

		private static Grid CreateLoadingOverlay(Color backgroundColor)
		{
			Grid grid = new Grid
			{
				BackgroundColor = backgroundColor,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			ActivityIndicator activityIndicator = new ActivityIndicator
			{
				IsRunning = true,
				HorizontalOptions = CreatePlatformLayoutOptions(),
				VerticalOptions = CreatePlatformLayoutOptions()
			};
			grid.Children.Add(activityIndicator);

			return grid;
		}

		private static OnPlatform<LayoutOptions> CreatePlatformLayoutOptions()
		{
			// On Windows Phone the indicator fills the grid, and on iOS and Android it is
			// centered.
			return new OnPlatform<LayoutOptions>
			{
				WinPhone = LayoutOptions.FillAndExpand,
				iOS = LayoutOptions.CenterAndExpand,
				Android = LayoutOptions.CenterAndExpand
			};
		}
	}
}
