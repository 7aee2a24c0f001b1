/*
 * Serializable wrapper for a list of AlarmData entries; Alarms stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace ATS48PlusDriveCommon
{
    [Serializable]
    public class AlarmHistoryData
    {
        public List<AlarmData> Alarms { get; set; }
    }
}
