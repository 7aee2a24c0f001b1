/*
 * Runs a disconnect sequence over one device and its environment parameter model. DoExecute
 * resolves the environment attributes first, then clears local forcing, relocks protection and
 * writes status 3. Unless recovery mode is on, it ends the monitoring services. It then closes the
 * session, restores editing, calls Disconnect, clears the running flags and writes status 0. The
 * constructor fixes the device, protocols manager and protection manager, while the recovery flag
 * and the editing attribute are re-read on each run. A local disconnected flag lets the catch path
 * tell whether Disconnect still has to be called.
 */
using System;
using System.Security;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonDtmShared.Protection;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace BelroRa.Connect
{
    /// <summary>
    /// Runs on disconnect: relocks protection, stops monitoring services, closes the session and
    /// resets states. Any exception is swallowed; after a failed step the link is still closed and
    /// the status reset where possible, with no error to the caller.
    /// </summary>
    class AfterSynchroDriveV1 : SynchronousService
    {
        /// <summary>
        /// Passed to the base SynchronousService constructor as this service's identifier.
        /// </summary>
        private const string ServiceId = "AfterConnectedMode";

        /// <summary>
        /// Values written to the connection-status attribute: 3 while disconnecting, 0 once done.
        /// </summary>
        private const uint ConnectionStateBeforeDisconnecting = 3;

        private const uint ConnectionStateDisconnected = 0;

        /// <summary>
        /// Null when the owner is not an IDeviceBrick; the service-stopping and parameter-update
        /// steps test for that case.
        /// </summary>
        private readonly IDeviceBrick _currentDevice;

        /// <summary>
        /// Read once at construction, so a later change to the device's ProtocolsManager is not
        /// seen by this instance.
        /// </summary>
        private readonly IProtocolsManagerPort _protocolsManager;

        /// <summary>
        /// Built from the owner cast to DeviceBrick; its ReadPassword supplies the password handed
        /// to the relock service.
        /// </summary>
        private ProtectionManager protectionManager;

        /// <summary>
        /// Reassigned from the environment model on every run before it is read.
        /// </summary>
        private IAttribute _allowModification;

        /// <summary>
        /// Overwritten at the start of every run, so a value left from an earlier disconnect never
        /// carries over.
        /// </summary>
        private bool _isDtrModeEnabled = false;

        public AfterSynchroDriveV1(IServiceOwner serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _currentDevice = serviceOwner as IDeviceBrick;
            _protocolsManager = _currentDevice?.ProtocolsManager;
            protectionManager = new ProtectionManager(serviceOwner as DeviceBrick);
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Declared outside the try so the catch path can reset it; it is still null if the
            // failure came before it was resolved, which the catch handles with a null-conditional
            // call.
            IAttribute connectionStatus = null;
            // Set only after Disconnect returns, so the catch path calls Disconnect only when the
            // normal path did not reach it.
            bool disconnected = false;
            try
            {
                // The domain id is prefixed to a fixed module path; a domain "D" gives
                // "D#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel".
                string moduleFullpath = kernel.DomainId + @"#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                // In device recovery mode the monitoring services and parameter states are left
                // untouched.
                _isDtrModeEnabled = _currentDevice.ParentDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DeviceRecoveryMode").AsBoolean();

                var environment = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(moduleFullpath);
                connectionStatus = (IAttribute)environment.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value");
                var motorRunning = (IAttribute)environment.GetElement("MDL#Environment|CFG#DeviceStates|PRM#MotorRunning|ATB#value");
                var currentInjection = (IAttribute)environment.GetElement("MDL#Environment|CFG#DeviceStates|PRM#CurrentInjection|ATB#value");
                var localCommandAttribute = (IAttribute)environment.GetElement("MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state");

                // Local forcing is cleared before the link goes away, because it cannot be cleared
                // once offline.
                if (localCommandAttribute != null && localCommandAttribute.AsBoolean())
                {
                    localCommandAttribute.ChangeFrom(this, false);
                }
                _allowModification = (IAttribute)environment.GetElement("MDL#Environment|CFG#ApplicativeStates|ATB#AllowModification");
                // An empty SecureString (Length 0) is what marks that no password was stored.
                var userPasswordSecuryString = protectionManager.ReadPassword();
                // Relocking needs the stored password, so it is skipped when none was stored; it
                // must run before the session is closed.
                if (userPasswordSecuryString.Length != 0)
                {
                    ProtectionRelock(_currentDevice, userPasswordSecuryString);
                }
                // Status 3 is written after the relock and before any service is ended, so
                // observers see the disconnect in progress while the services stop.
                connectionStatus.ChangeFrom(this, ConnectionStateBeforeDisconnecting);
                // Each service is ended only if registered, in the listed order; with no device or
                // with recovery mode on, none are ended.
                if (_currentDevice != null && (!_isDtrModeEnabled))
                {
                    if (_currentDevice.SynchronousServiceExists("GetSessionInfoServiceManager"))
                    {
                        _currentDevice.EndSynchronousDeviceService("GetSessionInfoServiceManager");
                    }

                    if (_currentDevice.SynchronousServiceExists("DeviceConfigStateServiceLauncher"))
                    {
                        _currentDevice.EndSynchronousDeviceService("DeviceConfigStateServiceLauncher");
                    }
                    if (_currentDevice.SynchronousServiceExists("MonitorParameterServiceLauncher"))
                    {
                        _currentDevice.EndSynchronousDeviceService("MonitorParameterServiceLauncher");
                    }

                    if (_currentDevice.SynchronousServiceExists("DiagnosticServiceLauncher"))
                    {
                        _currentDevice.EndSynchronousDeviceService("DiagnosticServiceLauncher");
                    }

                    if (_currentDevice.SynchronousServiceExists("SketchViewMonitoringServiceLauncher"))
                    {
                        _currentDevice.EndSynchronousDeviceService("SketchViewMonitoringServiceLauncher");
                    }
                    if (_currentDevice.SynchronousServiceExists("MasterSlaveArchitectureServiceLauncher"))
                    {
                        _currentDevice.EndSynchronousDeviceService("MasterSlaveArchitectureServiceLauncher");
                    }
                    if (_currentDevice.SynchronousServiceExists("EthernetDiagnosticsServiceLauncher"))
                    {
                        _currentDevice.EndSynchronousDeviceService("EthernetDiagnosticsServiceLauncher");
                    }
                    if (_currentDevice.SynchronousServiceExists("EthernetConfigSignatureServiceLauncher"))
                    {
                        _currentDevice.EndSynchronousDeviceService("EthernetConfigSignatureServiceLauncher");
                    }
                }

                // The close-session request is sent only while a protocol is active, and always
                // before Disconnect.
                if (_protocolsManager.GetActiveProtocol() != null)
                {
                    // CloseSession is sent with no arguments.
                    _protocolsManager.ExecuteCommunicationService("CloseSession", null);
                }

                // Offline, non-expert users get editing back, reversing what the session poll may
                // have withdrawn.
                if (kernel.UserLevel != UserLevel.ExpertUser && _allowModification != null && !_allowModification.AsBoolean())
                {
                    _allowModification.ChangeFrom(this, true);
                }
                // Runs whether or not CloseSession was sent.
                _protocolsManager.Disconnect();
                disconnected = true;
                if (_currentDevice != null && (!_isDtrModeEnabled))
                {
                    // When the parameters manager does not implement this interface, the read-only
                    // update and the clearing of the running flags are both skipped.
                    var parametersManager = _currentDevice.ParametersManager as CommonParametersManager.IDtmParametersManagerPort;
                    if (parametersManager != null)
                    {
                        // Runs after Disconnect, so the parameters' read-only state is recomputed
                        // with the link already closed.
                        parametersManager.UpdateReadOnlyPropertyOfParameters();
                        // Motor and current-injection flags are cleared after disconnect so the
                        // offline view does not show the drive as running.
                        if (motorRunning.AsBoolean() || currentInjection.AsBoolean())
                        {
                            motorRunning.ChangeFrom(this, false);
                            currentInjection.ChangeFrom(this, false);
                            // Called only when at least one of the two flags was set, so an idle
                            // drive triggers no gating-off update.
                            parametersManager.UpdateGattingOffStatus();
                        }
                    }
                }

                // Status 0 is written last, only after every earlier step has succeeded.
                connectionStatus.ChangeFrom(this, ConnectionStateDisconnected);
            }
            catch (Exception)
            {
                // The inner try keeps a failure during this cleanup from reaching the caller.
                try
                {
                    if (!disconnected)
                    {
                        _protocolsManager?.Disconnect();
                    }
                    connectionStatus?.ChangeFrom(this, ConnectionStateDisconnected);
                }
                catch (Exception)
                {
                }
            }

            // An empty array is returned on success and on failure alike, so the caller cannot
            // tell the outcomes apart.
            return new object[] { };
        }

        /// <summary>
        /// Passes the password as the only argument; when the device has no ProtectionRelock
        /// service nothing happens and no error is raised.
        /// </summary>
        protected void ProtectionRelock(IDeviceBrick device, SecureString userPassword)
        {
            if (device.SynchronousServiceExists("ProtectionRelock"))
            {
                device.ExecuteSynchronousDeviceService("ProtectionRelock", new object[] { userPassword });
            }
        }
    }
}
