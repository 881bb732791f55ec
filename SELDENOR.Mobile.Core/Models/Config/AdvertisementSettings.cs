/*
 * Holds three banner slots and a sponsor logo address for advertising settings.
 */
namespace SELDENOR.Mobile.Core.Models.Config
{
	public class AdvertisementSettings
	{
	    public Banner Interstitial { get; set; }
	    public Banner Upper { get; set; }
		public Banner Lower { get; set; }
		public string SponsorLogoURL { get; set; }
	}
}
