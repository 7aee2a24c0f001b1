/*
 * Plugs the one-byte LAC position and size enums into the generic parameter-based variable file
 * encoder, and reports a fixed item count.
 */
using AtsBasicVariableFileEncoder;
using System.Collections.Generic;
using ParametersManager.Valorizations.Files;

namespace AtsBasicCfgParametersProtectionVarFileEncoder
{
    public class CfgParametersProtectionVarFileEncoder : ParameterBasedVarFilesEncoder<CfgParametersProtectionVar.CfgParametersProtectionVarBytePosition,
        CfgParametersProtectionVar.CfgParametersProtectionVarByteSize>
    {
        private const ushort NumberOfItemsInFile = 1;

        /// <summary>
        /// Ignores the passed elements and always reports 1, which matches the single LAC entry in
        /// the layout enums.
        /// </summary>
        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            return NumberOfItemsInFile;
        }
    }
}
