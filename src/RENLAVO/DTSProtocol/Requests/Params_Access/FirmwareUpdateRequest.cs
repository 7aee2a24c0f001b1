/*
 * Sends firmware update data with service 0x19 and subcode 0x01. When the drive answers that the
 * job runs asynchronously, it polls the job status until the job finishes or 30 seconds pass.
 * EncodeInNativeFormat wraps a caller-supplied byte array as the payload. DecodeFromNativeFormat
 * reads the first reply and, in the asynchronous case, issues GetAsyncServiceStatus requests
 * through the owning DTSProtocol using the message tag from that reply. Decoding can therefore
 * block the calling thread for up to Timeout milliseconds.
 */
using System;
using ArchitectureLayer.Architecture;
using RENLAVO.ProtMgr.Communication;
using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;
using DTSProtocol = RENLAVO.DTSProtocol.DTSProtocol;

namespace RENLAVO.DTSProtocol.Requests.Params_Access
{
    public class FirmwareUpdateRequest : Request
    {
        private const byte ServiceID = 0x19; // Firmware Update Service
        private const byte ServiceSubCode = 0x01;
        private const string RequestId = "FirmwareUpdate";
        /// <summary>
        /// Timeout is the total polling budget measured with Environment.TickCount; WaitTime is the
        /// pause taken after a query that returns no status.
        /// </summary>
        private const Int32 Timeout = 30000;//milliseconds;
        private const Int32 WaitTime = 100; //milli seconds; 
        private readonly DTSProtocol _dtsProtocol;

        public FirmwareUpdateRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base(RequestId, ownerProtocol, kernel)
        {
            _dtsProtocol = ownerProtocol;
        }

        public override object[] Execute(params object[] arguments)
        {
            return requestOwner.SendData(this, arguments);
        }


        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            // Needs exactly one argument and an open session, otherwise returns null; a non-byte[]
            // argument becomes a null payload through the as cast.
            if ((arguments != null) && (arguments.Length == 1))
            {
                if (_dtsProtocol.SessionOpen)
                {
                    Requester requesterId = _dtsProtocol.RequesterId;
                    var serviceRequestSpecificDataSection = arguments[0] as Byte[];

                    byte sessionId = _dtsProtocol.GetSessionId();
                    return
                        DriveTransportServices.DriveTransportServices.EncodeExecuteServiceInNativeFormat(ServiceID, ServiceSubCode,
                                                                                   serviceRequestSpecificDataSection,
                                                                                   sessionId, 0, requesterId);
                }
                return null;
            }
            return null;
        }

        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            byte[] specificDataSection = null;
            // Stays null for a null response, a non-OK response code, or a status that is neither
            // completed nor one of the two asynchronous values.
            object[] result = null;

            if (response != null)
            {
                ExecuteServiceResult executeServiceResult =
                    DriveTransportServices.DriveTransportServices.DecodeExecuteServiceFromNativeFormat(response);
                if (executeServiceResult.responseCode == eResponseCode.ResponseCodeOk)
                {
                    if (eServiceStatusResult.StatusProcessCompleted == executeServiceResult.serviceStatus)
                    {
                        specificDataSection = new byte[0];
                        specificDataSection = executeServiceResult.specificDataSection;

                        // If the job completed at once, the result is {true, the reply's data
                        // section}.
                        result = new object[] { true, specificDataSection };
                    }
                    else if ((eServiceStatusResult.StatusAsyncProcessIsExecutedStatusNotAvailable ==
                              executeServiceResult.serviceStatus) ||
                             (eServiceStatusResult.StatusAsyncProcessIsExecutedStatusAvailable ==
                              executeServiceResult.serviceStatus))
                    {
                        // The drive's specificServiceResult serves as the message tag that
                        // identifies this job in every status query.
                        byte messageTag = executeServiceResult.specificServiceResult;
                        object[] serviceStatus = null;
                        Int32 timepending = FirmwareUpdateRequest.Timeout;
                        Int32 startTick = System.Environment.TickCount;
                        while (true)
                        {
                            serviceStatus = _dtsProtocol.ExecuteCommunicationRequest("GetAsyncServiceStatus",
                                                new object[] { ServiceID, ServiceSubCode, messageTag });
                            // The remaining time is recomputed after each query. Example: if the
                            // start tick is 1000 and the current tick is 31200, then 30000 - 30200
                            // = -200, which ends the loop.
                            timepending = FirmwareUpdateRequest.Timeout - (System.Environment.TickCount - startTick);
                            if (serviceStatus == null)
                            {
                                // Only a null status waits 100 ms before the next check; an
                                // in-progress status polls again immediately without pausing.
                                System.Threading.Thread.Sleep(WaitTime);
                            } // release the thread
                            // On timeout the loop ends with the last status received, which may be
                            // null or still an in-progress value, and that becomes the result.
                            if (timepending < 0) { break; }//timeout
                            if (serviceStatus != null)
                            {
                                if ((eServiceStatusResult)serviceStatus[0] == eServiceStatusResult.StatusAsyncProcessIsExecutedStatusNotAvailable)
                                {
                                    continue;
                                }
                                else if ((eServiceStatusResult)serviceStatus[0] == eServiceStatusResult.StatusAsyncProcessIsExecutedStatusAvailable)
                                {
                                    continue;
                                }
                            }
                            // Any non-null status other than the two in-progress values ends
                            // polling. The result is then GetAsyncServiceStatus's {status, data}
                            // pair, not the {true, data} form of the immediate case.
                            if (serviceStatus != null) break;//success

                        }
                        result = serviceStatus;
                    }
                }
            }

            return result;
        }
    }
}
