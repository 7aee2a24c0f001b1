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

        public DeviceStatusHandler(IDeviceBrick deviceBrick, IDeviceBrick systemDeviceBrick)
            : base(deviceBrick, systemDeviceBrick)
        {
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
