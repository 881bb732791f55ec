/*
 * Rewrites URLs in two ways. One method adds a device-type suffix to the file name. The other two
 * fill the placeholder query parameters ownAnswer=voteId and ownUserId=userId with real values.
 * Each placeholder method finds the first query parameter that starts with its pattern and
 * replaces that parameter's text. If there is no match, or any exception is thrown, the input is
 * returned unchanged.
 */
using System;
using CommonServiceLocator;
using System.Linq;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models;

namespace SELDENOR.Mobile.Core.Utils
{
    public static class UrlUtils
    {
        public static string CreateDeviceIdiomSpecificUrl(this string url)
        {
            var systemInfo = ServiceLocator.Current.GetInstance<ISystemInfo>();
            if (systemInfo == null || string.IsNullOrEmpty(url))
                return null;

            // For ".../img/logo.png" on a phone, file is "logo", extension is ".png" and the
            // result ends in "logo_m.png"; an idiom not listed in the switch leaves the suffix
            // empty, giving "logo_.png".
            string file = System.IO.Path.GetFileNameWithoutExtension(url);
            string extension = System.IO.Path.GetExtension(url);

            string notChangedPartOfTheUrl = string.Format("{0}{1}", file, extension);

            string idiomSuffix = string.Empty;
            var idiom = systemInfo.GetDeviceIdiom();
            switch (idiom)
            {
                case DeviceIdiom.Phone:
                    idiomSuffix += "m";
                    break;
                case DeviceIdiom.Tablet:
                case DeviceIdiom.Desktop:
                    idiomSuffix += "t";
                    break;
                case DeviceIdiom.Unsopported:
                    throw new NotSupportedException("Not supported idiom");
            }
            string devicePartOfTheUrl = string.Format("{0}_{1}{2}", file, idiomSuffix, extension);

            // String.Replace changes every occurrence of the file name in the URL, not only the
            // last path segment.
            return url.Replace(notChangedPartOfTheUrl, devicePartOfTheUrl);
        }


        #region Private

        /// <summary>
        /// Search for ownAnswer=voteId pattern in options, so wee need to check, need to replace or not
        /// </summary>
        /// <param name="originalUrl">Original url from start config</param>
        /// <param name="getAnswerIdForVote">Function to get id for voteId</param>
        /// <returns>Url with replaced ids</returns>
        public static string ReplaceAnswerIdInUrl(string originalUrl, GetAnswerIdForVote getAnswerIdForVote)
        {
            if (!string.IsNullOrWhiteSpace(originalUrl) && originalUrl.Contains("ownAnswer=voteId"))
            {
                try
                {
                    const string patternToFind = "ownAnswer=voteId";
                    const string patternToReplaceNegative = "ownAnswer=-1";

                    // Only the text between the first and second '?' is scanned; a URL with no '?'
                    // throws here and is returned unchanged by the catch.
                    foreach (var item in originalUrl.Split('?')[1].Split('&'))
                    {
                        if (item.StartsWith(patternToFind))
                        {
                            string patternToReplace = patternToReplaceNegative;

                            // The digits after the pattern are the vote id, so
                            // "ownAnswer=voteId42" gives 42; a non-numeric remainder throws and
                            // the URL comes back unchanged.
                            uint voteId = Convert.ToUInt32(item.Remove(0, patternToFind.Length));
                            var ownAnswerIds = getAnswerIdForVote(voteId);

                            if (ownAnswerIds != null)
                            {
                                // If the callback returns 7 and 9, the parameter becomes
                                // "ownAnswer=7&ownAnswer=9"; an empty sequence replaces it with an
                                // empty string.
                                patternToReplace = string.Join("&", ownAnswerIds.Select(a => "ownAnswer=" + a));
                            }

                            return originalUrl.Replace(item, patternToReplace);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }

            return originalUrl;
        }

        /// <summary>
        /// Search for ownUserId=userId pattern in options, so wee need to check, need to replace or not
        /// </summary>
        /// <param name="originalUrl">Original url from start config</param>
        /// <returns>Url with replaced ids</returns>
        public static string ReplaceUserIdInUrl(string originalUrl, string userId)
        {
            // A blank user id is written as the literal NotLoggedIn, so "page?ownUserId=userId"
            // becomes "page?ownUserId=NotLoggedIn".
            if (string.IsNullOrWhiteSpace(userId))
            {
                userId = "NotLoggedIn";
            }

            if (!string.IsNullOrWhiteSpace(originalUrl) && originalUrl.Contains("ownUserId=userId"))
            {
                try
                {
                    const string patternToFind = "ownUserId=userId";

                    foreach (var item in originalUrl.Split('?')[1].Split('&'))
                    {
                        // The match is by prefix, so the whole parameter is replaced, including
                        // any text after userId.
                        if (item.StartsWith(patternToFind))
                        {
                            string patternToReplace = "ownUserId=" + userId;

                            return originalUrl.Replace(item, patternToReplace);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return originalUrl;
        }

        #endregion Private
    }
}
