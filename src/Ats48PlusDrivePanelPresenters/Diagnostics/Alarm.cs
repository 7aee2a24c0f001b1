/*
 * Holds one alarm's label, an active flag and an attribute path for each of five groups, and a row
 * identifier, and turns them into a seven-slot object array for a table row. GetGroupName maps an
 * attribute path back to the name of the group that owns it. The two CreateAlarmRow overloads
 * share one row layout, and the second one masks each group flag with a bit from a caller-supplied
 * array.
 */
using ATS48PlusDriveCommon;
using System;


namespace Ats48PlusDrivePanelPresenters.Diagnostics
{
    public class Alarm
    {
        public string LongLabel;
        public bool Active;

        public bool Group1Active;
        public bool Group2Active;
        public bool Group3Active;
        public bool Group4Active;
        public bool Group5Active;
        public string RowPathIdentifier;

        /// <summary>
        /// Each path is the key that GetGroupName compares against to find the matching group.
        /// </summary>
        public string Group1AttributePath;
        public string Group2AttributePath;
        public string Group3AttributePath;
        public string Group4AttributePath;
        public string Group5AttributePath;

        /// <summary>
        /// Compares attribKey with the five group paths in order and returns the first match, so a
        /// key equal to Group3AttributePath gives "Group3". When two paths are equal, the lower
        /// group number wins. With no match the result is an empty string. String == treats two
        /// nulls as equal, so a null attribKey matches the first group whose path is also null.
        /// </summary>
        public string GetGroupName(string attribKey)
        {
            string param = string.Empty;
            try
            {
                if (this.Group1AttributePath == attribKey)
                {
                    param = "Group1";
                }
                else if (this.Group2AttributePath == attribKey)
                {
                    param = "Group2";
                }
                else if (this.Group3AttributePath == attribKey)
                {
                    param = "Group3";
                }
                else if (this.Group4AttributePath == attribKey)
                {
                    param = "Group4";
                }
                else if (this.Group5AttributePath == attribKey)
                {
                    param = "Group5";
                }
            }
            catch (Exception)
            {
            }
            return param;
        }
        /// <summary>
        /// Creates Table Object
        /// </summary>
        /// <returns>Object</returns>
        public object[] CreateAlarmRow()
        {
            // Row layout: index 0 is the label, 1 to 5 are groups 1 to 5 in order, and 6 is the
            // row identifier; the other overload fills the same positions.
            object[] paramObjects = new object[7];
            try
            {
                paramObjects[0] = this.LongLabel;
                paramObjects[1] = this.Group1Active;
                paramObjects[2] = this.Group2Active;
                paramObjects[3] = this.Group3Active;
                paramObjects[4] = this.Group4Active;
                paramObjects[5] = this.Group5Active;
                paramObjects[6] = this.RowPathIdentifier;
            }
            catch (Exception)
            {
            }
            return paramObjects;
        }
        public object[] CreateAlarmRow(bool[] agsBits)
        {
            object[] paramObjects = new object[7];
            try
            {
                
                paramObjects[0] = LongLabel;
                // Each flag is ANDed with agsBits at index group number minus one, so group 1
                // shows true only when Group1Active and agsBits[0] are both true. If agsBits has
                // three elements, slots 1 to 3 are filled, the read of agsBits[3] throws, and the
                // swallowed exception leaves slots 4, 5 and 6 null. A null agsBits leaves only
                // slot 0 set.
                paramObjects[1] = Group1Active && agsBits[0];
                paramObjects[2] = Group2Active && agsBits[1];
                paramObjects[3] = Group3Active && agsBits[2];
                paramObjects[4] = Group4Active && agsBits[3];
                paramObjects[5] = Group5Active && agsBits[4];
                paramObjects[6] = RowPathIdentifier;
            }
            catch (Exception)
            {
            }
            return paramObjects;
        }
    }
}
