/*
 * Builds and reads three drive write requests that follow the same pattern. Execute passes the
 * request and its arguments to requestOwner.SendData. EncodeInNativeFormat turns the arguments
 * into an execute-service frame, and DecodeFromNativeFormat turns the reply bytes back into an
 * object array. Each encoder reads the requester id and the current session id from the owning
 * DTSProtocol at encode time, so the protocol's session state must be set up before a request is
 * sent. DeviceVisualLocalizationRequest sends no payload, WriteCommand packs flags from a
 * WriteCommandArgs into two bytes, and WriteCommandAndTarget packs a 16-bit target and four flags
 * into four bytes.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using RENLAVO.ProtMgr.Communication;
using DriveTransportServices;
using DriveTransportServices.DriveTransportTypes;
using DTSProtocol = RENLAVO.DTSProtocol.DTSProtocol;

namespace RENLAVO.DTSProtocol.Requests.Params_Access
{
    /// <summary>
    /// Sends command 0x04 with subcode 0x03; the encoder ignores any arguments given to Execute.
    /// </summary>
    class DeviceVisualLocalizationRequest : Request
    {
        private readonly DTSProtocol _dtsProtocol;
        private const string RequestId = "DeviceVisualLocalization";

        //Write Command
        private const byte CommandCode = 0x04;
        private const byte WriteSubCode = 0x03;


        //Constructor
        public DeviceVisualLocalizationRequest(IKernel kernel, DTSProtocol ownerProtocol)
            : base(RequestId, ownerProtocol, kernel)
        {
            _dtsProtocol = ownerProtocol;
        }


        public override Object[] Execute(params object[] arguments)
        {
            return requestOwner.SendData(this, arguments);
        }


        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            // The payload is an empty array, so the frame carries only the command, subcode,
            // session and requester fields.
            byte[] writeValue = new byte[0];
            Requester requesterId = _dtsProtocol.RequesterId;
            byte sessionId = _dtsProtocol.GetSessionId();
            return DriveTransportServices.DriveTransportServices.EncodeExecuteServiceInNativeFormat(CommandCode, WriteSubCode, writeValue, sessionId, 0, requesterId);
        }

        public override Object[] DecodeFromNativeFormat(byte[] response)
        {
            // Starts as {false}, so any reply that is not both ResponseCodeOk and
            // StatusProcessCompleted yields false; the array always has exactly one element.
            Object[] result = new Object[] { false };
            ExecuteServiceResult decodedResponse = DriveTransportServices.DriveTransportServices.DecodeExecuteServiceFromNativeFormat(response);
            //Server has executed the write command
            if (eResponseCode.ResponseCodeOk == decodedResponse.responseCode
                && eServiceStatusResult.StatusProcessCompleted == decodedResponse.serviceStatus)
            {
                result[0] = true;
            }
            return result;
        }
    }

    /// <summary>
    /// Writes the control word with command 0x01 and subcode 0x02; a reply counts as success only
    /// when its service-specific result equals WriteOkResult (0x07).
    /// </summary>
    [WriteOperation]
    class WriteCommand : Request
    {
        private readonly DTSProtocol _dtsProtocol;
        private const string RequestId = "WriteCommand";
        private const byte CommandCode = 0x01;
        private const byte WriteSubCode = 0x02;
        private const byte WriteOkResult = 0x07;

        public WriteCommand(IKernel kernel, DTSProtocol ownerProtocol)
            : base(RequestId, ownerProtocol, kernel)
        {
            _dtsProtocol = ownerProtocol;
        }

        public override Object[] Execute(params object[] arguments)
        {
            // Any exception from SendData is caught here, so callers get null instead of an
            // exception.
            try
            {
                return requestOwner.SendData(this, arguments);
            }
            catch (Exception)
            {

            }
            return null;
        }


        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            try
            {
                // arguments[0] must be a WriteCommandArgs; a missing or wrongly typed argument
                // throws here, and the catch below makes the method return null.
                WriteCommandArgs writeArgs = (WriteCommandArgs)arguments[0];
                // Both bytes start at zero and each flag adds its own distinct bit to byte 1, so
                // adding works like a bitwise OR. Example: with RunCommand and FaultResetCommand
                // set, writeValue becomes {0x00, 0x03}.
                byte[] writeValue = new byte[2];
                writeValue[0] = 0x00;
                writeValue[1] = 0x00;

                if (writeArgs.RunCommand)
                    writeValue[1] = (byte)(writeValue[1] + 0x01);

                if (writeArgs.FaultResetCommand)
                    writeValue[1] = (byte)(writeValue[1] + 0x02);

                if (writeArgs.CoastToStopCommand)
                    writeValue[1] = (byte)(writeValue[1] + 0x08);

                if (writeArgs.PreHeatingCommand)
                    writeValue[1] = (byte)(writeValue[1] + 0x10);

                if (writeArgs.SecondMotorSelectionCommand)
                    writeValue[1] = (byte)(writeValue[1] + 0x20);

                // The small motor test adds the most-significant-byte helper result for 0x0200 to
                // byte 0 and the least-significant-byte helper result to byte 1, on top of any
                // flags already set.
                if (writeArgs.SmallMotorTestCommand)
                {
                    ushort smallMotorTestValue = 0x0200;
                    writeValue[0] += (Utilities.GetMostSignificantByte(smallMotorTestValue));
                    writeValue[1] += (Utilities.GetLeastSignificantByte(smallMotorTestValue));
                }

                Requester requesterId = _dtsProtocol.RequesterId;
                byte sessionId = _dtsProtocol.GetSessionId();
                return DriveTransportServices.DriveTransportServices.EncodeExecuteServiceInNativeFormat(CommandCode, WriteSubCode, writeValue, sessionId, 0, requesterId);
            }
            catch (Exception)
            {
            }
            return null;
        }



        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            // Stays null unless the reply is ResponseCodeOk and StatusProcessCompleted and carries
            // specificServiceResult 0x07; an exception during decoding also leaves it null.
            Object[] result = null;
            try
            {
                ExecuteServiceResult executeServiceResult = DriveTransportServices.DriveTransportServices.DecodeExecuteServiceFromNativeFormat(response);
                if ((eResponseCode.ResponseCodeOk == executeServiceResult.responseCode)
                          && (eServiceStatusResult.StatusProcessCompleted == executeServiceResult.serviceStatus)
                          && (WriteOkResult == executeServiceResult.specificServiceResult))
                {
                    result = new Object[0];
                    executeServiceResult.specificDataSection.CopyTo(result, 0);
                }

            }
            catch (Exception)
            {

            }
            return result;
        }
    }

    /// <summary>
    /// Uses the same command, subcode and success check as WriteCommand, but the payload is four
    /// bytes: the target value followed by the control flags. Arguments arrive as a positional
    /// list, and exceptions are not caught.
    /// </summary>
    [WriteOperation]
    class WriteCommandAndTarget : Request
    {
        private readonly DTSProtocol m_DtsProtocol;
        private const string RequestId = "WriteCmdAndTarget";
        private const byte CommandCode = 0x01;
        private const byte WriteSubCode = 0x02;
        private const byte WriteOkResult = 0x07;

        public WriteCommandAndTarget(IKernel kernel, DTSProtocol ownerProtocol)
            : base(RequestId, ownerProtocol, kernel)
        {
            m_DtsProtocol = ownerProtocol;
        }

        public override Object[] Execute(params object[] arguments)
        {
            return requestOwner.SendData(this, arguments);
        }


        public override byte[] EncodeInNativeFormat(params object[] arguments)
        {
            // Arguments are positional: run, fault reset and coast to stop as bools, the target as
            // a boxed short (unboxing an int here throws InvalidCastException), and an optional
            // fifth bool for pre-heating. With four arguments, pre-heating stays false.
            bool runCommand = (bool)arguments[0];
            bool faultResetCommand = (bool)arguments[1];
            bool coastToStopCommand = (bool)arguments[2];
            short targetFrequency = (short)arguments[3];
            bool preHeatingCommand = false;
            if (arguments.Length == 5)
            {
                preHeatingCommand = (bool)arguments[4];
            }

            byte[] writeValue = new byte[4];
            // The target is reinterpreted as unsigned, so -1 is sent as 0xFFFF. The
            // most-significant-byte helper result goes first, then the least-significant one.
            writeValue[0] = (Utilities.GetMostSignificantByte((UInt16)targetFrequency));
            writeValue[1] = (Utilities.GetLeastSignificantByte((UInt16)targetFrequency));
            writeValue[2] = 0x00;
            writeValue[3] = 0x00;

            // Byte 3 uses bit 0x01 for run, 0x02 for fault reset, 0x04 for coast to stop and 0x08
            // for pre-heating; coast and pre-heating sit on other bits than in WriteCommand's
            // control byte. Byte 2 always stays zero. Example: run plus coast gives byte 3 = 0x05.
            if (runCommand)
            {
                writeValue[3] = (byte)(writeValue[3] + 0x01);
            }

            if (faultResetCommand)
            {
                writeValue[3] = (byte)(writeValue[3] + 0x02);
            }

            if (coastToStopCommand)
            {
                writeValue[3] = (byte)(writeValue[3] + 0x04);
            }

            if (preHeatingCommand)
            {
                writeValue[3] = (byte)(writeValue[3] + 0x08);
            }

            Requester requesterId = m_DtsProtocol.RequesterId;
            byte sessionId = m_DtsProtocol.GetSessionId();
            return DriveTransportServices.DriveTransportServices.EncodeExecuteServiceInNativeFormat(CommandCode, WriteSubCode, writeValue, sessionId, 0, requesterId);
        }


        public override object[] DecodeFromNativeFormat(byte[] response)
        {
            // Applies the same success rule as WriteCommand's decoder, but any exception from
            // decoding reaches the caller.
            Object[] result = null;

            ExecuteServiceResult executeServiceResult = DriveTransportServices.DriveTransportServices.DecodeExecuteServiceFromNativeFormat(response);
            if ((eResponseCode.ResponseCodeOk == executeServiceResult.responseCode)
                      && (eServiceStatusResult.StatusProcessCompleted == executeServiceResult.serviceStatus)
                      && (WriteOkResult == executeServiceResult.specificServiceResult))
            {
                result = new Object[0];
                executeServiceResult.specificDataSection.CopyTo(result, 0);
            }

            return result;
        }
    }
}
