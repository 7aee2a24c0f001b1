/*
 * Checks whether the device answers by reading one parameter again and again through the parent
 * system device's protocols manager. It keeps reading until either two reads succeed or three
 * fail, and returns the outcome of the last counted read as a one-element array. A pass made while
 * release of communication is being prepared does not read and adds to neither counter. Any
 * exception gives { false }.
 */
using System;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmFunctions.DeviceReadyToConnect
{
    public class DeviceReadyToConnectService : SynchronousService
    {
        #region Private Constants

        private const string ServiceId = "DeviceReadyToConnectService";

        /// <summary>
        /// Address passed to the "ReadParamsNonCons" communication service on every read.
        /// </summary>
        private const UInt16 HmisParameterAddress = 3240;

        #endregion

        #region Private Fields
        private IDeviceBrick deviceBrick;
        private SystemDeviceBrick systemDeviceBrick;
        #endregion

        #region Constructor

        public DeviceReadyToConnectService(IServiceOwner serviceOwner) :
            base(ServiceId, serviceOwner)
        {
            deviceBrick = (DeviceBrick)serviceOwner;
            // The parent must be a SystemDeviceBrick for this cast to succeed. A null parent
            // leaves the field null, and DoExecute then skips the loop.
            systemDeviceBrick = (SystemDeviceBrick)deviceBrick.ParentDevice;

        }



        #endregion


        #region SynchronousService Functions

        protected override object[] DoExecute(params object[] arguments)
        {
            bool result = false;
            Int32 exchangeFailureCounter = 0;
            Int32 exchangeSuccessCounter = 0;

            try
            {
                // With no system device or no protocol manager, no read is made and the result
                // stays false.
                if (systemDeviceBrick?.ProtocolManager != null)
                {
                    // Stops at 2 successes or 3 failures, so at most four reads are counted. For
                    // example, fail, success, success returns true after three reads, and success,
                    // fail, fail, fail returns false after four.
                    do
                    {
                        if (!systemDeviceBrick.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
                        {
                            var readResult =
                                systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(
                                    "ReadParamsNonCons", HmisParameterAddress);

                            // A read counts as a success only if the reply has at least two
                            // elements and its first element is the bool true.
                            if (readResult != null
                                && readResult.Length > 1
                                && readResult[0] is bool
                                && (bool)readResult[0])
                            {
                                exchangeSuccessCounter++;
                                result = true;
                            }
                            else
                            {
                                exchangeFailureCounter++;
                                result = false;
                            }

                            // Clears the timeout flag after every counted read, whether it
                            // succeeded or failed.
                            systemDeviceBrick.ProtocolsManager.SetTimeoutFlag(false);
                        }
                    } while (exchangeSuccessCounter!=2 && exchangeFailureCounter!=3);
                }
            }
            catch (Exception)
            {
                // An exception from any read ends the loop and reports false, even if earlier
                // reads succeeded.
                result = false;
            }

            return (new object[] { result });
        }
        
        #endregion
    }
}
