/*
 * Extends the shared status-attribute reader with a K2-specific fault conversion and a
 * RunningForward flag. ReadStatusAttributes first lets the base class fill _statusAttributeValues.
 * It then sets the RunningForward entry from the status-and-velocity object.
 */
using System;
using System.Collections;
using ArchitectureLayer.Log;
using CommonDtmComponent.ServicesHandlers;
using ATVK2ServicesCommon.Utilities;
using CommonDtmShared.Extensions;
using CommonDtmShared.ViewModels.ModelAttributes;

namespace AtvK2ProtocolServices.ServiceHandlers
{
    public class K2DTMStatusAttributeHandler : DTMStatusAttributeHandler
    {
        private const byte RunForwardBitPosition = 4;

        #region Constructor

        public K2DTMStatusAttributeHandler(RENLAVO.SysDev.Architecture.IDeviceBrick deviceBrick, CommonDtmShared.DeviceStatusHandler deviceStatusHandler)
            : base(deviceBrick, deviceStatusHandler)
        {
        }

        #endregion

        #region Public method
        
        /// <summary>
        /// Casts the raw fault value to the LFT enum, so a code the enum does not list comes back
        /// as a bare number of that enum type.
        /// </summary>
        public override object GetCurrentFault()
        {
            var currentFaultValue = _deviceStatusHandler?.ReadCurrentFault();
            return (ParameterEnums.LftParameterEnumValues)currentFaultValue!.Value;
        }

        protected override void ReadStatusAttributes()
        {
            try
            {
                // Any exception here or below is swallowed, which leaves whatever the base call
                // already stored.
                base.ReadStatusAttributes();
                
                byte[]? statusAnd = _deviceStatusHandler?.ReadStatusAndVelocityObject();

                if (statusAnd != null && statusAnd.Length >= 4)
                {
                    // The bytes are reversed, so BitArray bits 0 to 7 are byte 3's bits from the
                    // lowest up. Bit 4 tested below is therefore bit 4 of statusAnd[3].
                    BitArray statusBits = new BitArray(new[] { statusAnd[3], statusAnd[2], statusAnd[1], statusAnd[0] });
                    _statusAttributeValues[nameof(StatusViewModel.RunningForward)] = IsRunningForward(statusBits);
                }
            }
            catch (Exception)
            {
            }
            
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Forward means the bit is clear. For example, byte 3 = 0x10 gives false and 0x00 gives
        /// true.
        /// </summary>
        private bool IsRunningForward(BitArray statusBits)
        {
            return statusBits.Length > RunForwardBitPosition && !statusBits[RunForwardBitPosition];
        }

        #endregion
    }
}
