/*
 * Configures the base help-file validation service with a programming manual file name and a list
 * of accepted hash values held as byte arrays. Both overrides return fixed data, and the list is a
 * public static field shared by every instance.
 */
using System.Collections.Generic;
using ArchitectureLayer.Services;
using CommonDtmServices.HelpValidation;

namespace AtsBasicSystemServices.HelpFileValidation
{
    public class AtsBasicValidateHelpFileService : ValidateHelpFileService
    {
        /// <summary>
        /// Holds eight arrays. The first six carry the same numbers as the hash strings in
        /// AtsBasicSetHelpFileFootPrintData: the five online help entries in order, then the
        /// programming manual entry.
        /// </summary>
        public static List<byte[]> PossibleChmHashKeys = new List<byte[]>
        {
            new byte[] { 239, 249, 198, 160, 74, 54, 212, 6, 70, 51, 134, 237, 61, 130, 166, 121, 242, 244, 108, 0, 221, 48, 152, 36, 219, 128, 169, 228, 145, 124, 130, 173 },
            new byte[] { 15, 24, 143, 214, 188, 205, 189, 8, 242, 114, 223, 73, 181, 253, 88, 11, 83, 183, 199, 107, 24, 202, 249, 88, 200, 96, 95, 203, 97, 144, 24, 191 },
            new byte[] { 133, 60, 141, 46, 39, 217, 7, 97, 250, 235, 40, 7, 145, 118, 131, 163, 33, 250, 45, 254, 129, 161, 110, 103, 145, 198, 132, 9, 196, 167, 154, 69 },
            new byte[] { 54, 120, 204, 238, 83, 203, 222, 49, 17, 212, 225, 183, 34, 178, 56, 125, 114, 175, 66, 209, 196, 23, 127, 103, 10, 127, 245, 1, 196, 126, 39, 60 },
            new byte[] { 14, 134, 161, 55, 167, 98, 27, 70, 188, 128, 171, 15, 176, 157, 93, 180, 161, 182, 142, 49, 169, 251, 117, 180, 153, 100, 162, 240, 7, 89, 149, 40 },
            new byte[] { 97, 124, 153, 83, 158, 162, 127, 184, 191, 6, 55, 73, 255, 103, 102, 253, 192, 46, 106, 88, 201, 250, 116, 225, 97, 218, 66, 109, 18, 198, 60, 47 },
            new byte[] { 55, 221, 93, 196, 169, 195, 48, 167, 206, 175, 12, 253, 107, 209, 49, 32, 111, 128, 19, 149, 193, 221, 208, 80, 234, 43, 199, 91, 242, 37, 206, 87 },
            new byte[] { 168, 39, 244, 184, 205, 30, 127, 110, 251, 104, 220, 112, 225, 85, 167, 173, 253, 35, 136, 204, 50, 181, 69, 244, 154, 243, 125, 64, 45, 252, 34, 201 },
        };

        protected override string ProgrammingManualFileName => "ATS430prog";

        /// <summary>
        /// Returns the shared static list itself rather than a copy, so any run-time change to
        /// PossibleChmHashKeys reaches every instance.
        /// </summary>
        protected override List<byte[]> PossibleChmHashKeysList => PossibleChmHashKeys;

        public AtsBasicValidateHelpFileService(IServiceOwner serviceOwner) : base(serviceOwner)
        {
        }
    }

}
