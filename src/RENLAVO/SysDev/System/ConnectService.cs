using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.Properties;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;

namespace RENLAVO.SysDev.System
{
    /// <summary>
    /// Connect service.
    /// </summary>
    [DefaultService(false)]
    internal class ConnectService : FunctionService, IAsynchronousServiceLauncher
    {
        #region Constants

        /// <summary>
        /// Numeric values written to the Synchronized attribute as uint.
        /// </summary>
        private enum SynchronizedState
        {
            No = 0,
            Yes = 1,
            Synchronizing = 2
        }

        // the core services that are launched when the dtm is online
        private const string MONITORING_SESSION_TIMEOUT_SERVICE_ID = "MonitoringSessionTimeOutService";
        private const string BEFORE_SYNCHRO_SERVICE_ID = "BeforeConnectedMode";
        private const string AFTER_SYNCHRO_SERVICE_ID = "AfterConnectedMode";
        private const string CHK_REF_SERVICE_ID = "CheckPhysicalReference";
        private const string CHK_TOPO_SERVICE_ID = "CheckPhysicalTopology";
        private const string STATES_SYNCHRO_SERVICE_ID = "StatesSynchro";
        private const string MONITORING_SYNCHRO_SERVICE_ID = "Monitoring";
        private const string COMMAND_SYNCHRO_SERVICE_ID = "CommandSynchroService";
        private const string SCOPE_SYNCHRO_SERVICE_ID = "ScopeSynchroService";
        private const string CHECK_FOR_DRIVE_PRESENCE_SERVICE_ID = "CheckForDrivePresence";

        // Action Id that identify wizard action
        private const string GOONLINE_ACTION = "GoOnlioneAction";
        private const string CONNECT_ACTION = "ConnectToDevice";
        private const string CREATE_ONLINE_ACTION = "CreateProjectOnlineAction";

        /// <summary>
        /// Set from DtmMode on each connect where that attribute exists; true when it contains
        /// BLOCKED_MODE.
        /// </summary>
        private bool isBlockedMode = false;
        private bool isEditingMode = false;

        private const string NOTSYNCHRONIZED = "NotSynchronized";
        private const string SYNCHRONIZED = "Synchronized";
        private const string SYNCHRONIZING = "Synchronizing";

        private int synchroFrequency;
        // the systemdevice that contains all the services
        private readonly RENLAVO.SysDev.Architecture.SystemDeviceBrick systemDevice;

        // path of the synchro frequency attribute
        private const string FREQ_ATT_PATH = "FIXME";

        // true if services are started
        private bool servicesStarted;

        // indicate whether the states synchro service has finished or not
        private bool statesSynchroFinished;

        // indicate whether the monitoring service has finished or not
        private bool monitoringFinished;

        // indicate whether the command service has finished or not
        private bool commandFinished;

        // indicate whether the scope synchro service has finished or not
        private bool scopeSynchroFinished;

        // indicate whether the check for drive presence service has finished or not.
        private bool checkForDrivePresenceFinished;

        // the synchronized attribute
        private IAttribute synchronizedAtt;

        // dtm + device synchronized attribute
        private IAttribute dtmSynchronizedAtt = null;

        // dtm + device synchronized mode attribute
        private IAttribute dtmSynchronizedModeAtt = null;

        // indicate if we lost connection in the previous cycle.
        private bool connectionLost;

        // the command service should be 2 times slower than the monitoring and states service
        private const int commandSynchroFrequencyMultiplicator = 2;

        // the connected attribute
        private IAttribute connectedAtt;

        private Stopwatch stopwatch;
        private long elapsedTime;

        private bool scopeSupported;
        private IDeviceBrick deviceBrickSupportingOscilloscope;

        #endregion

        /// <summary>
        /// Stays false once a run sees no CommandPanel, because BeforeRun only clears it.
        /// </summary>
        private bool launchCommand = true;

        #region  CTOR/DTOR

        public ConnectService(SystemDeviceBrick serviceOwner)
            : base("SystemFunctions", "Connect", serviceOwner)
        {
            systemDevice = serviceOwner;
            servicesStarted = false;
        }

        /// <summary>
        /// Checks the beginning of the run.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns>
        /// <c>true</c> if the function run should continue; otherwise <c>false</c>.
        /// </returns>
        public override bool BeforeRun(params object[] arguments)
        {
            servicesStarted = false;

            // GetAttribute's result is used directly, so this path must exist or BeforeRun throws.
            var commandPanel = systemDevice.extraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#CommandPanelUses|ATB#Name").AsString();

            // no commandPanel -> don't launch command services
            if (commandPanel != "CommandPanel")
                launchCommand = false;

            if (connectedAtt == null)
                connectedAtt = systemDevice.extraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value");

            return true;
        }

