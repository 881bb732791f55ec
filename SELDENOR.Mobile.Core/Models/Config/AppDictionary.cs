/*
 * Pairs a string-to-string value table with the time it was last modified.
 */
using System;
using System.Collections.Generic;
using PCLStorage;
using System.Net.Http;

namespace SELDENOR.Mobile.Core.Models.Config
{
    public class AppDictionary
    {
        public DateTime DictionaryModifiedAt { get; set; }
        public Dictionary<string, string> Values { get; set; }
    }
}
