/*
 * Supplies help-file footprint data to its base service as two dictionaries, one for the online
 * help and one for the programming manual. Each dictionary maps a string key to a hash written as
 * comma-separated numbers in braces. The constructor points both overridden properties at public
 * static dictionaries, so every instance shares the same dictionary objects.
 */
using ArchitectureLayer.Architecture;
using CommonDtmServices.HelpValidation;
using System.Collections.Generic;

namespace AtsBasicSystemServices.HelpFileValidation
{
    public class AtsBasicSetHelpFileFootPrintData : SetHelpFileFootPrintDataService
    {
        protected override Dictionary<string, string> ProgrammingManualHashKeyList { get; }

        protected override Dictionary<string, string> OnlineHelpHashKeyList { get; }

        public AtsBasicSetHelpFileFootPrintData(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
            // Static field initialisers run before this constructor, so both properties receive
            // non-null dictionaries. Entries later added to the static dictionaries show through
            // the properties, but reassigning a static field after construction does not.
            ProgrammingManualHashKeyList = ProgrammingManualHashKeys;
            OnlineHelpHashKeyList = OnlineHelpHashKeys;
        }

        public static Dictionary<string, string> OnlineHelpHashKeys = new Dictionary<string, string>
        {
            {"1033", "{239,249,198,160,74,54,212,6,70,51,134,237,61,130,166,121,242,244,108,0,221,48,152,36,219,128,169,228,145,124,130,173}"},
            {"1031", "{15,24,143,214,188,205,189,8,242,114,223,73,181,253,88,11,83,183,199,107,24,202,249,88,200,96,95,203,97,144,24,191}"},
            {"1034", "{133,60,141,46,39,217,7,97,250,235,40,7,145,118,131,163,33,250,45,254,129,161,110,103,145,198,132,9,196,167,154,69}"},
            {"1036", "{54,120,204,238,83,203,222,49,17,212,225,183,34,178,56,125,114,175,66,209,196,23,127,103,10,127,245,1,196,126,39,60}"},
            {"1040", "{14,134,161,55,167,98,27,70,188,128,171,15,176,157,93,180,161,182,142,49,169,251,117,180,153,100,162,240,7,89,149,40}"}
        };
        /// <summary>
        /// Holds one entry, while the online help dictionary holds five.
        /// </summary>
        public static Dictionary<string, string> ProgrammingManualHashKeys = new Dictionary<string, string>
        {
            {"1033", "{97,124,153,83,158,162,127,184,191,6,55,73,255,103,102,253,192,46,106,88,201,250,116,225,97,218,66,109,18,198,60,47}"}
        };

    }
}