        #endregion //  CTOR/DTOR

        #region  Public methods

        /// <summary>
        /// Synchronizes the states and read/write monitoring with the frequency supplied.
        /// </summary>
        /// <returns><c>true</c> if all services have been launched; otherwise <c>false</c>.</returns>
        public bool CanLaunchUpload(params object[] arguments)
        {
            // Goes to false when any check fails; when it ends false, the synchronized attributes
            // are set back to their not-connected values.
            bool continueConnect = true;
            bool userResponse = false;

            string targetElementID = kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
            string currentUCPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC";
            string modePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmMode";

            ParametersManagerBrick parametersManagerBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(targetElementID);
            // CurrentUC must exist; its ending decides which connect checks are skipped.
            string currentUC = ((IAttribute)parametersManagerBrick.GetElement(currentUCPath)).AsString();
            IAttribute modeAttribute = ((IAttribute)parametersManagerBrick.GetElement(modePath));

            // if dtm/device synchro mode is not free => update variable                      
            if (modeAttribute != null)
            {
                var mode = modeAttribute.AsString();
                isBlockedMode = mode != null && mode.Contains("BLOCKED_MODE");
            }

            // check that dtm with the same Id is already in sync mode
            IAttribute dtmId = (IAttribute)parametersManagerBrick.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#FDTSynchronizedDTM");
            if (dtmSynchronizedModeAtt == null)
                dtmSynchronizedModeAtt = systemDevice.extraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DTMSynchronizedMode");
            // Another DTM id in FDTSynchronizedDTM blocks the connect; an empty id or one equal to
            // ours (case-insensitive) lets it go on.
            if (dtmId != null && dtmSynchronizedModeAtt != null)
            {
                string otherDtmId = dtmId.AsString();
                if (!String.IsNullOrEmpty(otherDtmId))
                {
                    var thisDtmId = kernel.InformationsManager.GetDtmId();
                    if (!otherDtmId.Equals(thisDtmId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        dtmSynchronizedModeAtt.ChangeFrom(this, NOTSYNCHRONIZED);
                        kernel.ServicesManager.NotifyError(ErrorLevel.CriticalError, Resources.MESSAGE_ANOTHER_DTM_IN_SYNC_MODE);
                        return false;
                    }
                }
            }

            // set synchronisation level to "syncing"
            if (synchronizedAtt == null)
                synchronizedAtt = systemDevice.extraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
            if (dtmSynchronizedAtt == null)
                dtmSynchronizedAtt = systemDevice.extraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value");
            // The attributes are set to the in-progress values before any checks run; every
            // failure path below has to set them back.
            synchronizedAtt.ChangeFrom(this, (uint)SynchronizedState.Synchronizing, true);
            dtmSynchronizedAtt.ChangeFromString(this, "SYNCING", true);
            if (dtmSynchronizedModeAtt != null)
                dtmSynchronizedModeAtt.ChangeFrom(this, SYNCHRONIZING);

            // This uses the Synchronizing enum value, so the polling argument passed to the sync
            // services is 2.
            synchroFrequency = (int)SynchronizedState.Synchronizing;

            //Reset the Link Timeout Flag
            systemDevice.ProtocolManager.SetTimeoutFlag(false);

            userResponse = false;

            if (systemDevice.ProtocolManager.GetActiveProtocol() != null)
            {
                // A go-online action skips all checks, and the connect and create-online actions
                // also skip the blocked-mode checks.
                if (currentUC.EndsWith(GOONLINE_ACTION))
                    continueConnect = true;
                else if (!currentUC.EndsWith(CONNECT_ACTION) && !currentUC.EndsWith(CREATE_ONLINE_ACTION))
                {
                    // In blocked mode the physical reference and the topology must both match
                    // before connecting.
                    if (isBlockedMode)
                    {
                        bool operationAllowed = false;
                        object[] operationAllowedResult = kernel.ServicesManager.ExecuteInternalService("CheckOperationAllowed", new object[] { "Connect" });
                        if (operationAllowedResult != null && operationAllowedResult.Length > 0)
                            operationAllowed = (bool)operationAllowedResult[0];

                        if (operationAllowed)
                        {
                            // Check that the actual topology and device are the same


                            if ((bool)systemDevice.ExecuteSynchronousDeviceService(CHK_REF_SERVICE_ID, systemDevice)[0])
                            {
                                object[] results = systemDevice.ExecuteSynchronousDeviceService(CHK_TOPO_SERVICE_ID, systemDevice);
                                if (results != null)
                                {
                                    bool topologySupported = false;
                                    bool topologyMatch = false;
                                    // Two results mean a pair of bools; one result means a
                                    // CheckTopologyResponse object.
                                    if (results.Length > 1)
                                    {
                                        topologySupported = (bool)results[0];
                                        topologyMatch = (bool)results[1];
                                    }
                                    else
                                    {
                                        if (results.Length > 0)
                                        {
                                            CheckTopologyResponse response = results[0] as CheckTopologyResponse;
                                            if (response != null)
                                            {
                                                topologySupported = response.TopologySupported;
                                                topologyMatch = response.TopologyMatch;
                                                if (response.DynamicTopologyUpdateRequired)
                                                    systemDevice.ModeChangingBetweenStandardAndExpert = true;
                                            }
                                        }
                                    }

                                    continueConnect = topologySupported && topologyMatch;
                                    if (topologySupported)
                                    {
                                        // In the two-bool case there is no CheckTopologyResponse,
                                        // so null is passed in its place.
                                        object[] update_topology = systemDevice.ExecuteSynchronousDeviceService("UpdateTopologyFromPhysical", new object[1] { new object[2] { topologyMatch, results[0] as CheckTopologyResponse } });
                                        if (update_topology != null && update_topology.Length > 0)
                                            continueConnect = (bool)update_topology[0];
                                        else
                                            continueConnect = false;
                                    }
                                    // The flag set above holds only while UpdateTopologyFromPhysical runs.
                                    if (results.Length == 1 && ((results[0] as CheckTopologyResponse)?.DynamicTopologyUpdateRequired ?? false))
                                        systemDevice.ModeChangingBetweenStandardAndExpert = false;
                                }
                                else
                                    continueConnect = false;
                            }
                            else
                                continueConnect = false;
                        }
                        else
                            continueConnect = false;
                    } // eof if isBlockedMode
                }

                // BeforeConnectedMode gets the final say, and its bool reply becomes the return
                // value.
                if (continueConnect)
                {
                    //BeforeConnectedMode
                    object[] resultBefore = kernel.ServicesManager.ExecuteInternalService(BEFORE_SYNCHRO_SERVICE_ID, systemDevice);
                    if (resultBefore != null && resultBefore.Length == 1)
                        userResponse = (bool)resultBefore[0];
                    continueConnect = userResponse;

                    //Reset the connected flag
                    connectionLost = false;
                }
            }
            else
            {
                continueConnect = false;
                kernel.ServicesManager.NotifyError(ErrorLevel.CriticalError, Resources.DTM_IS_OFFLINE);
            }

            // The reset is skipped when dtmSynchronizedModeAtt was never found, and the other
            // attributes then stay in the SYNCING state.
            if (!continueConnect && dtmSynchronizedModeAtt != null)
            {
                synchronizedAtt.ChangeFrom(this, (uint)SynchronizedState.No); // the synchro mode has failed, set back the states to 0
                dtmSynchronizedAtt.ChangeFromString(this, "NOCON", true);
                dtmSynchronizedModeAtt.ChangeFrom(this, NOTSYNCHRONIZED);
            }

            // Returns userResponse, which is true only when BeforeConnectedMode was reached and
            // agreed.
            return userResponse;
        }
        #endregion

        #region  Function Overrides

        /// <summary>
        /// Execute the Connect function
        /// </summary>
        /// <returns>true if function should be executed</returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            var resultData = new object[] { servicesStarted };
            return resultData;
        }

