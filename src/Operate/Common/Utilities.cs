/*
 * String helpers for parameter display: one strips a trailing unit from a value, and the other
 * compares two enum item lists position by position.
 */
using System;
using Operate.Common;
using System.Collections.ObjectModel;

namespace Operate.Common
{
    public static class Utilities
    {
        /// <summary>
        /// Gets numeric text value without unit in it
        /// </summary>
        /// <param name="numericText">Numeric text value with unit</param>
        /// <returns>Numeric text value without unit</returns>
        public static string GetValueWithoutUnit(string numericText)
        {
            // Null or empty input returns an empty string before Split is reached.
            if (string.IsNullOrEmpty(numericText))
            {
                return string.Empty;
            }

            string valueWithoutUnit = string.Empty;
            // Everything from the first space on is dropped, so "12.5 Hz" gives "12.5", while text
            // with no space comes back whole.
            string[] splitStrings = numericText.Split(' ');
            if (splitStrings.Length > 0)
            {
                valueWithoutUnit = splitStrings[0];
            }

            return valueWithoutUnit;
        }

        /// <summary>
        /// Lists match only when both are non-null, equal in length and equal item by item with
        /// ordinal comparison; two null lists count as unequal.
        /// </summary>
        public static bool AreEnumItemsEqual(Collection<string> oldEnumItems, Collection<string> newEnumItems)
        {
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

            for (int i = 0; i < oldEnumItems.Count; i++)
            {
                if (!string.Equals(oldEnumItems[i], newEnumItems[i]))
                {
                    isEqual = false;
                    break;
                }
            }

            return isEqual;
        }
    }
}
