/*
 * Holds a shared-access token with its publisher and lifetime in seconds, and works out when it
 * runs out. The creation time comes from the local clock when the object is constructed, so a
 * deserialized instance counts its lifetime from that moment.
 */
using System;
using System.Linq;

namespace SELDENOR.Mobile.Core.Models
{
    public class SASResult
    {
        public string SASToken { get; set; }
        public string PublisherName { get; set; }
        public uint TTL { get; set; }
        private readonly DateTime createdAt = DateTime.Now;
        public System.DateTime CreatedAt { get { return this.createdAt; } }
        public bool IsExpired
        {
            get
            {
                // Uses the exact, untruncated creation time and no safety margin, so IsExpired can
                // still be false while Validity is already zero or negative.
                return (this.createdAt + new TimeSpan(0, 0, (int)this.TTL)) < System.DateTime.Now;
            }
        }

        public DateTime Expiration
        {
            get
            {
                // Truncates to whole seconds: with a TTL of 3600 and creation at 12:00:00.7, this
                // gives 12:00:00, then 13:00:00, then 12:59:50.
                DateTime exactCreationDateTime = new DateTime(this.CreatedAt.Year, this.CreatedAt.Month, this.CreatedAt.Day, this.CreatedAt.Hour, this.CreatedAt.Minute, this.CreatedAt.Second); ;
                exactCreationDateTime = exactCreationDateTime.AddSeconds(this.TTL);
                // We subtract 10 seconds from the expiration to easen timing issues
                exactCreationDateTime = exactCreationDateTime.AddSeconds(-10);

                return exactCreationDateTime;
            }
        }

        public TimeSpan Validity
        {
            get
            {
                // Now is also truncated, so at 12:30:00.4 the example above yields 00:29:50; the
                // result turns negative once Expiration has passed.
                DateTime nowExact = new DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);
                return this.Expiration - nowExact;
            }
        }
    }
}
