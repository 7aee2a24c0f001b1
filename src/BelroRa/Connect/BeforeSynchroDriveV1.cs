/*
 * Runs the step before a drive goes online: it may ask for a protection unlock, then connects,
 * opens a session and starts the device's follow-up services. DoExecute drives the whole flow. It
 * reads status attributes from the system device's extra-data parameter model and gets the drive
 * protection state from ProtectionManager. Unlock and relock go to device services through
 * ProtectionUnlock and ProtectionRelock. The connection status attribute is set to in-progress
 * before connecting and to connected or not-connected afterwards. After a successful session,
 * SutOptionCardCounter turns three option-card identification codes into counter names and posts
 * them to an asynchronous service.
 */
using System;
using System.Collections.Generic;
using System.Security;
using ArchitectureLayer.Services;
using CommonDtmShared.Protection;
using KernelInterfaces.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using RENLAVO.SysDev.Architecture;
using RENLAVO.ProtMgr.Architecture;

namespace BelroRa.Connect
{
    /// <summary>
    /// The class implements IAsynchronousServiceLauncher so that it can pass itself as the owner to
    /// ExecuteAsynchronousDeviceService; its completion callback does nothing.
    /// </summary>
    public class BeforeSynchroDriveV1 : SynchronousService, IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Passed to the base SynchronousService constructor as this service's identifier.
        /// </summary>
        private const string ServiceId = "BeforeConnectedMode";
        /// <summary>
        /// Suffixes of the current use-case value: when the phase ends with either of them, the
        /// online protection unlock is not attempted.
        /// </summary>
        private const string CONNECT_ACTION = "ConnectToDevice";
        private const string CREATE_ONLINE_ACTION = "CreateProjectOnlineAction";

        /// <summary>
        /// Built once in the constructor from the owning device and reused by every DoExecute call
        /// to read protection options and passwords.
        /// </summary>
        private ProtectionManager _protectionManager = null;
        /// <summary>
        /// Created on the first DoExecute and kept; ReadConfigurationInfo refills it on every call.
        /// </summary>
        private ProtectionOptions transferRights;

        /// <summary>
        /// All three are taken from the service owner in the constructor; they are null when the
        /// owner is not an IDeviceBrick, because of the "as" cast and the null-conditional
        /// accesses.
        /// </summary>
        private readonly IDeviceBrick _currentDevice;
        private readonly IDeviceBrick _systemDevice;
        private readonly IProtocolsManagerPort _protocolsManager;

        private IAttribute currentUCAttribute;

        /// <summary>
        /// Recovery-mode flag, refreshed at the start of each DoExecute. When it is true, the
        /// protection checks and follow-up services are skipped and AllowModification is changed
        /// after connecting.
        /// </summary>
        private bool _isDtrModeEnabled;
        /// <summary>
        /// Assigned only when the lookup in DoExecute finds the attribute; otherwise it keeps
        /// whatever an earlier call stored.
        /// </summary>
        private IAttribute _allowModification;
        private const string AllowModification = "MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification";

        public BeforeSynchroDriveV1(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _currentDevice = serviceOwner as IDeviceBrick;
            _systemDevice = _currentDevice?.ParentDevice;
            _protocolsManager = _currentDevice?.ProtocolsManager;
            _protectionManager = new ProtectionManager(_currentDevice as DeviceBrick);
        }
        /// <summary>
        /// Returns a one-element array holding true only when the connect and OpenSession succeed.
        /// A protection abort returns early with false and leaves the connection status attribute
        /// unchanged.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            // result stays false unless OpenSession reports success; transferAllowed stays true
            // unless an unlock reply says otherwise.
            bool result = false;
            bool transferAllowed = true;
            object[] unlockResult = new object[] { true };

