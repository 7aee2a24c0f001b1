namespace ScopeCommon
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Some utilities.
    /// </summary>
    public static class Utilities
    {
        #region Public Methods

        /// <summary>
        /// Extracts value from string containing Value + Unit
        /// </summary>
        /// <param name="numericText">The combined string containing value+Unit
        /// </param>
        /// <returns>value of the parameter
        /// </returns>
        public static string GetValueWithoutUnit(string numericText)
        {
            // Null or empty input returns an empty string rather than null, so callers need no
            // null check.
            if (string.IsNullOrEmpty(numericText))
            {
                return string.Empty;
            }

            string value = string.Empty;
            // Only the first space-separated token is kept. Example: "12.5 ms" gives "12.5". A
            // leading space gives an empty first token, so " 12.5" returns "".
            string[] strValues = numericText.Split(' ');
            
            // Split always returns at least one element, so this test always passes.
            if (strValues.Length > 0)
            {
                value = strValues[0];
            }

            return value;
        }

        /// <summary>
        /// Find whether the enum items are equal.
        /// </summary>
        /// <param name="oldEnumItems">Old enum items
        /// </param>
        /// <param name="newEnumItems">New enum items
        /// </param>
        /// <returns>Whether the enums are equal.
        /// </returns>
        public static bool AreEnumItemsEqual(Collection<string> oldEnumItems, Collection<string> newEnumItems)
        {
            // A null on either side counts as unequal, even when both are null.
            if (oldEnumItems == null)
            {
                return false;
            }

            if (newEnumItems == null)
            {
                return false;
            }

            if (oldEnumItems.Count != newEnumItems.Count)
            {
                return false;
            }

            bool isEqual = true;
            // Order matters: the same items in a different order count as unequal. Strings are
            // compared ordinally and case-sensitively.
            for (int index = 0; index < oldEnumItems.Count; index++)
            {
                if (!string.Equals(oldEnumItems[index], newEnumItems[index]))
                {
                    isEqual = false;
                    break;
                }
            }

            return isEqual;
        }

        #endregion
    }
}
