/*
 * Sends the current run, fault-reset and small-motor-test flags to the device in a WriteCommand
 * request on each execution. Before that it reads the device status to update the forced-local
 * command-state attribute. A fresh DeviceStatusHandler is created per execution, and the last one
 * is released in EndExecute. The fault-reset flag in CommandStatus is cleared only after a write
 * that did not throw.
 */
using ArchitectureLayer.Architecture;
using CommonDtmServiceBase;
using CommonDtmShared;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections;
using System.Windows.Forms;

namespace CommonDtmServices
{
    /// <summary>
    /// Service component responsible for sending command data to the device.
    /// </summary>
    public class CommandBackGroundService : CommandBaseService
    {
        private new const string ServiceId = "CommandBackgroundService";

        /// <summary>
        /// Found at construction under Environment/ATVCommandState/State_LocalForcingActive. It is
        /// null if the manager or any level is missing, and it is then never written.
        /// </summary>
        private readonly IAttribute _forcedLocalAttribute;
        private DeviceStatusHandler _deviceStatusHandler;

        public CommandBackGroundService(IArchitectureElement serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            if (ExtraDataParameterMgrPort != null)
            {
                var model = ExtraDataParameterMgrPort.GetModel("Environment");
                _forcedLocalAttribute = model?.GetConfiguration("ATVCommandState")?.GetParameter("State_LocalForcingActive")?.GetAttribute("command.state");
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // With a null CommandStatus nothing is sent and success stays true; any exception in
            // the try block makes it false.
            bool success = true;
            var commandStatus = CommandStatus;
            if (commandStatus != null)
            {
                WriteCommandArgs protocolArgs = new WriteCommandArgs
                {
                    RunCommand = commandStatus.IsRunCommandActive,
                    FaultResetCommand = CommandStatus.IsFaultResetCommandActive,
                    SmallMotorTestCommand = CommandStatus.IsSmallMotorTestActive
                };
                try
                {
                    // A new status handler is created on every execution, after the previous one
                    // is released; EndExecute releases the last one.
                    _deviceStatusHandler?.ReleaseDriveStatusHandler();
                    _deviceStatusHandler = new DeviceStatusHandler((IDeviceBrick)DeviceBrickInstance, SystemDeviceBrickInstance);
                    var velocityAndStatus = _deviceStatusHandler?.ReadStatusAndVelocityObject();
                    if (velocityAndStatus != null)
                    {
                        // The four status elements go into the BitArray in reverse order, so bit
                        // positions count from the least significant bit of velocityAndStatus[3].
                        // A position beyond the array length makes its test false.
                        var StatusBitArray = new BitArray(new[] { velocityAndStatus[3], velocityAndStatus[2], velocityAndStatus[1], velocityAndStatus[0] });
                        const int ctmLocalStatusBitPosition = 7;
                        const int ctmConfigurationBitPosition = 8;
                        const int encodedLocalFocregBitPosition = 9;
                        var byte1bits1and2 = velocityAndStatus[1];
                        // True only when the element's text is exactly 2.
                        bool local = byte1bits1and2.ToString().Equals("2", StringComparison.InvariantCultureIgnoreCase);
                        bool command = (StatusBitArray.Length > ctmLocalStatusBitPosition && !StatusBitArray[ctmLocalStatusBitPosition]);
                        bool config = (StatusBitArray.Length > ctmConfigurationBitPosition && StatusBitArray[ctmConfigurationBitPosition]);
                        command = command && !config;
                        // Final rule: bit 7 clear, bit 8 clear, and either bit 9 set or local
                        // true. For example, bits 7, 8 and 9 all clear with velocityAndStatus[1]
                        // equal to 2 gives true, which is written only if IsCommandActive is also
                        // true.
                        command = ((StatusBitArray.Length > encodedLocalFocregBitPosition && StatusBitArray[encodedLocalFocregBitPosition]) || local) && command;
                        _forcedLocalAttribute?.ChangeFrom(this, commandStatus.IsCommandActive && command, true);
                    }

                    this.ProtocolsManagerPort.ExecuteCommunicationService("WriteCommand", protocolArgs);
                    // Clears the flag only if it was set both when protocolArgs was built and now,
                    // so a reset requested after the args were built is kept for the next run. A
                    // throwing write skips this step.
                    if (CommandStatus.IsFaultResetCommandActive)
                    {
                        if (protocolArgs.FaultResetCommand)
                        {
                            CommandStatus.IsFaultResetCommandActive = false;
                            //Reset fault reset flag only after successfull write to drive
                        }
                    }
                }
                catch (Exception e)
                {
                    success = false;
                }
            }

            return new object[] { success };
        }

        /// <summary>
        /// Release errors are swallowed, and base.EndExecute runs in every case through finally.
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                _deviceStatusHandler?.ReleaseDriveStatusHandler();
            }
            catch (Exception)
            {
            }
            finally
            {
                base.EndExecute();
            }
        }
    }
}
