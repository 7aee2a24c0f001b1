// Stand-in for a motor drive on Modbus TCP (README, "The drive stand-in"): the DTS requests of
// its command, from the command register that the drive configuration file names:
//   <Command register="9001" />     (the control word the commands write; the register is created at 0 if not listed)
// GetCommandStatus (0x0E) answers 1 when the drive has a command register (its command can be
// taken), else 0; LockDevice (0x09) gives the command to the open session, UnlockDevice (0x0A)
// takes it back; ExecuteService (0x0B) of the write command (service 1, sub code 2) writes its
// control word to the command register, for the session that holds the command only. An executed
// service answers its status (0: completed) and its result (7: written); other services are refused.
using System.Xml.Linq;

namespace Drive
{
    public partial class DriveDevice
    {
        private const byte WriteCommandService = 0x01;
        private const byte WriteCommandSubCode = 0x02;
        private const byte CommandWritten = 0x07;

        private ushort? commandRegister;
        private byte commandSession;

        private void LoadCommand(XElement drive)
        {
            XElement command = drive.Element("Command");
            if (command != null)
            {
                commandRegister = Number(command, "register");
                if (!registers.ContainsKey(commandRegister.Value))
                {
                    registers[commandRegister.Value] = 0;
                }
            }
        }

        /// <summary>The reply to a command request of the open session: service, response code, data.</summary>
        private byte[] Command(byte service, byte[] data)
        {
            switch (service)
            {
                case 0x0E:
                    return new byte[] { service, 0, (byte)(commandRegister.HasValue ? 1 : 0) };
                case 0x09:
                    commandSession = session;
                    return new byte[] { service, 0 };
                case 0x0A:
                    commandSession = 0;
                    return new byte[] { service, 0 };
                default:
                    // Service id, sub code, message tag, data length (16 bits), data.
                    if (data[0] != WriteCommandService || data[1] != WriteCommandSubCode || !commandRegister.HasValue
                        || commandSession != session || Word(data, 3) != 2)
                    {
                        return new[] { service, DtsRefused };
                    }
                    registers[commandRegister.Value] = Word(data, 5);
                    return new byte[] { service, 0, 0, CommandWritten };
            }
        }
    }
}
