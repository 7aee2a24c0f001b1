/*
 * Serializable record pairing a row and column number with a boolean value and a row filter
 * string.
 */
using System;

namespace ATS48PlusDriveCommon
{
    [Serializable]
    public class AlarmGrpSetting
    {
        public int Rowno { get; set; }

        public int Columnno { get; set; }


        public bool ValofCell { get; set; }

        public string RowFilter { get; set; }
    }
}
