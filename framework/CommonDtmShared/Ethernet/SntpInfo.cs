using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonDtmShared.Ethernet
{
    /// <summary>
    /// SNTP settings shared by the Ethernet sections.
    /// </summary>
    public static class SntpInfo
    {
        /// <summary>
        /// The time zones an SNTP time zone selection can name: key (selection number as decimal
        /// text, system time zone id), value the zone's display name. Numbered in the order the
        /// system lists its time zones.
        /// </summary>
        public static readonly Dictionary<KeyValuePair<string, string>, string> dictTimeZone =
            TimeZoneInfo.GetSystemTimeZones()
                .Select((zone, index) => new { Key = new KeyValuePair<string, string>(index.ToString(), zone.Id), zone.DisplayName })
                .ToDictionary(entry => entry.Key, entry => entry.DisplayName);
    }
}
