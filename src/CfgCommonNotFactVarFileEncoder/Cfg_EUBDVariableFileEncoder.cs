/*
 * Defines a record of two 2-byte fields, AUBD at offset 0 and EUBD at offset 2, and hands that
 * layout to the generic parameter-based encoder through its type arguments.
 */
using ParametersManager.Valorizations.Files;
using Ats48PlusVariableFileEncoder;
using System.Collections.Generic;

namespace CfgCommonNotFactVarFileEncoder
{
    public class CfgCommonNotFactVar
        {
        /// <summary>
        /// Byte position
        /// </summary>
        public enum CfgCommonNotFactVarBytePosition
        {
            AUBD = 0,
            /// <summary>
            /// EUBD starts right after AUBD's two bytes, so the fields are contiguous.
            /// </summary>
            EUBD = 2
        }
        /// <summary>
        /// Byte size
        /// </summary>
        public enum CfgCommonNotFactVarByteSize
        {
            AUBD = 2,
            EUBD = 2
        }

        public CfgCommonNotFactVar()
        {              
        }
    } 

    /// <summary>
    /// Variable file encoder. 
    /// </summary>
    public class CfgCommonNotFactVarFileEncoder
        : ParameterBasedVarFilesEncoder<CfgCommonNotFactVar.CfgCommonNotFactVarBytePosition, CfgCommonNotFactVar.CfgCommonNotFactVarByteSize>
    {
        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // Three elements are left out of the count, so five elements give 2.
            return (ushort)(fileContentElements.Count - 3);
        }

        protected override byte[] GetEncodedData(IList<FileContentElement> fileContentElements, ushort fileSize, int staringIndex, string confName)
        {
            // Encoding is done entirely by the base class.
            return base.GetEncodedData(fileContentElements, fileSize, staringIndex, confName);
        }
    }
}
