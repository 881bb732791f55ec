namespace SELDENOR.Mobile.Core.Models.Config
{
    /// <summary>
    /// TTL is an object so the JSON value can be either a number or a string.
    /// </summary>
    public class Banner
    {
        public Size SizeMobile { get; set; }
        public string BannerURLMobile { get; set; }
        public Size SizeTablet { get; set; }
        public string BannerURLTablet { get; set; }
        object _ttl;
		/// <summary>
		/// Hack:  Admin can set it to '0', but 0 is very bad time .... sometimes [because of use as timeSpanDouble]
		/// </summary>
		public object TTL
		{
			get
			{
				// A value that stringifies to "0" becomes the string "5", so callers must handle
				// both numbers and strings. Only an exact "0" is caught, not "0.0".
				if (_ttl?.ToString() == "0")
				{
					return "5";
				}

					return _ttl;
			}
			set
			{
				_ttl = value;
			}
		}
    }
}
