/*
 * Carries one alarm's code, label, five group values, row identifier and alarm parameter id, and
 * CreateAlarmRow copies them into a nine-slot object array for a table row.
 */
using System;

namespace Ats48PlusDrivePanelPresenters.Diagnostics
{
    public class AlarmGroup
    {
        public string Code;
        public string LongLabel;
        public bool Group1Value;
        public bool Group2Value;
        public bool Group3Value;
        public bool Group4Value;
        public bool Group5Value;
        public string RowPathIdentifier;
        public string AlarmParameterId;

        /// <summary>
        /// Create Table Object
        /// </summary>
        /// <returns>Object</returns>
        public object[] CreateAlarmRow()
        {
            // Layout: 0 is the code, 1 is the label, 2 to 6 are groups 1 to 5, 7 is the row
            // identifier and 8 is the alarm parameter id. Compared with Alarm's seven-slot row,
            // this layout adds the code at the front and the parameter id at the end.
            object[] paramObjects = new object[9];
            try
            {                
                paramObjects[0] = Code;
                paramObjects[1] = LongLabel;
                paramObjects[2] = Group1Value;
                paramObjects[3] = Group2Value;
                paramObjects[4] = Group3Value;
                paramObjects[5] = Group4Value;
                paramObjects[6] = Group5Value;
                paramObjects[7] = RowPathIdentifier;
                paramObjects[8] = this.AlarmParameterId;
            }
            catch (Exception)
            {
            }

            return paramObjects;
        }

    }
}
