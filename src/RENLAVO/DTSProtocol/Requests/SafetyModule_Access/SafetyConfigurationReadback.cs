/*
 * Builds and parses the Execute_Service request with the Safety_Configuration_Readback subcode.
 * EncodeInNativeFormat packs two CRC arguments into four service data bytes and passes them, with
 * the session id and requester id from the owning DTSProtocol, to DriveTransportServices for
 * framing. DecodeFromNativeFormat turns the reply into an OK flag plus an optional
 * service-specific result. Encoding depends on the protocol's session state, so it yields null
 * when no session is open.
 */
using ArchitectureLayer.Architecture;

using RENLAVO.ProtMgr.Communication;

using System;
using DriveTransportServices;
namespace RENLAVO.DTSProtocol.Requests.SafetyModule_Access
{

    public class SafetyConfigurationReadback : Request
    {

        #region Private fields


        /// <summary>
        /// Kept so encoding can read SessionOpen, GetSessionId and RequesterId from the owning
        /// protocol.
        /// </summary>
        private readonly DTSProtocol _dtsProtocol;
        private const string RequestId = "SafetyReadback";

        /// <summary>
        /// Service Id
        /// </summary>
        protected byte ServiceID = (byte)DriveTransportTypes.eServices.Execute_Service;
        /// <summary>
        /// Service subcode
        /// </summary>
        protected byte ServiceSubCode = (byte)DriveTransportTypes.eExecute_Service_Sub_Code.Safety_Configuration_Readback;

        #endregion

        #region Constructors

        public SafetyConfigurationReadback(IKernel kernel, DTSProtocol ownerProtocol)
            : base(RequestId, ownerProtocol, kernel)
        {
            _dtsProtocol = ownerProtocol;
        }

        #endregion

        #region Request Members

        /// <summary>
        /// Passes this request and its arguments to requestOwner.SendData and returns that result
        /// unchanged.
        /// </summary>
        public override object[] Execute(params object[] arguments)
        {
            return requestOwner.SendData(this, arguments);

        }

        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            if (arguments != null && arguments.Length == 2)
            {
                DriveTransportTypes.Requester requesterId = _dtsProtocol.RequesterId;
                ushort passwordCrc;
                ushort fileCrc;
                // Both arguments go through ToString and UInt16.TryParse, so the int 4660 or the
                // string "4660" is accepted, while 70000, -1 or non-numeric text fails and null is
                // returned, as it is when no session is open.
                if (_dtsProtocol.SessionOpen &&
                    UInt16.TryParse(arguments[0].ToString(), out passwordCrc) &&
                    UInt16.TryParse(arguments[1].ToString(), out fileCrc))
                {
                    byte sessionId = _dtsProtocol.GetSessionId();
                    byte[] serviceData = new byte[4];
                    // Password CRC bytes come first, then file CRC bytes, each pair written as
                    // GetMostSignificantByte then GetLeastSignificantByte.
                    serviceData[0] = Utilities.GetMostSignificantByte(passwordCrc);
                    serviceData[1] = Utilities.GetLeastSignificantByte(passwordCrc);
                    serviceData[2] = Utilities.GetMostSignificantByte(fileCrc);
                    serviceData[3] = Utilities.GetLeastSignificantByte(fileCrc);
                    return
                        DriveTransportServices.DriveTransportServices.EncodeExecuteServiceInNativeFormat(ServiceID,
                            ServiceSubCode, serviceData, sessionId, 0, requesterId);
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        public override Object[] DecodeFromNativeFormat(byte[] response)
        {
            object[] decodedResponse = null;
            // A null reply gives null; otherwise index 0 holds whether the response code is OK,
            // and index 1 stays null unless the service status reports a specific service result.
            if (response != null)
            {
                var executeServiceResult = DriveTransportServices.DriveTransportServices.DecodeExecuteServiceFromNativeFormat(response);
                decodedResponse = new Object[2];

                decodedResponse[0] = executeServiceResult.responseCode == DriveTransportTypes.eResponseCode.OK;
                if (executeServiceResult.serviceStatus == DriveTransportTypes.eServiceStatusResult.SPECIFIC_SERVICE_RESULT)
                {
                    decodedResponse[1] = executeServiceResult.specificServiceResult;
                }
            }
            return decodedResponse;

        }

        #endregion


    }
}
