/*
 * Persists one flag in Xamarin.Essentials Preferences, defaulting to false; setting an unchanged
 * value skips the write.
 */
using Xamarin.Essentials;

namespace SELDENOR.Mobile.Vote
{
	public static class AppSettings
	{
		public static bool AdvertiserTrackingEnabled
		{
			get => Preferences.Get(nameof(AdvertiserTrackingEnabled), false);
			set
			{
				if (AdvertiserTrackingEnabled == value)
					return;

				Preferences.Set(nameof(AdvertiserTrackingEnabled), value);
			}
		}
	}
}
