/*
 * Rebuilds the firmware version choices in the topology model and selects the highest one. Execute
 * first lists every version in the catalogue. When the current voltage is set and some entry holds
 * a reference with a matching ThreePhase value, it then replaces that list with versions from
 * those entries only; if none match, the unfiltered list stays. Versions are ranked by the number
 * that follows their first character, highest first, and the first ranked version becomes
 * CurrentFirmwareVersion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using K2Dtm.Common.TopologyDataModel;
using System.Globalization;

namespace ATVK2DtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class FirmWareVersionRuleContext : BaseRule
    {
        public FirmWareVersionRuleContext(
            TopologyModel currentTopology,
            FamilyFirmwareReferenceInfoCollection firmWareReferenceCollection)
            : base(currentTopology, firmWareReferenceCollection)
        {
        }

        private const char zerothIndex = '0'; // Ascii value for 0
        private const char ninthIndex = '9'; // Ascii value for 9

        public override void Execute()
        {
            this.UpdateFirmwareVersions();
            this.FilterBasedOnVoltage();
        }

        private void FilterBasedOnVoltage()
        {
            List<string> tempList = new List<string>();
            foreach (FirmWareReferenceInfo firmWareReferenceInfo in this.FamilyFirmwareReferenceInfoCollection.FirmwareReferenceInfoCollection)
            {

                if (!string.IsNullOrEmpty(this.CurrentTopologyData.CurrentVoltage) && firmWareReferenceInfo.ReferenceInfoCollection.FirstOrDefault(x => x.ThreePhase.Equals(this.CurrentTopologyData.CurrentVoltage)) != null)
                {
                    tempList.AddRange(Enumerable.Reverse(firmWareReferenceInfo.FirmWareVersionInfo));
                }
            }

            // OrderByDescending is a stable sort, so versions with equal keys stay in their
            // reversed catalogue order. The count check keeps the earlier result when no entry has
            // the voltage.
            if (tempList.Count >= 1)
            {
                this.CurrentTopologyData.AvailableFirmwareVersions = tempList.OrderByDescending(this.GetFirmwareSortKey).Distinct().ToList();
                this.CurrentTopologyData.CurrentFirmwareVersion = this.CurrentTopologyData.AvailableFirmwareVersions.FirstOrDefault();
            }
        }

        private void UpdateFirmwareVersions()
        {
            List<string> tempList = new List<string>();
            foreach (FirmWareReferenceInfo firmWareReferenceInfo in this.FamilyFirmwareReferenceInfoCollection.FirmwareReferenceInfoCollection)
            {
                // Takes the versions in reverse order without changing the shared collection,
                // so each Execute call gives the same order.
                tempList.AddRange(Enumerable.Reverse(firmWareReferenceInfo.FirmWareVersionInfo));
            }

            if (tempList.Count >= 1)
            {
                // Distinct after the sort removes versions listed under more than one entry.
                this.CurrentTopologyData.AvailableFirmwareVersions = tempList.OrderByDescending(this.GetFirmwareSortKey).Distinct().ToList();
                this.CurrentTopologyData.CurrentFirmwareVersion = this.CurrentTopologyData.AvailableFirmwareVersions.FirstOrDefault();
            }
        }

        /// <summary>
        /// Parses the extracted prefix as a decimal with invariant culture. An empty prefix, or one
        /// with two dots such as "1.2.3", keys as 0 and so ranks last.
        /// </summary>
        private double GetFirmwareSortKey(string firmwareVersion)
        {
            double numericValue = 0.0;
            var numericPrefix = this.ExtractFirmwareNumericPrefix(firmwareVersion);

            if (!string.IsNullOrEmpty(numericPrefix))
            {
                if (double.TryParse(numericPrefix, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var parsedValue))
                {
                    numericValue = parsedValue;
                }
            }

            return numericValue;
        }

        /// <summary>
        /// Skips the first character, then copies digits and dots until the first other character;
        /// for "V2.1b" it returns "2.1". A one-character string, or one whose second character is
        /// neither a digit nor a dot, gives an empty string.
        /// </summary>
        private string ExtractFirmwareNumericPrefix(string firmwareVersion)
        {
            string numericPrefix = string.Empty;
            if (!string.IsNullOrEmpty(firmwareVersion) && firmwareVersion.Length > 1)
            {
                var buffer = new List<char>();

                for (int index = 1; index < firmwareVersion.Length; index++)
                {
                    char currentChar = firmwareVersion[index];
                    bool isDigit = currentChar >= zerothIndex && currentChar <= ninthIndex;
                    bool isDecimal = currentChar == '.';

                    if (!isDigit && !isDecimal)
                    {
                        break;
                    }

                    buffer.Add(currentChar);
                }

                if (buffer.Count > 0)
                {
                    numericPrefix = new string(buffer.ToArray());
                }
            }

            return numericPrefix;
        }
    }
}
