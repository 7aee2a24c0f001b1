/*
 * Supplies two string comparers for sorting topology entries. StringCompare orders strings only by
 * the first decimal number found in each and ignores all other text. ReferenceCompare orders
 * reference codes first by their "ATV" plus three digits family. Within one family it groups codes
 * into tiers by the shape of their suffix. It hands every remaining decision to a base comparer
 * given at construction, so the final order depends on that comparer.
 */
using FortisDtmKernelPanels.Properties;
using HMIDeviceLibrary.TopologyPanel;
using System.Text.RegularExpressions;
using GUILibraryInterfaces.Common.PropertyModel;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml.XPath;

namespace FortisDtmKernelPanels.TopologyPanel
{
    public partial class FortisTopology : TopologyHMIPanel
    {
        /// <summary>
        /// Custom sorting to treat string tokens as number and sort it easily...
        /// String.Compare
        /// </summary>
        public class StringCompare : IComparer<string>
        {
            #region IComparer<string> Members
            /// <summary>
            /// Each side is reduced to its first run of digits, with at most one dot and any digits
            /// after it, parsed as an invariant-culture double. For example, "Slot10" against
            /// "Slot9" gives 10 &gt; 9, so +1, where an ordinal compare would put "Slot10" first.
            /// </summary>
            public int Compare(string x, string y)
            {
                // http://stackoverflow.com/questions/9080945/split-a-string-in-to-strings-and-numerals-with-regex
                Regex r = new Regex(@"\d+[.]{0,1}\d*");
                Match mx = r.Match(x);
                Match my = r.Match(y);
                double fmx = 0;
                double fmy = 0;
                // With no numeric token the match value is empty and TryParse fails, leaving 0. So
                // "Bus" and "Bus0" compare equal.
                double.TryParse(mx.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fmx);
                double.TryParse(my.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fmy);
                // Only the numbers decide the result. "A5" and "B5" return 0, so their order after
                // sorting is up to the sort algorithm.
                if (fmx < fmy)
                    return -1;
                else if (fmx > fmy)
                    return +1;
                else
                    return 0;
            }

            #endregion
        }

        /// <summary>
        /// Custom sorting logic to satisfy the reference sorting logic...
        /// ATV310HU15M2   
        /// ATV310HU15N4
        /// ATV310HU40N4B
        /// ATV310HU15N4SZ
        /// ATV310HU40N4BSZ
        /// ATV310HU30N4TC
        /// ATV310HU40N4TC
        /// </summary>
        public class ReferenceCompare : IComparer<string>
        {
            private readonly System.Collections.Generic.IComparer<string> _baseComparer;

            /// <summary>
            /// The base comparer breaks ties between codes of one tier and decides the family
            /// order. It also decides what counts as an exact match in the tier tests below.
            /// </summary>
            public ReferenceCompare(System.Collections.Generic.IComparer<string> baseComparer)
            {
                _baseComparer = baseComparer;
            }

            #region IComparer<string> Members
            /// <summary>
            /// Every regex below searches anywhere in the string and is case-sensitive for "ATV",
            /// "M" and "N". A failed match yields an empty value, so strings without a family all
            /// fall into the equal-family branch.
            /// </summary>
            public int Compare(string x, string y)
            {
                Match mx = Regex.Match(x, @"ATV[0-9][0-9][0-9]");
                Match my = Regex.Match(y, @"ATV[0-9][0-9][0-9]");
                // Only base results of exactly -1 or +1 end the comparison here. Any other value
                // falls through to the final base comparison.
                if (_baseComparer.Compare(mx.Value, my.Value) == -1)
                    return -1;
                else if (_baseComparer.Compare(mx.Value, my.Value) == +1)
                    return 1;
                else if (_baseComparer.Compare(mx.Value, my.Value) == 0)
                {
                    Match mxM = Regex.Match(x, @"ATV[0-9][0-9][0-9][a-zA-Z][0-9][0-9]M[0-9]");
                    Match myM = Regex.Match(y, @"ATV[0-9][0-9][0-9][a-zA-Z][0-9][0-9]M[0-9]");
                    // A code is in a tier when the base comparer finds it equal to its matched
                    // text, which for an ordinal comparer means the whole code has that shape.
                    // ATV310HU15M2 is an M code, so it sorts before ATV310HU15N4.
                    if (_baseComparer.Compare(x, mxM.Value) == 0 && _baseComparer.Compare(y, myM.Value) == 0)
                        return _baseComparer.Compare(x, y);
                    if (_baseComparer.Compare(x, mxM.Value) == 0)
                        return -1;
                    else if (_baseComparer.Compare(y, myM.Value) == 0)
                        return 1;

                    // Second tier: codes ending in N plus one digit, such as ATV310HU15N4.
                    Match mxN = Regex.Match(x, @"ATV[0-9][0-9][0-9][a-zA-Z][0-9][0-9]N[0-9]");
                    Match myN = Regex.Match(y, @"ATV[0-9][0-9][0-9][a-zA-Z][0-9][0-9]N[0-9]");
                    if (_baseComparer.Compare(x, mxN.Value) == 0 && _baseComparer.Compare(y, myN.Value) == 0)
                        return _baseComparer.Compare(x, y);
                    if (_baseComparer.Compare(x, mxN.Value) == 0)
                        return -1;
                    else if (_baseComparer.Compare(y, myN.Value) == 0)
                        return 1;

                    // Third tier: N plus a digit and one letter, such as ATV310HU40N4B.
                    Match mxNS = Regex.Match(x, @"ATV[0-9][0-9][0-9][a-zA-Z][0-9][0-9]N[0-9][a-zA-Z]");
                    Match myNS = Regex.Match(y, @"ATV[0-9][0-9][0-9][a-zA-Z][0-9][0-9]N[0-9][a-zA-Z]");
                    if (_baseComparer.Compare(x, mxNS.Value) == 0 && _baseComparer.Compare(y, myNS.Value) == 0)
                        return _baseComparer.Compare(x, y);
                    else if (_baseComparer.Compare(x, mxNS.Value) == 0)
                        return -1;
                    else if (_baseComparer.Compare(y, myNS.Value) == 0)
                        return 1;

                    // Fourth tier: N plus a digit and two letters, such as ATV310HU15N4SZ and
                    // ATV310HU30N4TC. Their order among themselves comes from the base comparer.
                    Match mxNSZ = Regex.Match(x, @"ATV[0-9][0-9][0-9][a-zA-Z][0-9][0-9]N[0-9][a-zA-Z][a-zA-Z]");
                    Match myNSZ = Regex.Match(y, @"ATV[0-9][0-9][0-9][a-zA-Z][0-9][0-9]N[0-9][a-zA-Z][a-zA-Z]");
                    if (_baseComparer.Compare(x, mxNSZ.Value) == 0 && _baseComparer.Compare(y, myNSZ.Value) == 0)
                        return _baseComparer.Compare(x, y);
                    else if (_baseComparer.Compare(x, mxNSZ.Value) == 0)
                        return -1;
                    else if (_baseComparer.Compare(y, myNSZ.Value) == 0)
                        return 1;
                }
                // This is reached when the families differ by a value other than ±1, or when
                // neither code fits any tier. ATV310HU40N4BSZ is one such code, since its three
                // trailing letters match no tier exactly.
                return _baseComparer.Compare(x, y);
            }
            #endregion
            
        }


    }
}
