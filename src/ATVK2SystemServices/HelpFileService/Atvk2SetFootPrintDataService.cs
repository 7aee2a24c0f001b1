/*
 * Gives the base help footprint service two hash key tables, one for the programming manual and
 * one for the online help, keyed by the same six four-digit strings. Each value is text holding 32
 * comma-separated byte values in braces. The constructor assigns the public static dictionaries to
 * the overridden properties, so those properties refer to the same dictionary objects.
 */
using CommonDtmServices.HelpValidation;
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;

namespace ATVK2SystemServices.HelpFileService
{
    public class Atvk2SetFootPrintDataService : SetHelpFileFootPrintDataService
    {
        /// <summary>
        /// Both properties are still null while the base constructor runs, because they are
        /// assigned only in this class's constructor body.
        /// </summary>
        protected override Dictionary<string, string> ProgrammingManualHashKeyList { get; }

        protected override Dictionary<string, string> OnlineHelpHashKeyList { get; }

        public Atvk2SetFootPrintDataService(IArchitectureElement serviceOwner)
            : base(serviceOwner)
        {
            try
            {
                // The static initializers have already run at this point, so the dictionaries
                // being assigned are non-null.
                ProgrammingManualHashKeyList = ProgrammingManualHashKeys;
                OnlineHelpHashKeyList = OnlineHelpHashKeys;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Changing this dictionary also changes what OnlineHelpHashKeyList returns for every
        /// instance, since they share the object.
        /// </summary>
        public static Dictionary<string, string> OnlineHelpHashKeys =
            new Dictionary<string, string>
            {
                {
                    "1031","{240,155,106,163,30,98,112,124,239,103,183,87,112,1,53,175,221,87,229,186,114,36,105,28,52,23,128,111,236,138,19,80}"
                },
                {
                    "1033","{106,229,248,238,86,198,192,240,130,201,214,117,45,65,164,188,239,42,250,213,91,115,29,244,237,227,23,114,223,54,171,20}"
                },
                {
                    "1034","{52,111,24,73,183,11,70,175,206,140,177,69,115,196,13,154,46,72,253,95,108,154,228,222,17,146,22,150,39,235,118,68}"
                },
                {
                    "1036","{80,19,19,5,81,92,126,217,169,73,141,6,175,154,89,77,240,187,102,112,82,35,49,14,1,205,92,128,17,158,50,162}"
                },
                {
                    "1040","{125,96,152,121,175,48,247,45,153,105,74,66,84,214,90,41,23,164,56,90,66,135,50,77,120,174,162,210,35,173,119,147}"
                },
                {
                    "2052","{120,14,203,226,74,115,74,217,189,217,22,195,244,167,118,235,102,112,51,189,167,43,5,89,198,236,12,208,185,226,18,129}"
                }
            };

        /// <summary>
        /// Uses the same keys as OnlineHelpHashKeys. ProgrammingManualHashKeyList on every instance
        /// refers to this object.
        /// </summary>
        public static Dictionary<string, string> ProgrammingManualHashKeys =
            new Dictionary<string, string>
            {
                {
                    "1031","{64,75,239,27,33,91,184,70,209,184,40,232,65,42,163,241,199,240,111,120,93,19,3,71,244,169,227,107,246,140,62,22}"
                },
                {
                    "1033","{73,100,148,91,221,156,198,142,0,231,6,83,182,114,221,45,49,87,69,122,208,21,237,56,174,35,116,130,229,166,143,123}"
                },
                {
                    "1034","{0,78,163,72,222,141,133,156,178,173,171,198,106,124,165,78,11,247,93,122,143,136,196,80,48,22,252,146,219,197,254,118}"
                },
                {
                    "1036","{200,3,230,133,158,94,130,159,163,57,157,21,182,99,112,71,224,70,201,54,81,92,223,83,82,237,254,45,23,25,53,234}"
                },
                {
                    "1040","{245,149,2,64,141,99,33,217,54,109,83,39,89,98,242,22,47,24,135,195,1,144,242,19,174,3,72,57,22,121,95,127}"
                },
                {
                    "2052","{28,34,201,218,63,54,172,49,19,149,46,171,3,77,148,177,100,92,197,112,194,180,39,200,113,30,226,146,87,181,109,13}"
                }
            };
    }
}