            // The model path is built from the kernel's domain id; for a domain id "D1" it is
            // "D1#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel".
            string sSynchroDrivePath = kernel.DomainId + "#" + "SystemDeviceModule" + "#" + @"SystemDeviceModule.CD.ExtraData.ParameterModel";
            // The Synchronized value is reset to 0 when an unlock reply forces a disconnect.
            string sDriveSynchronizedParameterCode = @"MDL#Environment|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
            // Recovery mode is read from the parent device's extra-data parameters, not from the
            // model looked up below.
            _isDtrModeEnabled = (_currentDevice.ParentDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DeviceRecoveryMode")).AsBoolean();

            // The connection status, current use case, AllowModification and Synchronized
            // attributes are all looked up in this model.
            ParametersManagerBrick _ExtraDataParameterModel = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(sSynchroDrivePath);

            //Status attribute
            IAttribute sDriveSynchronizedAttribute = null;
            IAttribute sSynchroAttribute = null;

            // Value of IN#ConnexionStatus
            IAttribute attConnexionStatus = (_ExtraDataParameterModel.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value")) as IAttribute;
            // The connection status attribute is the one that gets the IN_PROGRESS, CONNECTED and
            // NOT_CONNECTED states later on.
            if (attConnexionStatus != null)
            {
                sDriveSynchronizedAttribute = attConnexionStatus;
            }

            //Value of ProtocolPhase
            IAttribute attProtocolPhase = (_ExtraDataParameterModel.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC")) as IAttribute;
            // The current use-case string decides below whether the online unlock is attempted.
            if (attProtocolPhase != null)
            {
                sSynchroAttribute = attProtocolPhase;
            }

            IAttribute attAllowModification = (_ExtraDataParameterModel.GetElement(AllowModification)) as IAttribute;
            if (attAllowModification != null)
            {
                _allowModification = attAllowModification;
            }

            // Null when the attribute is missing; the IsNullOrEmpty check then skips the unlock.
            string strProtocolPhase = sSynchroAttribute != null ? sSynchroAttribute.AsString() : null;
            // Protection
            if (transferRights == null)
                transferRights = new ProtectionOptions();
            _protectionManager.ReadConfigurationInfo(transferRights);
            // Protection handling is bypassed entirely in recovery mode, so transferAllowed stays
            // true.
            if ((transferRights != null) && (!_isDtrModeEnabled))
            {
                // Psst is the drive protection state read by ReadConfigurationInfo.
                ProtectionOptions.DriveState psst = (ProtectionOptions.DriveState)transferRights.Psst;
                // The unlock path runs only when the kernel is online and the drive reports
                // PROTECTION_ACTIVE_WO_HMI.
                if ((this.kernel.DtmMode == DtmMode.Online) && (psst == ProtectionOptions.DriveState.PROTECTION_ACTIVE_WO_HMI))
                {
                    if (!string.IsNullOrEmpty(strProtocolPhase))
                    {
                        // For example, a phase ending in "ConnectToDevice" or
                        // "CreateProjectOnlineAction" skips the unlock; any other non-empty phase
                        // attempts it.
                        if (!strProtocolPhase.EndsWith(CONNECT_ACTION) && !strProtocolPhase.EndsWith(CREATE_ONLINE_ACTION))
                        {
                            // active action : read online
                            unlockResult = ProtectionUnlock(_currentDevice, (int)DtmDataDictionary.ITM_MSG.ITM_ACT_UNLOCK);
                            // The reply must have more than three elements. Element 2 true means
                            // reset, disconnect and return false. Otherwise element 0 sets
                            // transferAllowed and element 1 asks for a relock. For example, {true,
                            // false, false, x} lets the connection go ahead with no relock.
                            if (unlockResult != null && unlockResult.Length > 3)
                            {
                                if ((bool)unlockResult[2])
                                {
                                    // The drive is marked not synchronized before the link is
                                    // dropped.
                                    IAttribute attDrvSync = (_ExtraDataParameterModel.GetElement(sDriveSynchronizedParameterCode)) as IAttribute;
                                    if (attDrvSync != null)
                                    {
                                        if (attDrvSync != null)
                                            attDrvSync.ChangeFrom(this, 0);
                                    }

                                    // Disconnect is called only when a protocols manager exists
                                    // and is not in timeout.
                                    if ((_protocolsManager != null)
                                        && (!_protocolsManager.IsInTimeout()))
                                    {
                                        _protocolsManager.Disconnect();
                                    }
                                    // Early exit with false; the connection block below is not
                                    // reached.
                                    return new object[] { result };
                                }
                                else
                                {
                                    // A false value here skips the whole connection block, so
                                    // DoExecute returns false with the status unchanged.
                                    transferAllowed = (bool)unlockResult[0];
                                    // The password read online is the one handed back to
                                    // ProtectionRelock.
                                    SecureString password = _protectionManager.ReadPasswordOnline();

                                    // The relock runs only when the unlock reply asks for it in
                                    // element 1.
                                    if ((bool)unlockResult[1])
                                    {
                                        ProtectionRelock(_currentDevice, password);

                                    }
                                }

                            }
                        }
                    }
                }
                else //if safety
                       if ((this.kernel.DtmMode == DtmMode.Online) && (psst == ProtectionOptions.DriveState.PROTECTION_ACTIVE_WO_HMI))
                {
                    // Becomes true only when GetSessionInfo returns exactly two elements and the
                    // second is the bool false.
                    bool doPasswordComparison = false;

                    // The finally block makes sure CloseSession follows OpenSession on a PS3
                    // system device, even if GetSessionInfo throws.
                    try
                    {
                        // PS3.0 Safexpert - Open and Close session in order to Get current session informations
                        if ((_systemDevice as SystemDeviceBrick).IsPS3FDT())
                        {
                            // On this system device type a session must be open before the session
                            // information can be read.
                            _protocolsManager.ExecuteCommunicationService("OpenSession");
                        }
                        object[] retSessionState = _protocolsManager.ExecuteCommunicationService("GetSessionInfo");
                        // For example, {x, false} leads to the password unlock, while {x, true} or
                        // a reply of any other shape skips it.
                        if ((retSessionState != null) && (retSessionState.Length == 2) && (retSessionState[1] is bool))
                        {
                            doPasswordComparison = !(bool)retSessionState[1];
                        }
                    }
                    finally
                    {
                        // The same device check as above, so CloseSession is sent only when
                        // OpenSession was sent.
                        if ((_systemDevice as SystemDeviceBrick).IsPS3FDT())
                        {
                            _protocolsManager.ExecuteCommunicationService("CloseSession");
                        }
                    }

                    // This branch unlocks with the password message ITM_UNLOCK_PW instead of
                    // ITM_ACT_UNLOCK.
                    if (doPasswordComparison)
                    {
                        // active action : read online
                        unlockResult = ProtectionUnlock(_currentDevice, (int)DtmDataDictionary.ITM_MSG.ITM_UNLOCK_PW);

                        if (unlockResult != null && unlockResult.Length > 3)
                        {
                            // Element 2 true has the same effect as in the first branch:
                            // Synchronized is reset, the link is dropped and false is returned.
                            if ((bool)unlockResult[2])
                            {
                                IAttribute attDrvSync = (_ExtraDataParameterModel.GetElement(sDriveSynchronizedParameterCode)) as IAttribute;
                                if (attDrvSync != null)
                                {
                                    if (attDrvSync != null)
                                        attDrvSync.ChangeFrom(this, 0);
                                }

                                if ((_protocolsManager != null)
                                    && (!_protocolsManager.IsInTimeout()))
                                {
                                    _protocolsManager.Disconnect();
                                }
                                return new object[] { result };
                            }
                            else
                            {
                                // Element 0 decides whether the transfer goes ahead, as in the
                                // first branch.
                                transferAllowed = (bool)unlockResult[0];
                                SecureString password = _protectionManager.ReadPasswordOnline();
                                // An empty online password is not copied into offline storage.
                                if (password.Length != 0)
                                {
                                    _protectionManager.WritePasswordOffline(password);
                                }
                            }
                        }
                    }
                }
            }
            // When the transfer is allowed, the status is always moved to in-progress and then to
            // a final state, even if no connect is attempted.
            if (transferAllowed)
            {
                // Status = connection in progress
                if (sDriveSynchronizedAttribute != null)
                    sDriveSynchronizedAttribute.ChangeFrom(this, (uint)SystemDevice.SynchronizedState.IN_PROGRESS);

                // Connexion to xle and scan of Device
                if (((_protocolsManager != null) && _protocolsManager.GetActiveProtocol() != null) && (!_protocolsManager.IsInTimeout()))
                {
                    _protocolsManager.Connect(new object[] { });

                    // In recovery mode the AllowModification attribute is changed to false right
                    // after connecting.
                    if (_isDtrModeEnabled)
                    {
                        _allowModification.ChangeFrom(this, false, true);
                    }

                    DeviceConfigStateCounterUtility.CheckForDeviceConfigurationState(_currentDevice, 0, 0, 0);

                    // The session counts as successful when its first reply element is true; a
                    // null reply leaves result false.
                    object[] sessionsResult = _protocolsManager.ExecuteCommunicationService("OpenSession");

                    if ((sessionsResult != null) && (((bool)sessionsResult[0]) == true) && ((bool)sessionsResult[0]))
                    {
                        result = true;

                        //[Bug id: 13457028] Auto resync ethernet mac@
                        // 2025/01/15 [Bug id: 13330161] [FDT][Smart] 2 bugs to check SmartGUI and following services launch condition  
                        if ((_currentDevice != null) && (_isDtrModeEnabled == false))
                        {
                            // Each follow-up service runs only if the device defines it, in this
                            // fixed order, and only outside recovery mode.
                            if (_currentDevice.SynchronousServiceExists("GetSessionInfoServiceManager"))
                            {
                                _currentDevice.ExecuteSynchronousDeviceService("GetSessionInfoServiceManager");
                            }

                            // Ethernet diagnostics
                            if (_currentDevice.SynchronousServiceExists("EthernetDiagnosticsServiceLauncher"))
                            {
                                _currentDevice.ExecuteSynchronousDeviceService("EthernetDiagnosticsServiceLauncher");
                            }

                            // [Bug id: 13801002-13570123-13957087-13957102] Refresh device config on Online connection
                            // DeviceConfigStateServiceLauncher: 
                            //  - Get device configuration thanks to FRAM_CONFIG_STATE
                            //  - Set Device configuration: if FRAM_CONFIG_STATE=1 (synchronized), then configuration zip file is set on ProductRunningConfig, otherwise it is reset.
                            if (_currentDevice.SynchronousServiceExists("DeviceConfigStateServiceLauncher"))
                            {
                                _currentDevice.ExecuteSynchronousDeviceService("DeviceConfigStateServiceLauncher");
                            }

                            // Refresh NodalNetworkConfig
                            if (_currentDevice.SynchronousServiceExists("EthernetConfigSignatureServiceLauncher"))
                            {
                                _currentDevice.ExecuteSynchronousDeviceService("EthernetConfigSignatureServiceLauncher");
                            }
                        }
                        //SUT Option card counter(to count option cards).
                        SutOptionCardCounter();
                    }
                }

                // Status = End (with success if connect action is success else with failed)
                uint sDriveSynchronized = result ? (uint)SystemDevice.SynchronizedState.CONNECTED : (uint)SystemDevice.SynchronizedState.NOT_CONNECTED;
                // Success maps to CONNECTED and failure to NOT_CONNECTED.
                if (sDriveSynchronizedAttribute != null)
                    sDriveSynchronizedAttribute.ChangeFrom(this, sDriveSynchronized);
            }

            return new object[] { result };
        }
        /// <summary>
        /// Read identification attribute
        /// </summary>
        /// <param name="code">the code of identification</param>
        /// <returns></returns>
        private ushort GetIdentificationParameter(string code)
        {
            // Stays null when the system device or either parameter manager is missing, which
            // makes the method return 0.
            IParameter paramIdentification = null;
            //Gets the device identification parameters.
            if (_systemDevice != null)
            {
                var extraDataParametersManager = _systemDevice?.ExtraDataParametersManager;
                var parametersManager = _systemDevice?.ParametersManager;

                if (extraDataParametersManager != null && parametersManager != null)
                {
                    // The chain Topology, System_New, Drive_New, Drive_Identification is followed
                    // with null-conditional calls, so a missing step gives 0.
                    var drive = parametersManager.GetModel("Topology")?.GetConfiguration("System_New")?.GetSubConfiguration("Drive_New");
                    paramIdentification = drive?.GetParameter("Drive_Identification");
                }
            }

            ushort result = 0;

            var attUSC = paramIdentification?.GetAttribute(code);
            if (attUSC != null)
            {
                // TryParse reads the attribute text as a decimal ushort and leaves 0 on failure.
                // For example, "69" gives 69 (0x45), while "abc" or "70000" gives 0.
                ushort.TryParse(attUSC.AsString(), out result);
            }
            return result;
        }

        /// <summary>
        /// Count Option cards.
        /// </summary>
        private void SutOptionCardCounter()
        {
            // Each slot's identification code is read separately; 0 means no card or no readable
            // code.
            ushort Drive_O1CG = GetIdentificationParameter("Drive_O1CG");
            ushort Drive_O2CG = GetIdentificationParameter("Drive_O2CG");
            ushort Drive_O3CG = GetIdentificationParameter("Drive_O3CG");

            if (_systemDevice != null)
            {
                // Nothing is posted when the system device does not define the DtmSutService
                // asynchronous service.
                if (_systemDevice.AsynchronousServiceExists("DtmSutService"))
                {
                    //[Mantis id: 0088270].
                    List<string> OptionCardArrayStr = new List<string>() { "", "", "" };
                    // A non-zero code maps to a specific counter name, and any code not listed
                    // maps to OtherOptionCardCounter. The same mapping is repeated for slots 2 and
                    // 3.
                    if (Drive_O1CG > 0)
                    {
                        switch (Drive_O1CG)
                        {
                            case 0x45://E.
                                OptionCardArrayStr[0] = "I/OCardCounter";
                                break;
                            case 0x43://C.
                                OptionCardArrayStr[0] = "CommunicationCardCounter";
                                break;
                            case 0x53://S.
                                OptionCardArrayStr[0] = "SafetyCardCounter";
                                break;
                            default:
                                OptionCardArrayStr[0] = "OtherOptionCardCounter";
                                break;
                        }
                    }
                    if (Drive_O2CG > 0)
                    {
                        switch (Drive_O2CG)
                        {
                            case 0x45://E.
                                OptionCardArrayStr[1] = "I/OCardCounter";
                                break;
                            case 0x43://C.
                                OptionCardArrayStr[1] = "CommunicationCardCounter";
                                break;
                            case 0x53://S.
                                OptionCardArrayStr[1] = "SafetyCardCounter";
                                break;
                            default:
                                OptionCardArrayStr[1] = "OtherOptionCardCounter";
                                break;
                        }
                    }

                    if (Drive_O3CG > 0)
                    {
                        switch (Drive_O3CG)
                        {
                            case 0x45://E.
                                OptionCardArrayStr[2] = "I/OCardCounter";
                                break;
                            case 0x43://C.
                                OptionCardArrayStr[2] = "CommunicationCardCounter";
                                break;
                            case 0x53://S.
                                OptionCardArrayStr[2] = "SafetyCardCounter";
                                break;
                            default:
                                OptionCardArrayStr[2] = "OtherOptionCardCounter";
                                break;
                        }
                    }

                    // The list is sent with the "OptionCardList" tag, and this instance is passed
                    // as the owner that receives completion.
                    _systemDevice.ExecuteAsynchronousDeviceService("DtmSutService", this, new object[] { "OptionCardList", OptionCardArrayStr });
                }
            }
        }
        /// <summary>
        /// Returns null when the device has no ProtectionUnlock service; the callers' null check
        /// then treats it as no unlock, so the transfer stays allowed.
        /// </summary>
        protected object[] ProtectionUnlock(IDeviceBrick device, int currentAction)
        {
            object[] retVal = null;

            if (device.SynchronousServiceExists("ProtectionUnlock"))
            {
                retVal = device.ExecuteSynchronousDeviceService("ProtectionUnlock", currentAction);
            }

            return retVal;
        }
        /// <summary>
        /// When the device has no ProtectionRelock service, no relock happens.
        /// </summary>
        protected void ProtectionRelock(IDeviceBrick device, SecureString userPassword)
        {
            if (device.SynchronousServiceExists("ProtectionRelock"))
            {
                device.ExecuteSynchronousDeviceService("ProtectionRelock", userPassword);
            }
        }
        /// <summary>
        /// Completion of DtmSutService needs no handling here.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
        }
    }
}
