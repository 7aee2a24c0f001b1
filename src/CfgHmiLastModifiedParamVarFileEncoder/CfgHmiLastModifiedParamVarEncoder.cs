/*
 * Subclasses the base file encoder only to report a fixed item count.
 */
using ATS48PlusParameterFileEncoders;
using ParametersManager.Valorizations.Files;
using System.Collections.Generic;

namespace CfgHmiLastModifiedParamVarFileEncoder
{
    public class CfgHmiLastModifiedParamVarEncoder : ATS48PlusFileEncoder
    {
        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // Ignores the list entirely, so empty or null input still yields two.
            return 2;
        }
    }
}
