/*
 * Settings record: a design version number, its URL and its modification time.
 */
using System;

namespace SELDENOR.Mobile.Core.Models.Config
{
    public class DesignSettings
    {
        public uint Version { get; set; }

        public string DesignURL { get; set; }

        public DateTime DesignModifiedAt { get; set; }
    }

}
