/*
 * Serializable record of one alarm entry: integer Id and Val, with Date and Time kept as strings.
 */
using System;

namespace ATS48PlusDriveCommon
{
    [Serializable]
    public class AlarmData
    {
        public int Id { get; set; }

        public int Val { get; set; }

        public string Date { get; set; }

        public string Time { get; set; }
    }
}
