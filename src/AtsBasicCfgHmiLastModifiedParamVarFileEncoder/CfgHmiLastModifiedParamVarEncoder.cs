/*
 * Subclasses the base file encoder and overrides only its item count, which stays fixed regardless
 * of the file contents.
 */
using System;
using ParametersManager.Valorizations;
using AtsBasicParameterFileEncoders;
using ParametersManager.Valorizations.Files;

namespace AtsBasicCfgHmiLastModifiedParamVarFileEncoder
{
    public class CfgHmiLastModifiedParamVarEncoder : AtsBasicFileEncoder
    {
        protected override UInt16 GetNumberOfItemsInTheFile(System.Collections.Generic.IList<FileContentElement> fileContentElements)
        {
            // The list is never read, so an empty list or one with ten elements still yields 2.
            return 2;
        }
    }
}
