/*
 * On each execution this service sends the shared command flags to the drive and publishes whether
 * local forcing is active. It copies the flags into a WriteCommandArgs and reopens a
 * DeviceStatusHandler to read the drive status. From the status bits and the command channel byte
 * it derives the forced-local state, writes that into the environment attribute, and then sends
 * WriteCommand through the protocols manager. A fault reset is one-shot: its flag is cleared after
 * one successful send. EndExecute releases the last handler.
 */
using System;
using System.Collections;
using ArchitectureLayer.Architecture;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Attributes;
using Ats48PlusSystemServices;

namespace Ats48PlusCommandServices
{
    public class CommandBackGroundService : CommandBaseService
    {
        #region Fields
        private const string ServiceId = "CommandBackgroundService";
        /// <summary>
        /// Compared with driveStatus[1].ToString(); a match sets forcingIsActivated, which can take
        /// the place of the local-active bit.
        /// </summary>
        private const string activeCommandChannelByte = "2";
        /// <summary>
        /// Resolved once in the constructor through a null-conditional chain, so it stays null when
        /// any link is missing, and the forced-local update is then skipped.
        /// </summary>
        private readonly IAttribute _forcedLocalAttribute;
        /// <summary>
        /// Kept between executions so it can be released before the next handler is created and
        /// again in EndExecute.
        /// </summary>
        private DeviceStatusHandler _deviceStatusHandler;

        #endregion

        #region Constructor

        public CommandBackGroundService(IArchitectureElement serviceOwner) : base(ServiceId, serviceOwner)
        {
            if (ExtraDataParameterMgrPort != null)
            {
                IModel environmentModel = ExtraDataParameterMgrPort.GetModel("Environment");
                _forcedLocalAttribute = environmentModel?.GetConfiguration("ATVCommandState")?.GetParameter("State_LocalForcingActive")?.GetAttribute("command.state");
            }
        }

        #endregion

        #region Methods

        protected override object[] DoExecute(params object[] arguments)
        {
            var result = true;

            if (CommandStatus != null)
            {
                // Copied before the drive is queried, so the request carries the flags as they
                // were when this run started. IsCommandActive is not sent; it only gates the
                // forced-local attribute.
                var activeCommands = new WriteCommandArgs
                {
                    RunCommand = CommandStatus.IsRunCommandActive,
                    FaultResetCommand = CommandStatus.IsFaultResetCommandActive,
                    PreHeatingCommand = CommandStatus.IsPreHeatCommandActive,
                    CoastToStopCommand = CommandStatus.IsCoastToStopCommandActive,
                    SecondMotorSelectionCommand = CommandStatus.IsSecondMotorCommandActive,
                };

                try
                {
                    _deviceStatusHandler?.ReleaseDriveStatusHandler();
                    // Releasing first and then recreating means that at most one handler is held
                    // at a time.
                    _deviceStatusHandler = new DeviceStatusHandler(DeviceBrickInstance, SystemDeviceBrickInstance);
                    var driveStatus = _deviceStatusHandler.ReadStatusAndVelocityObject(); 
                    if (driveStatus != null)
                    {
                        // The four elements are placed in reverse order, so element 3 supplies the
                        // lowest BitArray indices. With byte elements, index 7 is the top bit of
                        // element 3 and indices 8 and 9 are the two lowest bits of element 2.
                        var status = new BitArray(new[] {driveStatus[3], driveStatus[2], driveStatus[1], driveStatus[0]});
                        // The Length checks below make a bit that is out of range read as false
                        // instead of throwing.
                        const int DriveNetworkActiveBitIndex = 7;
                        const int DriveRemoteActiveBitIndex = 8;
                        const int DriveLocalActiveBitIndex = 9;
                        // Forced local needs bit 7 clear and bit 8 clear, plus either bit 9 set or
                        // a matching channel byte. For example, bits 7=0, 8=0, 9=1 give true,
                        // while bit 8=1 gives false whatever bit 9 says. The attribute is set true
                        // only when IsCommandActive is also true.
                        var value = driveStatus[1];
                        var forcingIsActivated = value.ToString().Equals(activeCommandChannelByte, StringComparison.InvariantCultureIgnoreCase);
                        // Control Network Active
                        var forcedLocalActive = (status.Length > DriveNetworkActiveBitIndex) && !status[DriveNetworkActiveBitIndex];
                        // Remotes Active
                        var remoteActive = (status.Length > DriveRemoteActiveBitIndex) && status[DriveRemoteActiveBitIndex];
                        // Local Active
                        forcedLocalActive = forcedLocalActive && !remoteActive;
                        // Command Active
                        forcedLocalActive = (((status.Length > DriveLocalActiveBitIndex) && status[DriveLocalActiveBitIndex]) || forcingIsActivated) && forcedLocalActive;
                        // LocalForcedActiveAttribute
                        _forcedLocalAttribute?.ChangeFrom(this, (CommandStatus != null && CommandStatus.IsCommandActive) && (forcedLocalActive), true);
                    }

                    // Set command
                    ProtocolsManagerPort.ExecuteCommunicationService("WriteCommand", new object[] { activeCommands });

                    // Reset command after execution
                    if (CommandStatus != null && CommandStatus.IsFaultResetCommandActive && activeCommands.FaultResetCommand)
                    {
                        // The flag is cleared only after WriteCommand returned without throwing,
                        // and only if the copied request carried it. A reset requested during this
                        // run is therefore kept for the next send.
                        CommandStatus.IsFaultResetCommandActive = false;
                    }
                }
                catch (Exception)
                {
                    // A failure in reading the status, updating the attribute or writing is
                    // reported only as false, and the flags stay as they were.
                    result = false;
                }
            }

            // This is also true when CommandStatus is null and nothing was sent.
            return new object[]{result};
        }
        

        public override void EndExecute()
        {
            _deviceStatusHandler?.ReleaseDriveStatusHandler();
            base.EndExecute();
        }
        #endregion
    }
}
