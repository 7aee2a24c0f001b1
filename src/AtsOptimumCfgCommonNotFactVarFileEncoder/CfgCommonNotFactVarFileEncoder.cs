/*
 * Supplies the base parameter-based encoder with this file's layout (two 2-byte fields at byte
 * offsets 0 and 2), reports the item count, and hands the actual encoding to the base class.
 */
using System;
using System.Collections.Generic;

using ParametersManager;
using AtsOptimumVariableFileEncoder;
using ParametersManager.Valorizations.Files;

namespace AtsOptimumCfgCommonNotFactVarFileEncoder
{
    public class CfgCommonNotFactVarFileEncoder : ParameterBasedVarFilesEncoder<CfgCommonNotFactVar.CfgCommonNotFactVarBytePosition, CfgCommonNotFactVar.CfgCommonNotFactVarByteSize>
    {
        protected override UInt16 GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // Three elements are excluded from the count, so 5 elements give 2; fewer than 3 makes
            // Convert.ToUInt16 throw OverflowException.
            return Convert.ToUInt16(fileContentElements.Count - 3);
        }

        protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, UInt16 fileSize, Int32 staringIndex, String confName)
        {
            Byte[] ret = null;
            try
            {
                if (fileContentElements != null)
                {
                    ret = base.GetEncodedData(fileContentElements, fileSize, staringIndex, confName);
                }
            }
            catch (Exception)
            {
                
            }
            // Stays null when the element list is null or base encoding throws.
            return ret;
        }

    }
}
