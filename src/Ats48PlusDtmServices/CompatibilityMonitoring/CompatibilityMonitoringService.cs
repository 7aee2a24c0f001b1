/*
 * Checks, step by step, whether the firmware compatibility values reported by the connected drive
 * match those held by the device parameter model, and disconnects when they do not. BeforeRun
 * resolves the protocol addresses of the VGP and VFD parameters once. Each DoOneStep then reads
 * both values from the drive through the protocols manager and both from the parameter model,
 * compares them, and on a mismatch shows an information dialog and runs the disconnection
 * sequence. That sequence sets boolean command-state attributes and waits on them, with
 * AttributeStatusChecker polling on a timer while the calling thread blocks. Most helpers cast the
 * owner to DeviceBrick, so the owner must be one.
 */
namespace Ats48PlusDtmServices.CompatibilityMonitoring
{
using System;
using System.Collections.Generic;
    using System.Threading;
    using 
    ArchitectureLayer.Services;
    using RENLAVO.SysDev.Architecture;
    using RENLAVO.FM.Architecture;
    using ParametersManager.Valorizations.Attributes;
    using ATS48PlusServicesCommon;
    using DriveTransportServices.DriveTransportTypes;
    using Ats48PlusDtmServices.Properties;


    public class CompatibilityMonitoringService : AsynchronousServiceLoop, IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Service ID
        /// </summary>
        private const string ServiceId = "CompatibilityMonitoringService";

        /// <summary>
        /// The owner brick. It is also cast to DeviceBrick wherever ExtraDataParametersManager,
        /// parametersManager or functionManager is needed, and that explicit cast throws if the
        /// owner is another IDeviceBrick type.
        /// </summary>
        private readonly IDeviceBrick _deviceBrick;

        /// <summary>
        /// Protocol addresses passed to ReadParamsNonCons. They are filled by ReadVgpAndVfdData and
        /// keep their default 0 when the matching mbAddress attribute is missing.
        /// </summary>
        public ushort VgpParameterAddress;
        public ushort VfdParameterAddress;


        /// <summary>
        /// The same owner serves both as the base service owner and as the brick queried for
        /// parameters, protocols and services.
        /// </summary>
        public CompatibilityMonitoringService(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
        }


        /// <summary>
        /// The addresses are resolved once here, before any step runs, so DoOneStep can read from
        /// the drive without looking them up again. The method always returns true.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
                            {
            ReadVgpAndVfdData();
            
            return true;
                                  }

