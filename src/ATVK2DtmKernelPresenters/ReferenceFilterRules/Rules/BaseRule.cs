/*
 * Serves as the shared base for the reference filter rules. It holds the topology model being
 * edited and the family's firmware and reference catalogue, and offers two lookups that derived
 * rules call from Execute. One gathers the references listed under the current firmware version
 * and regroups them by ascending numeric power. The other keeps the current firmware's references
 * whose ThreePhase value equals the current voltage. Both return an empty list when their selector
 * value is empty, and both swallow exceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using K2Dtm.Common.TopologyDataModel;
using RuleEngine;

namespace ATVK2DtmKernelPresenters.ReferenceFilterRules.Rules
{
    public abstract class BaseRule : IRule
    {
        /// <summary>
        /// Count of trailing unit characters stripped from a Power value before it is parsed, so
        /// "5.5kW" keys as 5.5.
        /// </summary>
        private const int powerRatingUnitLength = 2;

        public abstract void Execute();

        protected BaseRule(TopologyModel currentTopology, FamilyFirmwareReferenceInfoCollection firmWareReferenceCollection)
        {
            this.CurrentTopologyData = currentTopology;
            this.FamilyFirmwareReferenceInfoCollection = firmWareReferenceCollection;
        }

        protected TopologyModel CurrentTopologyData { get; set; }

        protected FamilyFirmwareReferenceInfoCollection FamilyFirmwareReferenceInfoCollection { get; set; }

        protected virtual IEnumerable<ReferenceInfo> GetListOfReferencesForCurrentFirmware()
        {
            List<ReferenceInfo> references = new List<ReferenceInfo>();

            try
            {
                if (!string.IsNullOrEmpty(this.CurrentTopologyData.CurrentFirmwareVersion))
                {
                    // A reference listed under several entries that all contain the version is
                    // added once per entry, and nothing here removes those repeats.
                    foreach (var firmWareReferenceInfo in this.FamilyFirmwareReferenceInfoCollection.FirmwareReferenceInfoCollection)
                    {
                        if (firmWareReferenceInfo.FirmWareVersionInfo.Any(entry => entry.Equals(this.CurrentTopologyData.CurrentFirmwareVersion)))
                        {
                            references.AddRange(firmWareReferenceInfo.ReferenceInfoCollection);
                        }
                    }

                    // Power strings are ordered by their numeric part, and any value that does not
                    // parse keys as 0, so it sorts ahead of the rest.
                    var powerRatingsSorted = references
                       .Select(x => x.Power)
                       .OrderBy(x => GetNumericSortKey(x, powerRatingUnitLength))
                       .Distinct()
                       .ToList();

                    var referencesSortedByPowerRating = new List<ReferenceInfo>();
                    // Rebuilds the list one power group at a time, so references keep their
                    // collected order within a group; for powers "11kW", "5.5kW", "11kW" the
                    // result is the 5.5kW reference followed by both 11kW ones.
                    foreach (var powerRatingsObj in powerRatingsSorted)
                    {
                        var temp = references.Where(x => x.Power.Equals(powerRatingsObj)).ToList();
                        referencesSortedByPowerRating.AddRange(temp);
                    }

                    references.Clear();
                    references.AddRange(referencesSortedByPowerRating);
                }
            }
            catch (Exception)
            {
                // Do nothing here.
            }

            // After an exception, the list is returned as far as it was built, possibly still
            // unsorted.
            return references;
        }

        /// <summary>
        /// Strips the last unitLength characters and parses the rest with invariant culture, so a
        /// dot is the decimal separator. Null, empty, unparseable text, or a value no longer than
        /// the unit all give 0. For example, "12.5A" with unitLength 1 gives 12.5, while "A" gives
        /// 0.
        /// </summary>
        protected double GetNumericSortKey(string valueWithUnit, int unitLength)
        {
            double numericSortKeyValue = 0.0;
            if (!string.IsNullOrEmpty(valueWithUnit))
            {
                if (valueWithUnit.Length > unitLength)
                {
                    string strinOnlyValue = valueWithUnit.Substring(0, valueWithUnit.Length - unitLength);
                    double DoubleValue;
                    if (double.TryParse(strinOnlyValue, NumberStyles.Float, CultureInfo.InvariantCulture, out DoubleValue))
                    {
                        numericSortKeyValue = DoubleValue;
                    }
                }
            }

            return numericSortKeyValue;
        }

        protected virtual IEnumerable<ReferenceInfo> GetListOfReferencesForCurrentVoltage()
        {
            List<ReferenceInfo> referenceList = new List<ReferenceInfo>();

            try
            {
                if (!string.IsNullOrEmpty(this.CurrentTopologyData.CurrentVoltage))
                {
                    foreach (var firmWareReferenceInfo in this.FamilyFirmwareReferenceInfoCollection.FirmwareReferenceInfoCollection)
                    {
                        // Unlike the firmware lookup, this match uses ==, and the result keeps
                        // catalogue order with no power sorting.
                        if (firmWareReferenceInfo.FirmWareVersionInfo.Any(x => x == this.CurrentTopologyData.CurrentFirmwareVersion))
                        {
                            var referenceInfos = firmWareReferenceInfo.ReferenceInfoCollection.Where(entry => entry.ThreePhase.Equals(this.CurrentTopologyData.CurrentVoltage));
                            referenceList.AddRange(referenceInfos);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing here.
            }

            return referenceList;
        }
    }
}