        /// <summary>
        /// Executes the function.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the whole function ran, otherwise <c>false</c>.
        /// </returns>
        protected override bool ExecuteFunction()
        {
            // The measured connect time goes to DtmSutService when that service exists.
            stopwatch = Stopwatch.StartNew();

            if (synchronizedAtt == null)
                synchronizedAtt = systemDevice.extraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");

            // An already synchronized device is not connected again, and the timing report is
            // skipped too.
            if (synchronizedAtt.AsString() == "YES")
                return false;

            {
                if (CanLaunchUpload())
                {
                    // Notifications are paused while the flags and services are set up; every exit
                    // path must turn them back on.
                    systemDevice.FunctionManager.EnableNotifications(false);
                    synchronizedAtt.ChangeFrom(this, (uint)SynchronizedState.Yes);
                    if (dtmSynchronizedModeAtt != null)
                        dtmSynchronizedModeAtt.ChangeFrom(this, SYNCHRONIZED);

                    // Every flag must be false before its service starts, because the completion
                    // callback may fire at once.
                    statesSynchroFinished = false;
                    monitoringFinished = false;
                    commandFinished = false;
                    checkForDrivePresenceFinished = false;
                    scopeSynchroFinished = false;

                    // The protocol stays locked until every service reports finished, and the lock
                    // is released in the completion callback.
                    systemDevice.protocolsManager.LockProtocol();

                    // A failed states service aborts the whole connect; servicesStarted stays
                    // false, so the result is false.
                    if (!systemDevice.ExecuteAsynchronousDeviceService(STATES_SYNCHRO_SERVICE_ID, this, new object[] { synchroFrequency }))
                    {
                        systemDevice.ProtocolManager.ReleaseProtocolLock();
                        synchronizedAtt.ChangeFrom(this, (uint)SynchronizedState.No); // the synchro mode has failed, set back the states to 0
                        dtmSynchronizedAtt.ChangeFromString(this, "NOCON", true);
                        systemDevice.FunctionManager.EnableNotifications(true);
                        statesSynchroFinished = true;
                        return servicesStarted;
                    }

                    if (!systemDevice.ExecuteAsynchronousDeviceService(MONITORING_SYNCHRO_SERVICE_ID, this, new object[] { synchroFrequency }))
                        monitoringFinished = true;

                    if (launchCommand)
                    {
                        // The command service runs with a fixed 1000 rather than synchroFrequency.
                        if (!systemDevice.ExecuteAsynchronousDeviceService(COMMAND_SYNCHRO_SERVICE_ID, this, new object[] { 1000 }))
                            commandFinished = true;
                    }
                    else
                        commandFinished = true;

                    if (!systemDevice.ExecuteAsynchronousDeviceService(CHECK_FOR_DRIVE_PRESENCE_SERVICE_ID, this))
                        checkForDrivePresenceFinished = true;

                    if (CheckIfScopeSupported(systemDevice, out deviceBrickSupportingOscilloscope))
                    {
                        if (!systemDevice.ExecuteAsynchronousDeviceService(SCOPE_SYNCHRO_SERVICE_ID, this, new object[] { synchroFrequency, deviceBrickSupportingOscilloscope }))
                            scopeSynchroFinished = true;
                    }
                    else
                        scopeSynchroFinished = true;

                    servicesStarted = true;
                    systemDevice.FunctionManager.EnableNotifications(true);
                }
            }

            stopwatch.Stop();
            elapsedTime = stopwatch.ElapsedMilliseconds;
            stopwatch.Reset();

            if (systemDevice != null && systemDevice.AsynchronousServiceExists("DtmSutService"))
                systemDevice.ExecuteAsynchronousDeviceService("DtmSutService", this,
                    new object[] { "ConnectTime", elapsedTime });

            return servicesStarted;
        }

