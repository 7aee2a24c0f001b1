using System.Collections;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmShared
{
    /// <summary>
    /// Reads a drive's status for the control panel: the status word and velocity object, the
    /// drive state and the status word parameter (as the ATS48Plus handler reads them), and the
    /// motor states that the status word holds.
    /// </summary>
    public class DeviceStatusHandler : Ats48PlusSystemServices.DeviceStatusHandler
    {
        private const int MotorRunningBit = 2;
        private const int CurrentInjectedBit = 3;
        private const ushort ConfigurationFault = 3;
        private const ushort SecondConfigurationFault = 219;
        private const string GetSessionInfoServiceId = "GetSessionInfo";
        private const string DriveInFaultDialogId = "DriveInFaultAskToContinueDialogBox";
        private const string ContinueAnswer = "Continue";

        private readonly IDeviceBrick _systemDevice;

        public DeviceStatusHandler(IDeviceBrick deviceBrick, IDeviceBrick systemDeviceBrick)
            : base(deviceBrick, systemDeviceBrick)
        {
            _systemDevice = systemDeviceBrick ?? deviceBrick;
        }

        /// <summary>Bit 2 of the status word; false when it can't be read.</summary>
        public bool IsMotorRunning()
        {
            return ReadStatusBit(MotorRunningBit);
        }

        /// <summary>Bit 3 of the status word; false when it can't be read.</summary>
        public bool IsCurrentInjected()
        {
            return ReadStatusBit(CurrentInjectedBit);
        }

        /// <summary>A drive with a small motor test says how it reads it; none is active here.</summary>
        public virtual bool ReadSmallMotorTestValue()
        {
            return false;
        }

        /// <summary>A drive with an anti-jam sequence says how it reads it; none runs here.</summary>
        public virtual bool IsAntiJamSequenceRunning()
        {
            return false;
        }

        /// <summary>A drive with a jog function says how it reads it; none is active here.</summary>
        public virtual bool IsJogActive()
        {
            return false;
        }

        /// <summary>Whether the drive answers the status word read.</summary>
        public bool CanReadDriveStatus()
        {
            return ReadStatusAndVelocityObject() != null;
        }

        /// <summary>
        /// Whether the drive refuses this session a download: GetSessionInfo answers
        /// {succeeded, download allowed}, and another session holding the drive leaves the second false.
        /// </summary>
        public bool IsSecondSession()
        {
            object[] sessionInfo = (_systemDevice?.ProtocolsManager)?.ExecuteCommunicationService(GetSessionInfoServiceId, null);
            return sessionInfo != null && sessionInfo.Length == 2 && sessionInfo[1] is bool downloadAllowed && !downloadAllowed;
        }

        /// <summary>
        /// Whether the operation may go on with the drive's current fault: a drive in a configuration
        /// fault (CFF) asks the user, in its DriveInFaultAskToContinueDialogBox, and goes on only when
        /// the user continues; any other fault, or none, lets it go on.
        /// </summary>
        public bool IsDriveInConfigurationFault(string currentOperation)
        {
            if (ReadCurrentFault() != ConfigurationFault)
            {
                return true;
            }
            object[] answer = (_systemDevice as DeviceBrick)?.FunctionManager?.DisplayComplexDialogBox(DriveInFaultDialogId, currentOperation);
            return answer != null && answer.Length > 0 && answer[0]?.ToString() == ContinueAnswer;
        }

        /// <summary>Whether the drive is free of the second configuration fault (CFF2), which no operation passes.</summary>
        public bool IsDeviceInCff2Fault()
        {
            return ReadCurrentFault() != SecondConfigurationFault;
        }

        /// <summary>
        /// The status word's bytes come most significant first; bit 0 is the lowest bit of byte 3.
        /// </summary>
        private bool ReadStatusBit(int bit)
        {
            byte[] statusWord = ReadStatusAndVelocityObject();
            return statusWord != null && new BitArray(new[] { statusWord[3], statusWord[2], statusWord[1], statusWord[0] })[bit];
        }
    }
}
