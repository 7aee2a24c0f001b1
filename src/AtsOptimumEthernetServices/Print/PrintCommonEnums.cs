/*
 * Holds shared print definitions: FDT document variable indices 0 to 6 and a three-string device
 * I/O parameter record.
 */
namespace AtsOptimumEthernetServices.Print
{
    public class PrintCommonEnums
    {
        /// <summary>
        /// Managed FDT DocImp Variable.
        /// </summary>
        public enum eFdtDocVariable
        {
            /// <summary>
            /// Explicit contiguous values; renumbering changes each name's integer value.
            /// </summary>
            FdtDocVar_Name = 0,
            FdtDocVar_Descriptor = 1,
            FdtDocVar_Display = 2,
            FdtDocVar_Unit = 3,
            FdtDocVar_LowerRange = 4,
            FdtDocVar_UpperRange = 5,
            FdtDocVar_StatusFlag = 6
        }

        #region DeviceParams
        
        /// <summary>
        /// Structure for I/O Communication parameters
        /// </summary>
        public struct DeviceParam
        {
            /// <summary>
            /// Fields default to null in a default-constructed DeviceParam.
            /// </summary>
            public string Code;
            public string Description;
            public string LogicalAddress;
        }
        #endregion
    }
}