        /// <summary>
        /// Checks if scope is supported by the current device
        /// </summary>
        /// <param name="deviceBrick">device brick to check</param>
        /// <param name="deviceBrickSupportingOscilloscope">device brick that is supporting oscilloscope is passed as out param</param>
        /// <returns>true if scope is supported otherwise false</returns>
        private bool CheckIfScopeSupported(IDeviceBrick deviceBrick, out IDeviceBrick deviceBrickSupportingOscilloscope)
        {
            // Depth-first search for the first brick that supports the scope; scopeSupported is a
            // field and is overwritten as the search recurses.
            scopeSupported = deviceBrick.ScopeSupported;
            deviceBrickSupportingOscilloscope = deviceBrick;
            if (!scopeSupported)
            {
                foreach (var subDevice in deviceBrick.SubDevices)
                {
                    // Each sub-device overwrites both the result and the out brick until the
                    // first match is found.
                    scopeSupported = CheckIfScopeSupported(subDevice.Value, out deviceBrickSupportingOscilloscope);
                    if (scopeSupported)
                        break;
                }
            }
            else
            {
                return true;
            }
            return scopeSupported;
        }
        #endregion Function Overrides

        #region Implementation of IAsynchronousServiceLauncher

        /// <summary>
        /// Notify components that the asynchronous service execution has finished
        /// </summary>
        /// <param name="serviceId">service Id</param>
        /// <param name="owner">service owner</param>
        /// <param name="result">array of objects</param>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
            // The timing report's completion is ignored so it cannot change the sync state.
            if (serviceId != "DtmSutService")// we do not need to send notification to sut process
            {
                systemDevice.FunctionManager.EnableNotifications(false);

                // A Disconnect completion only updates the connected attribute, and only when
                // connection loss was seen.
                if (serviceId != "Disconnect")
                {
                    // Synchronizing the part to be executed by single thread at one time
                    lock (this)
                    {
                        switch (serviceId)
                        {
                            case STATES_SYNCHRO_SERVICE_ID:
                                statesSynchroFinished = true;
                                break;
                            case MONITORING_SYNCHRO_SERVICE_ID:
                                monitoringFinished = true;
                                break;
                            case COMMAND_SYNCHRO_SERVICE_ID:
                                commandFinished = true;
                                break;
                            case SCOPE_SYNCHRO_SERVICE_ID:
                                scopeSynchroFinished = true;
                                break;
                            case CHECK_FOR_DRIVE_PRESENCE_SERVICE_ID:
                                checkForDrivePresenceFinished = true;
                                break;
                        }

                        // first check if we are still online (connected) only when we didn't already know we lost connection
                        // if we are still online, do nothing since StatesSynchroService will notify us when we are offline
                        if (!connectionLost)
                        {
                            // Checked only until the first timeout, so Disconnect and the error
                            // message happen once per session.
                            connectionLost = systemDevice.protocolsManager.IsInTimeout();

                            if (connectionLost)
                            {
                                if (connectedAtt != null)
                                    connectedAtt.ChangeFrom(this, (uint)FDT2XConnectedType.COMMUNICATION);

                                // Doing after run to cancel the launched services and freeing the services and states
                                if (!kernel.ServicesManager.IsRunning("Disconnect"))
                                {
                                    systemDevice.functionManager.ExecuteFunctionId("Disconnect", this);
                                }

                                isEditingMode = CheckAnyUnsavedModifications();

                                // if the dtm works in Expert-mode and if it is offline with "non-applied" modifications, then, display a message box
                                if (isBlockedMode && isEditingMode)
                                {
                                    kernel.ServicesManager.NotifyError(ErrorLevel.CriticalError, Resources.CONNECTION_LOST_WHEN_NON_APPLIED_CHANGES);
                                }
                                else
                                {
                                    kernel.ServicesManager.NotifyError(ErrorLevel.CriticalError, Resources.CONNECTION_LOST);
                                }
                            }
                        }

                        // if states, monitoring, command, scope and check for drive presence synchro services are done => invoke the after connected mode service
                        if (statesSynchroFinished && monitoringFinished && commandFinished && scopeSynchroFinished && checkForDrivePresenceFinished)
                        {
                            systemDevice.ProtocolManager.ReleaseProtocolLock();

                            // Doing after run
                            kernel.ServicesManager.ExecuteInternalService(AFTER_SYNCHRO_SERVICE_ID, systemDevice);

                            synchronizedAtt.ChangeFrom(this, (uint)SynchronizedState.No); // services are finished, set back the synchronized attribute to 0
                            dtmSynchronizedAtt.ChangeFromString(this, "NOCON", true);
                            if (dtmSynchronizedModeAtt != null)
                                dtmSynchronizedModeAtt.ChangeFrom(this, NOTSYNCHRONIZED);
                            // The timeout flag is cleared so the next connect does not start with
                            // a stale loss.
                            systemDevice.protocolsManager.SetTimeoutFlag(false);
                        }
                    }
                }
                else if (connectedAtt != null && connectionLost)
                    connectedAtt.ChangeFrom(this, (uint)FDT2XConnectedType.COMMUNICATION);

                systemDevice.FunctionManager.EnableNotifications(true);
            }
        }

