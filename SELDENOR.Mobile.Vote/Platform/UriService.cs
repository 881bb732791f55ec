using System;
using SELDENOR.Mobile.Core.Interfaces;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Platform
{
    /// <summary>
    /// Uri service.
    /// </summary>
    public class UriService : IUriService
    {
        /// <summary>
        /// Tries the open URI.
        /// </summary>
        /// <param name="uriString">URI string.</param>
        /// <param name="uriKind">URI kind.</param>
        public void TryOpenUri(string uriString, UriKind uriKind)
        {
            var uri = default(Uri);

            // TryCreate returns false on null or malformed input, so a bad string is ignored
            // instead of throwing.
            var result = Uri.TryCreate(uriString, uriKind, out uri);

            if (result)
            {
                Device.OpenUri(uri);
            }
        }
    }
}
