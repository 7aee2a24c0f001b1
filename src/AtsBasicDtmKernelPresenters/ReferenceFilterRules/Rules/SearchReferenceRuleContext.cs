/*
 * Filters the current firmware's references by a typed prefix and orders the matches with a custom
 * comparer. Execute upper-cases SearchedText, keeps each distinct reference that starts with it,
 * sorts the matches and replaces AvailableReferenceList. A single exact match becomes the current
 * reference, and a single partial match clears it. No match clears both the reference and the max
 * current. An empty search leaves the model unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using AtsBasicDtmModel;
using AtsBasicDtmModel.TopologyDataModel;

namespace AtsBasicDtmKernelPresenters.ReferenceFilterRules.Rules
{
    public class SearchReferenceRuleContext : BaseRule
    {
        public SearchReferenceRuleContext(TopologyModel currentTopology, FirmwareReferenceInfoCollection firmwareReferenceCollection) : base(currentTopology, firmwareReferenceCollection)
        {
        }

        public override void Execute()
        {
            // SearchedText must not be null. Only the search text is upper-cased; references are
            // compared as stored, using StartsWith.
            string searchedText = CurrentTopologyData.SearchedText.ToUpper(CultureInfo.InvariantCulture);
            List<string> searchReferenceList = new List<string>();

            IEnumerable<ReferenceInfo> deviceReferenceInfoList = GetListOfReferencesForCurrentFirmware();

            if (!string.IsNullOrEmpty(searchedText))
            {
                foreach (ReferenceInfo referenceInfo in deviceReferenceInfoList)
                {
                    if (referenceInfo.Reference.StartsWith(searchedText) && !searchReferenceList.Contains(referenceInfo.Reference))
                    {
                        searchReferenceList.Add(referenceInfo.Reference);
                    }
                }

                // to sort with reference starting with "D"
                searchReferenceList.Sort(new ReferenceCompare(StringComparer.InvariantCulture));

                // The model receives a new list object rather than a cleared one, so any holder of
                // the old AvailableReferenceList still sees its old contents.
                CurrentTopologyData.AvailableReferenceList = searchReferenceList;

                // E.g. a search for "AB" that matches only "ABC" clears CurrentReference, while a
                // search for "ABC" that matches only "ABC" selects it. With two or more matches,
                // CurrentReference keeps its value.
                if (CurrentTopologyData.AvailableReferenceList.Count == 1)
                {
                    if (CurrentTopologyData.AvailableReferenceList[0].Equals(searchedText))
                    {
                        CurrentTopologyData.CurrentReference = CurrentTopologyData.AvailableReferenceList[0];
                    }
                    else
                    {
                        CurrentTopologyData.CurrentReference = string.Empty;
                    }
                }
                if (CurrentTopologyData.AvailableReferenceList.Count < 1)
                {
                    CurrentTopologyData.CurrentReference = string.Empty;
                    CurrentTopologyData.CurrentMaxCurrent = string.Empty;
                }
            }
        }
        /// <summary>
        /// Class used to sort the reference and starting with character "D" appear first in the list
        /// </summary>
        private class ReferenceCompare : IComparer<string>
        {
            private readonly IComparer<string> _baseComparer;

            public ReferenceCompare(IComparer<string> baseComparer)
            {
                _baseComparer = baseComparer;
            }

            /// <summary>
            /// Takes the first match of the fixed prefix followed by one letter from each string.
            /// When the two prefixes differ, a prefix ending in "D" sorts first; otherwise the two
            /// strings are treated as equal. When the prefixes are equal, including when both are
            /// absent and empty, the whole strings are compared with the base comparer. A null
            /// argument or any exception yields 0.
            /// </summary>
            public int Compare(string firstReference, string secondReference)
            {
                int result = 0;

                try
                {
                    if (firstReference != null && secondReference != null)
                    {
                        Match firstPrefixMatch = Regex.Match(firstReference, @"ATS430[a-zA-Z]");
                        Match secondPrefixMatch = Regex.Match(secondReference, @"ATS430[a-zA-Z]");
                        if (_baseComparer.Compare(firstPrefixMatch.Value, secondPrefixMatch.Value) != 0) // case compare
                        {
                            if (firstPrefixMatch.ToString().EndsWith("D"))
                            {
                                result = -1;
                            }
                            else if (secondPrefixMatch.ToString().EndsWith("D"))
                            {
                                result = 1;
                            }
                            else
                            {
                                result = 0;
                            }
                        }
                        else
                        {
                            result = _baseComparer.Compare(firstReference, secondReference);
                        }
                    }
                }
                catch (NullReferenceException)
                {
                }
                catch (Exception)
                {
                }

                return result;
            }
        }
    }
}