        /// <summary>
        /// Nothing is handed back, whether or not the loop was interrupted.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            return new object[] { };
        }

        /// <summary>
        /// On each step of the base loop, a detected mismatch triggers the dialog and then the full
        /// disconnection. When nothing is detected, the step does nothing.
        /// </summary>
        protected override void DoOneStep()
        {

            if (DoCompatibilityCheck())
            {
                ShowDisconnectionDialogue();
            }
        }

        /// <summary>
        /// Without an owner there is nothing to report to or disconnect, so the method returns
        /// before showing any dialog.
        /// </summary>
        private void ShowDisconnectionDialogue()
        {
            if(_deviceBrick == null)
            {
                return;
            }

            // The dialog receives the title first and the inconsistency statement second, together
            // with the Information style. If no FunctionsManagerBrick is found, the
            // null-conditional call skips the dialog, but CompatDisconnect still runs.
            IList<string> fields = new List<string>();
            fields.Add(Resource.FWC_STMT_TITLE);
            fields.Add(Resource.FWC_STMT_CONNECTED_DRIVE_INCONSISTENT);

            (_deviceBrick.Kernel.ElementsProvider.GetElements<FunctionsManagerBrick>() as FunctionsManagerBrick)?.DisplayComplexDialogBox("CompatConfirmationId", new object[] { fields, DialogBoxUtility.DialogBoxStyle.Information });

            CompatDisconnect();
        }

        private void CompatDisconnect()
        {
            // The command-state paths are read and written through ExtraDataParametersManager. The
            // HMIS path below goes through the regular parameters manager instead.
            string ATVCommandState_LocalForcingActive_path =
                "MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state";
            string ATVCommandState_IsConnected_path =
                "MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state";
            string ATVCommandState_Running_path =
                "MDL#Environment|CFG#ATVCommandState|PRM#State_Running|ATB#command.state";
            string ATVCommandState_RunAllowed_path =
                "MDL#Environment|CFG#ATVCommandState|PRM#State_RunAllowed|ATB#command.state";
            string ATVCommandState_RunCommandEnabled_path =
                "MDL#Environment|CFG#ATVCommandState|PRM#State_RunCommandEnabled|ATB#command.state";
            string ATVCommandState_Disconnect_path =
                "MDL#Environment|CFG#ATVCommandState|PRM#Command_Disconnect|ATB#command.state";
            string Hmis_Path =
                "MDL#DeviceParameters|CFG#RAM|PRM#HMIS|ATB#Value"; 

            bool LocalForcingActive = GetCommandState(ATVCommandState_LocalForcingActive_path);
            bool IsConnected = GetCommandState(ATVCommandState_IsConnected_path);
            bool Running = GetCommandState(ATVCommandState_Running_path);

            // If local forcing is active, or the drive is not connected, none of the command
            // states are touched. Control falls through directly to the final disconnect calls.
            if (LocalForcingActive == false)
            {
                if (IsConnected == true)
                {
                    if (Running == true)
                    {
                        // Running is stopped from being allowed or commanded before any
                        // disconnection is requested, so the drive is never disconnected while
                        // still running.
                        SetCommandState(ATVCommandState_RunAllowed_path, false);
                        SetCommandState(ATVCommandState_RunCommandEnabled_path, false);

                        // Blocks until Running reads false, unless the link or the attribute is
                        // lost; while the link holds, the wait lasts as long as the motor keeps running.
                        bool waitOk = WaitTheStateChange(false, ATVCommandState_Running_path);

                        if (waitOk)
                        {
                            // WaitTheHmisStateChange always returns true, so this only adds a
                            // blocking wait for the HMIS reading to leave 6. It cannot turn waitOk
                            // false.
                            waitOk &= WaitTheHmisStateChange();
                            if (waitOk)
                            {
                                // Run permission is restored before the disconnect command is
                                // issued. If either wait failed, this block is skipped, and only
                                // the final disconnect calls below run.
                                SetCommandState(ATVCommandState_RunAllowed_path, true);

                                // The firmware-inconsistency flag is raised before the disconnect
                                // command, so it is already set when the disconnection happens.
                                SetIsCommandDisconnectDueToFirmwareInconsistencyAttribute(true);
                                SetCommandState(ATVCommandState_Disconnect_path, true);
                                // After this wait ends, whatever its result, the HMIS attribute is
                                // set from the string RDY.
                                waitOk = WaitTheStateChange(false, ATVCommandState_IsConnected_path);
                                
                                ((DeviceBrick)this._deviceBrick).parametersManager.GetAttribute(Hmis_Path).ChangeFromString(this, "RDY");
                            }

                        }
                    }
                    else
                    {
                        // When the drive is connected but not running, no stop is needed. The
                        // flag, the disconnect command and the wait run directly.
                        SetIsCommandDisconnectDueToFirmwareInconsistencyAttribute(true);
                        SetCommandState(ATVCommandState_Disconnect_path, true);
                        WaitTheStateChange(false, ATVCommandState_IsConnected_path);
                    }
                }
            }

            // These three calls run on every path, including when no command state was changed.
            // The null-conditional operators let them pass silently without an owner.
            _deviceBrick?.ExecuteAsynchronousDeviceService("Disconnect", this);
            DeviceBrick device = (DeviceBrick)this._deviceBrick;
            device?.functionManager.ExecuteFunctionId("Disconnect", this);
            _deviceBrick?.Kernel.ServicesManager.NotifyEvent("OnReadyToReleaseProtocol"); 
        }

        /// <summary>
        /// Returns false when the path is empty, the owner is missing, or the attribute cannot be
        /// found. An absent state therefore reads the same as a false one.
        /// </summary>
        private bool GetCommandState(string attributePath)
        {
            bool retVal = false;
            
            if (!string.IsNullOrEmpty(attributePath))
            {

                IAttribute attribute = ((DeviceBrick)this._deviceBrick)?.ExtraDataParametersManager.GetAttribute(attributePath);
                retVal = attribute?.AsBoolean() ?? false;
            }

            return retVal;
        }

        /// <summary>
        /// Returns true only when the attribute was found and changed. An empty path or a missing
        /// attribute leaves the model untouched and returns false.
        /// </summary>
        private bool SetCommandState(string attributePath, bool value)
        {
            bool retVal = false;
            
            if (!string.IsNullOrEmpty(attributePath))
            {
                IAttribute attribute = ((DeviceBrick)this._deviceBrick)?.ExtraDataParametersManager.GetAttribute(attributePath);
                if (attribute == null)
                {
                    return retVal;
                }
                attribute.ChangeFrom(this, value, true);
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Index 0 holds VGP and index 1 VFD. A mismatch is reported when both of one side's values
        /// exceed the other side's, e.g. config {5,6} against drive {4,5} is inconsistent, while
        /// {5,6} against {4,9} is not.
        /// </summary>
        private bool DoCompatibilityCheck()
        {
            // Both arrays are filled as VGP at index 0 and VFD at index 1. For example, drive
            // {5,5} against config {5,5} satisfies neither comparison, so it counts as consistent.
            uint[] DriverCompatData = new uint[2];
            uint[] DeviceCompatData = new uint[2];

            bool InconsistenceDetected = false;

            bool isDriveCompatReadOk = GetDriveCompatData(ref DriverCompatData);

            // The model values are read only when the drive read succeeded. Any failed read
            // reports no inconsistency, so a lost link never triggers a disconnection.
            bool isDeviceCompatReadOk = isDriveCompatReadOk && GetDeviceCompatData(ref DeviceCompatData);

            if (isDriveCompatReadOk && isDeviceCompatReadOk)
            {
                if ((DeviceCompatData[0] > DriverCompatData[0]) && (DeviceCompatData[1] > DriverCompatData[1]))
                    InconsistenceDetected = true;
                else if ((DriverCompatData[0] > DeviceCompatData[0]) && (DriverCompatData[1] > DeviceCompatData[1]))
                    InconsistenceDetected = true;
                else
                    InconsistenceDetected = false;
    }

            return InconsistenceDetected;
        }

        /// <summary>
        /// VFD is read only after VGP succeeded. If VGP succeeds but VFD fails, index 0 is already
        /// written while the method still returns false.
        /// </summary>
        private bool GetDriveCompatData(ref uint[] DriveCompatData)
        {
            uint VpMajor = 0;
            uint VfdcMajor = 0;
            
            bool readOk = false;

            if (ReadVgpValue(ref VpMajor)) //Read VgpValue
            {
                DriveCompatData[0] = VpMajor;

                if (ReadVfdcValue(ref VfdcMajor)) //Read VfdValue
                {
                    DriveCompatData[1] = VfdcMajor;
                    readOk = true;
                }
            }
    
            return readOk;
        }

        /// <summary>
        /// Both attributes must exist and be UInt16Attribute instances. Their string forms are
        /// parsed into uint, and on failure the array is left as it was.
        /// </summary>
        private bool GetDeviceCompatData(ref uint[] DeviceCompatData)
        {
            bool readOk = false;

            string Vfd_Value_Path = "MDL#DeviceParameters|CFG#RAM|PRM#VFD|ATB#Value";
            string Vgp_Value_Path = "MDL#DeviceParameters|CFG#RAM|PRM#VGP|ATB#Value";

            UInt16Attribute vgp_SelectedValueAttr;
            UInt16Attribute vfd_SelectedValueAttr;

            vgp_SelectedValueAttr = this._deviceBrick.ParametersManager.GetAttribute(Vgp_Value_Path) as UInt16Attribute;
            vfd_SelectedValueAttr = this._deviceBrick.ParametersManager.GetAttribute(Vfd_Value_Path) as UInt16Attribute;
            
            if (vgp_SelectedValueAttr != null && vfd_SelectedValueAttr != null)
            {
                DeviceCompatData[0] = UInt32.Parse(vgp_SelectedValueAttr.AsString());
                DeviceCompatData[1] = UInt32.Parse(vfd_SelectedValueAttr.AsString());
                readOk = true;
            }

            return readOk;
        }

        /// <summary>
        /// A read result is an array whose first element is a success flag and whose second is the
        /// value. The value is copied out only when that flag is true.
        /// </summary>
        private bool ReadVgpValue(ref uint vgpValue)
        {
            bool readOk = false;
            object[] result2List = ReadParameterValue(VgpParameterAddress);

            if ((result2List != null) && (result2List.Length != 0) && ((bool)result2List[0]) == true)
            {
                vgpValue = (uint)result2List[1];
            readOk = true;
            }

            return readOk;
    }

        private bool ReadVfdcValue(ref uint vfdcValue)
    {
            object[] result2List = ReadParameterValue(VfdParameterAddress);

            if ((result2List != null) && (result2List.Length != 0) && ((bool)result2List[0]) == true)
            {
                vfdcValue = (uint)result2List[1];
                return true;
            }
            else
            {
                return false;
            }
    }

        /// <summary>
        /// The method starts from {false, 0}, so the caller gets a well-formed pair even when no
        /// read happens. No command is sent while the protocol is in timeout.
        /// </summary>
        private object[] ReadParameterValue(ushort paramAddress)
    {
            uint param2 = 0;
            object[] readOk = { false, param2 };

            if ((this._deviceBrick != null) && (this._deviceBrick.ProtocolsManager.IsInTimeout() == false))
            {
                object[] ProtocResult = this._deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", new object[] { paramAddress });
                // A usable reply has exactly two elements: a true bool, then an array of
                // ReadParamResult. Only the first entry's value is taken.
                if ((ProtocResult != null) && (ProtocResult.Length == 2))
                {
                    bool ProtocExecOk = (ProtocResult[0] is bool) && (bool)ProtocResult[0];
                    if ((ProtocResult[0] != null) && (ProtocResult[0] is bool) && (ProtocExecOk == true))
            {
                        //Result is valid
                        ReadParamResult[] result = (ReadParamResult[])ProtocResult[1];

                        if (result != null)
                {
                           param2 = result[0].value;
                            readOk[0] = true;
                            readOk[1] = param2;
                }
                    }
                }
            }

            return readOk;
        }

        private bool WaitTheStateChange(bool waitingValue, string attributePath)
        {
            // The timer callback signals the event from another thread. Meanwhile this thread
            // waits in 250 ms slices so it can re-check the link and the attribute between slices.
            var resultAutoResetEvent = new AutoResetEvent(false);
            var attributeChecker = new AttributeStatusChecker(waitingValue, attributePath, (DeviceBrick)_deviceBrick);

            // First poll after 1 s, then every 250 ms. Returns false if the wait ends because the
            // link times out or the attribute can no longer be read.
            var timer = new System.Threading.Timer(attributeChecker.CheckStatus, resultAutoResetEvent, (int)TimeSpan.FromSeconds(1).TotalMilliseconds, (int)TimeSpan.FromMilliseconds(250).TotalMilliseconds);
            bool changed = resultAutoResetEvent.WaitOne((int)TimeSpan.FromMilliseconds(250).TotalMilliseconds);
            while (!changed)
            {
                if ((_deviceBrick == null) || _deviceBrick.ProtocolsManager.IsInTimeout()
                    || (((DeviceBrick)_deviceBrick).ExtraDataParametersManager.GetAttribute(attributePath) == null))
                {
                    break;
                }
                changed = resultAutoResetEvent.WaitOne((int)TimeSpan.FromMilliseconds(250).TotalMilliseconds);
            }
            // Disposing the timer stops further polling after either outcome.
            timer.Dispose();

            return changed;
        }

        /// <summary>
        /// Waits with no timeout: it blocks until CheckHmisStatus, polling every 250 ms after an
        /// initial 1 s, reads an HMIS value other than 6.
        /// </summary>
        private bool WaitTheHmisStateChange()
        {
            var resultAutoResetEvent = new AutoResetEvent(false);
            var attributeChecker = new AttributeStatusChecker((DeviceBrick)_deviceBrick);

            var timer = new System.Threading.Timer(attributeChecker.CheckHmisStatus, resultAutoResetEvent, (int)TimeSpan.FromSeconds(1).TotalMilliseconds, (int)TimeSpan.FromMilliseconds(250).TotalMilliseconds);
            resultAutoResetEvent.WaitOne();
            timer.Dispose();

            return true;
        }

        /// <summary>
        /// The element is fetched with GetElement and cast to IAttribute. If it is missing or of
        /// another type, nothing is written and no error is raised.
        /// </summary>
        private void SetIsCommandDisconnectDueToFirmwareInconsistencyAttribute(bool isDueToFirmwareInconsistency)
        {
            var path = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#WarningStates|PRM#IsDisconnectDueToFirmwareInconsistency|ATB#value";

            (((DeviceBrick)this._deviceBrick)?.ExtraDataParametersManager.GetElement(path) as IAttribute)?.ChangeFrom(this, isDueToFirmwareInconsistency);
        }

        /// <summary>
        /// Each address is parsed from the attribute's string form. A missing attribute leaves the
        /// corresponding field unchanged.
        /// </summary>
        private void ReadVgpAndVfdData()
        {
            string Vgp_Address_Path = "MDL#DeviceParameters|CFG#RAM|PRM#VGP|ATB#mbAddress";
            string Vfd_Address_Path = "MDL#DeviceParameters|CFG#RAM|PRM#VFD|ATB#mbAddress";

            UInt16Attribute vgpAddressAttr = this._deviceBrick.ParametersManager.GetAttribute(Vgp_Address_Path) as UInt16Attribute;
            UInt16Attribute vfdAddressAttr = this._deviceBrick.ParametersManager.GetAttribute(Vfd_Address_Path) as UInt16Attribute;

            if (vgpAddressAttr != null)
            {
                VgpParameterAddress = ushort.Parse(vgpAddressAttr.AsString());
            }

            if (vfdAddressAttr != null)
            {
                VfdParameterAddress = ushort.Parse(vfdAddressAttr.AsString());
            }
        }

        /// <summary>
        /// Method called when an asynchronous call to the <paramref name="serviceId"/> has been finished.
        /// </summary>
        /// <param name="serviceId">The id of the service which has been asynchronously executed.</param>
        /// <param name="serviceOwner">the <see cref="IServiceOwner"/> which owns the <see cref="IService"/> who has just been finished.</param>
        /// <param name="result">The result of the service execution.</param>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }

    }
}