        //check if any "not appplied" modifications exists: this method will execute  the parameters manager service:PMServicesType.GetModifiedAttributes}
        //rhe method will return a non empty list of attributes if any modification exists
        private bool CheckAnyUnsavedModifications()
        {
            var returnResult = false;
            if (systemDevice.SynchronousServiceExists("ParametersManagerServices"))
            {
                var parameters = new object[] { PMServicesType.GetModifiedAttributes };
                var result = systemDevice.ExecuteSynchronousDeviceService("ParametersManagerServices", parameters);
                if (result != null && result.Length > 0 && result[0] != null)// Protection against null Attribute list
                {
                    // The service must return a List<IAttribute> in slot 0; any other type makes
                    // this cast throw.
                    var modifiedAttList = (List<IAttribute>)result[0];

                    if (modifiedAttList.Count > 0)
                    {
                        returnResult = true;
                    }
                }
            }

            return returnResult;
        }
        #endregion Implementation of IAsynchronousServiceLauncher
    }

    /// <summary>
    /// Continue connect service
    /// </summary>
    [DefaultService(true)]
    public class ContinueConnectService : SynchronousService
    {
        #region Constants
        private const string STATES_SYNCHRO_SERVICE_ID = "StatesSynchro";
        private const string MONITORING_SYNCHRO_SERVICE_ID = "Monitoring";
        private const string COMMAND_SYNCHRO_SERVICE_ID = "CommandSynchroService";
        private const string SCOPE_SYNCHRO_SERVICE_ID = "ScopeSynchroService";
        private const string CHECK_FOR_DRIVE_PRESENCE_SERVICE_ID = "CheckForDrivePresence";
        #endregion
        /// <summary>
        /// device brick instance
        /// </summary>
        private IDeviceBrick deviceBrick;

        /// <summary>
        /// Create an instance of continue connect class
        /// </summary>
        /// <param name="serviceOwner">instance of continue connect service</param>
        public ContinueConnectService(IArchitectureElement serviceOwner)
            : base("ContinueConnect", (IServiceOwner)serviceOwner)
        {
            deviceBrick = (IDeviceBrick)serviceOwner;
        }


        /// <summary>
        /// The same scan as in ConnectService; the first supporting brick found decides the result.
        /// </summary>
        private bool CheckIfScopeSupported(IDeviceBrick deviceBrick)
        {
            bool scopeSupported = deviceBrick.ScopeSupported;
            if (!scopeSupported)
            {
                foreach (var subDevice in deviceBrick.SubDevices)
                {
                    scopeSupported = CheckIfScopeSupported(subDevice.Value);
                    if (scopeSupported)
                        break;
                }
            }
            else
            {
                return true;
            }
            return scopeSupported;
        }

        /// <summary>
        /// Calls states, monitoring, scope and check for drive presence synchro services to run asynchronously
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            ManualResetEvent statesEvent = null;
            ManualResetEvent monitoringEvent = null;
            ManualResetEvent commandEvent = null;
            ManualResetEvent scopeEvent = null;
            ManualResetEvent checkForDrivePresenceEvent = null;
            List<EventWaitHandle> waitList = new List<EventWaitHandle>();

            try
            {
                // launch the following services with an asynchronous call
                statesEvent = new ManualResetEvent(false);
                waitList.Add(statesEvent);
                kernel.ServicesManager.Continue(STATES_SYNCHRO_SERVICE_ID, statesEvent);

                monitoringEvent = new ManualResetEvent(false);
                waitList.Add(monitoringEvent);
                kernel.ServicesManager.Continue(MONITORING_SYNCHRO_SERVICE_ID, monitoringEvent);

                commandEvent = new ManualResetEvent(false);
                waitList.Add(commandEvent);
                // The command service is always resumed here, unlike the connect path, which can
                // skip it.
                kernel.ServicesManager.Continue(COMMAND_SYNCHRO_SERVICE_ID, commandEvent);


                checkForDrivePresenceEvent = new ManualResetEvent(false);
                waitList.Add(checkForDrivePresenceEvent);
                kernel.ServicesManager.Continue(CHECK_FOR_DRIVE_PRESENCE_SERVICE_ID, checkForDrivePresenceEvent);

                var systemDeviceBrick = deviceBrick as SystemDeviceBrick;
                if (systemDeviceBrick != null && CheckIfScopeSupported(systemDeviceBrick))
                {
                    scopeEvent = new ManualResetEvent(false);
                    waitList.Add(scopeEvent);
                    kernel.ServicesManager.Continue(SCOPE_SYNCHRO_SERVICE_ID, scopeEvent);
                }

                //wait for all services of reconnection to terminate
                if (waitList.Count > 0)
                {
                    WaitHandle[] waitArray = waitList.ToArray();
                    // WaitAll on a thread with an STA apartment, such as the WinForms UI thread,
                    // throws when there is more than one handle.
                    WaitHandle.WaitAll(waitArray);
                }

                return new object[] { true };
            }
            finally
            {
                // Events are closed even if Continue or WaitAll throws.
                foreach (EventWaitHandle handle in waitList)
                {
                    if (handle != null) handle.Close();
                }
            }
        }
    }
}
