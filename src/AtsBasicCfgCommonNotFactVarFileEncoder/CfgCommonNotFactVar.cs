/*
 * Describes a fixed record layout of two 2-byte fields, AUBD at byte offset 0 and EUBD at offset
 * 2, and passes both enums as type arguments to the shared parameter-based encoder. The subclass
 * changes only how items are counted and wraps the base encoding so that failures come back as
 * null.
 */
using System;
using System.Collections.Generic;
using AtsBasicVariableFileEncoder;
using ParametersManager;
using ParametersManager.Valorizations.Files;


namespace AtsBasicCfgCommonNotFactVarFileEncoder
{
    public class CfgCommonNotFactVar
    {
        /// <summary>
        /// Values are byte offsets. The fields sit back to back, so EUBD starts where AUBD ends (0
        /// + 2 = 2).
        /// </summary>
        public enum CfgCommonNotFactVarBytePosition : int
        {
            AUBD = 0,
            EUBD = 2,
        }
        public enum CfgCommonNotFactVarByteSize : int
        {
            AUBD = 2,
            EUBD = 2,
        }
    }

    public class CfgCommonNotFactVarFileEncoder : ParameterBasedVarFilesEncoder<CfgCommonNotFactVar.CfgCommonNotFactVarBytePosition, CfgCommonNotFactVar.CfgCommonNotFactVarByteSize>
    {
        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // Three list elements are not counted as items, so 10 elements give 7. Fewer than 3
            // elements makes Convert.ToUInt16 throw OverflowException.
            return Convert.ToUInt16(fileContentElements.Count - 3);
        }

        protected override byte[] GetEncodedData(System.Collections.Generic.IList<FileContentElement> fileContentElements, ushort fileSize, int staringIndex, string confName)
        {
            byte[] returnValue = null;
            // A null element list, or any exception from the base encoder, returns null rather
            // than throwing.
            try
            {
                if (fileContentElements != null)
                {
                    returnValue = base.GetEncodedData(fileContentElements, fileSize,  staringIndex, confName);
                }
            }
            catch (Exception)
            {
            }
            return returnValue;
        }
    }
}
