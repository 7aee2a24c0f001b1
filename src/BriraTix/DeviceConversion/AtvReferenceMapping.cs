/*
 * Maps a drive reference string to a list of replacement references and to a rated-current text,
 * both looked up by the same five-character key cut from the reference. The constructor fills two
 * fixed dictionaries that share the same 38 keys. Each public getter runs the reference through
 * GetSourceReferenceKey, checks the two selector characters it reports, and only then looks the
 * key up. Any exception raised while parsing, such as a null or too-short reference, is swallowed,
 * so callers get an empty list or an empty string rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriraTix.DeviceConversion
{
    /// <summary>
    /// Contains list of ATV71 to ATV9xx reference mapping
    /// </summary>
    public class AtvReferenceMapping
    {
        /// <summary>
        /// Key to replacement references. One key can map to several entries, and
        /// GetTargetReferences hands out these list objects themselves.
        /// </summary>
        private Dictionary<string, List<string>> _atv71ToAtv9XxReferenceMapping;
        /// <summary>
        /// Key to a current text made of two figures separated by a slash and followed by the unit
        /// A. It is returned verbatim and never parsed.
        /// </summary>
        private Dictionary<string, string> _atv71ToAtv9XxReferenceCurrent;

        /// <summary>
        /// Initializes a new instance of the <see cref="AtvReferenceMapping"/> class.
        /// </summary>
        public AtvReferenceMapping()
        {
            // Both tables are built once per instance here. A duplicate key in either collection
            // initializer throws ArgumentException from this constructor.
            InitializeReferenceMappingVoltage();
            InitializeReferenceMappingCurrent();
        }

        /// <summary>
        /// Gets ATV9xx device referece based on ATV71 device reference
        /// </summary>
        /// <param name="sourceDriveReference">Source ATV71 drive reference</param>
        /// <returns>List of ATV9xx reference</returns>
        public List<string> GetTargetReferences(string sourceDriveReference)
        {
            // Starting from an empty list means every failed or unmatched lookup still returns a
            // non-null, empty result.
            List<string> references = new List<string>();

            // Catches the ArgumentOutOfRangeException that Substring raises for a reference
            // shorter than 11 characters, and the NullReferenceException for a null reference.
            try
            {
                bool isDeviceRefCharMatched, isDeviceRefSuffixCharMatched;
                // Worked example: take a 12-character reference whose sixth character is H, whose
                // characters seven to eleven are D22M3 and whose twelfth is X. The key is D22M3
                // and both flags come back true.
                var key = GetSourceReferenceKey(sourceDriveReference, out isDeviceRefCharMatched, out isDeviceRefSuffixCharMatched);

                // Both selector characters must match. A reference with any other sixth character
                // yields an empty list even when its key is in the table.
                if (isDeviceRefCharMatched && isDeviceRefSuffixCharMatched)
                {
                    // The lookup uses the default case-sensitive string comparer, so a lowercase
                    // key such as d22m3 is not found.
                    if (_atv71ToAtv9XxReferenceMapping.ContainsKey(key))
                    {
                        // This returns the list stored in the dictionary, not a copy, so any
                        // change a caller makes persists for later lookups on this instance. For
                        // D22M3 the list holds two references, the second with a trailing C.
                        references = _atv71ToAtv9XxReferenceMapping[key];
                    }
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return references;
        }

        /// <summary>
        /// Gets ATV9xx device Current based on ATV71 device reference
        /// </summary>
        /// <param name="sourceDriveReference">Source ATV71 drive reference</param>
        /// <returns>Target ATV9xx Current</returns>
        public string GetSourceCurrent(string sourceDriveReference)
        {
            // An empty string covers every failure: an unparseable reference, an unmatched
            // selector character or an unknown key.
            string current = string.Empty;

            try
            {
                bool isDeviceRefCharMatched, isDeviceRefSuffixCharMatched;
                // Uses the same parsing and selector rules as GetTargetReferences, so both getters
                // accept or reject a given reference identically.
                var key = GetSourceReferenceKey(sourceDriveReference, out isDeviceRefCharMatched, out isDeviceRefSuffixCharMatched);

                if (isDeviceRefCharMatched && isDeviceRefSuffixCharMatched)
                {
                    if (_atv71ToAtv9XxReferenceCurrent.ContainsKey(key))
                    {
                        // For the D22M3 example the value is 88/80 A.
                        current = _atv71ToAtv9XxReferenceCurrent[key];
                    }
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return current;
        }

        /// <summary>
        /// Gets source reference key
        /// </summary>
        /// <param name="sourceDriveReference"></param>
        /// <param name="isDeviceRefCharMatched"></param>
        /// <param name="isDeviceRefSuffixCharMatched"></param>
        /// <returns></returns>
        private string GetSourceReferenceKey(string sourceDriveReference, out bool isDeviceRefCharMatched, out bool isDeviceRefSuffixCharMatched)
        {
            // Accepted characters at index 5. The asterisk is accepted as a literal character
            // alongside upper- and lowercase H.
            string[] standardMotorPowerSupplyCharacters = new string[] { "*", "H", "h" };
            // Accepted characters at index 11, checked only when the reference is longer than 11
            // characters.
            string[] deviceReferenceSuffixStandardMotorControl = new string[] { "*", "X", "x" };
            // This runs before either flag is assigned, so a reference shorter than 11 characters
            // throws here. The calling getters catch that exception and never use the out values.
            var deviceReferenceCharacter= sourceDriveReference.Substring(6, 5);
            // Contains on the array compares whole strings, so only an exact one-character match
            // passes.
            isDeviceRefCharMatched = standardMotorPowerSupplyCharacters.Contains(sourceDriveReference.Substring(5, 1));
            // An 11-character reference has no twelfth character and passes automatically. Longer
            // references are judged only by index 11, and anything after it is ignored.
            isDeviceRefSuffixCharMatched = sourceDriveReference.Length <= 11 || deviceReferenceSuffixStandardMotorControl.Contains(sourceDriveReference.Substring(11, 1));
            // The key is returned whatever the flags say, so callers must test both flags before
            // using it.
            return deviceReferenceCharacter;
        }

        /// <summary>
        /// Initializes ATV71 to ATV9XX drive reference mapping
        /// </summary>
        private void InitializeReferenceMappingVoltage()
        {
            // For most keys, the target references carry the code of the key that follows it in
            // the table; for example, U15M3 maps to a reference ending in U22M3. The high N4
            // entries differ: C16N4 and C20N4 map to identical lists, and C25N4 maps to two
            // different targets. Keys here must stay in step with the current table.
            _atv71ToAtv9XxReferenceMapping = new Dictionary<string, List<string>>
            {
                {
                    "075M3", new List<string>
                    { 
                        "ATV930U15M3" 
                    } 
                },
                { 
                    "U15M3", new List<string>
                    { 
                        "ATV930U22M3" 
                    } 
                },
                {
                    "U22M3", new List<string>
                    {
                        "ATV930U30M3"
                    }
                },
                {
                    "U30M3", new List<string>
                    {
                        "ATV930U40M3"
                    }
                },
                {
                    "U40M3", new List<string>
                    {
                        "ATV930U55M3"
                    }
                },
                {
                    "U55M3", new List<string>
                    {
                        "ATV930U75M3"
                    }
                },
                {
                    "U75M3", new List<string>
                    {
                        "ATV930D11M3"
                    }
                },
                {
                    "D11M3", new List<string>
                    {
                        "ATV930D15M3"
                    }
                },
                {
                    "D15M3", new List<string>
                    {
                        "ATV930D18M3"
                    }
                },
                {
                    "D18M3", new List<string>
                    {
                        "ATV930D22M3"
                    }
                },
                {
                    "D22M3", new List<string>
                    {
                        "ATV930D30M3",
                        "ATV930D30M3C"
                    }
                },
                {
                    "D30M3", new List<string>
                    {
                           "ATV930D37M3",
                           "ATV930D37M3C"
                    }
                },
                {
                     "D37M3", new List<string>
                    {
                           "ATV930D45M3",
                           "ATV930D45M3C"
                    }
                },
                {
                     "D45M3", new List<string>
                    {
                           "ATV930D55M3",
                           "ATV930D55M3C"
                    }
                },
                {
                       "D55M3", new List<string>
                    {
                           "ATV930D75M3",
                           "ATV930D75M3C"
                    }
                },
                {
                     "075N4", new List<string>
                    {
                           "ATV930U15N4"
                    }
                },
                 {
                      "U15N4", new List<string>
                    {
                           "ATV930U22N4"
                    }
                },
                {
                       "U22N4", new List<string>
                    {
                          "ATV930U30N4"
                    }
                },
                {
                       "U30N4", new List<string>
                    {
                            "ATV930U40N4"
                    }
                },
                {
                        "U40N4", new List<string>
                    {
                           "ATV930U55N4"
                    }
                },
                {
                        "U55N4", new List<string>
                    {
                           "ATV930U75N4"
                    }
                },
                {
                        "U75N4", new List<string>
                    {
                            "ATV930D11N4"
                    }
                },
                {
                        "D11N4", new List<string>
                    {
                            "ATV930D15N4"
                    }
                },
                {
                        "D15N4", new List<string>
                    {
                            "ATV930D18N4"
                    }
                },
                {
                         "D18N4", new List<string>
                    {
                           "ATV930D22N4"
                    }
                },
                {
                        "D22N4", new List<string>
                    {
                           "ATV930D30N4"
                    }
                },
                {
                        "D30N4", new List<string>
                    {
                           "ATV930D37N4"
                    }
                },
                {
                        "D37N4", new List<string>
                    {
                           "ATV930D45N4",
                           "ATV930D45N4C"
                    }
                },
                {
                        "D45N4", new List<string>
                    {
                           "ATV930D55N4",
                           "ATV930D55N4C"
                    }
                },
                {
                        "D55N4", new List<string>
                    {
                           "ATV930D75N4",
                           "ATV930D75N4C"
                    }
                },
                {
                        "D75N4", new List<string>
                    {
                           "ATV930D90N4",
                           "ATV930D90N4C"
                    }
                },
                {
                        "D90N4", new List<string>
                    {
                           "ATV930C11N4C"
                    }
                },
                {
                       "C11N4", new List<string>
                    {
                           "ATV930C13N4C"
                    }
                },
                {
                        "C13N4", new List<string>
                    {
                           "ATV930C16N4C"
                    }
                },
                {
                         "C16N4", new List<string>
                    {
                             "ATV930C22N4",
                           "ATV930C22N4C"
                    }
                },
                {
                        "C20N4", new List<string>
                    {
                             "ATV930C22N4",
                           "ATV930C22N4C"
                    }
                },
                {
                         "C25N4", new List<string>
                    {
                            "ATV930C25N4C",
                            "ATV930C31N4C"
                    }
                },
                {
                         "C28N4", new List<string>
                    {
                            "ATV930C31N4C"
                    }
                }
            };
        }

        /// <summary>
        /// Initializes ATV71 to ATV9XX drive current mapping
        /// </summary>
        private void InitializeReferenceMappingCurrent()
        {
            // Holds exactly the 38 keys of the reference table. A key added there with no entry
            // here makes GetSourceCurrent return an empty string for it.
            _atv71ToAtv9XxReferenceCurrent = new Dictionary<string, string>
            {
                { "075M3", "6.1/5.3 A" },
                { "U15M3", "11.3/9.6 A" },
                { "U22M3", "15/12.8 A" },
                { "U30M3", "19.3/16.4 A" },
                { "U40M3", "25.8/22.9 A" },
                { "U55M3", "35/30.8 A" },
                { "U75M3", "45/39.4 A" },
                { "D11M3", "53.3/45.8 A" },
                { "D15M3", "71.7/61.6 A" },
                { "D18M3", "77/69 A" },
                { "D22M3", "88/80 A" },
                { "D30M3", "124/110 A" },
                { "D37M3", "141/127 A" },
                { "D45M3", "167/147 A" },
                { "D55M3", "200/173 A" },
                { "075N4", "3.7/3 A" },
                { "U15N4", "5.8/5.3 A" },
                { "U22N4", "8.2/7.1 A" },
                { "U30N4", "10.7/9 A" },
                { "U40N4", "14.1/11.5 A" },
                { "U55N4", "20.3/17 A" },
                { "U75N4", "27/22.2 A" },
                { "D11N4", "36.6/30 A" },
                { "D15N4", "48/39 A" },
                { "D18N4", "45.5/37.5 A" },
                { "D22N4", "50/42 A" },
                { "D30N4", "66/56 A" },
                { "D37N4", "84/69 A" },
                { "D45N4", "104/85 A" },
                { "D55N4", "120/101 A" },
                { "D75N4", "167/137 A" },
                { "D90N4", "166/134 A" },
                { "C11N4", "202/163 A" },
                { "C13N4", "239/192 A" },
                { "C16N4", "289/233 A" },
                { "C20N4", "357/286 A" },
                { "C25N4", "396/320 A" },
                { "C28N4", "494/396 A" }
            };
        }
    }
}
