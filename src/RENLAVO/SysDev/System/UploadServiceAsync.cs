/*
 * Runs a full upload from the physical device as an asynchronous service. BeforeRun backs up
 * system data and subscribes to topology-applied and synchronization-state changes. OnRun then
 * takes one of two paths. If the device is not synchronized, it connects and checks permission,
 * physical reference and topology before uploading. If the device is synchronizing or
 * synchronized, it waits for that state to settle. The transfer is the asynchronous UploadSystem
 * service, started under the protocol lock with this instance as launcher, so its completion
 * reaches NotifyAsynchronousServiceExecutionFinished. That handler releases the lock, repeats the
 * backup call with true, raises OnUploadFinished and reports the elapsed time.
 */
namespace RENLAVO.SysDev.System
{
    using global::System;
    using global::System.Diagnostics;
    using global::System.Text;
    using global::System.Threading;
    using global::System.Xml;

    using ArchitectureLayer.Architecture;
    using ArchitectureLayer.Architecture.Attributes;
    using ArchitectureLayer.Services;

    using RENLAVO.SysDev.Architecture;


    using ParametersManager.Services;

    using Tools.Xml;

    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Attributes;

    using RENLAVO.FM;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Collections.ObjectModel;
    using ParametersManager.Valorizations.Parameters;

    public class UploadServiceAsync : AsynchronousService, IAsynchronousServiceLauncher
    {
        #region Properties
        public const string SERVICE_ID = "UploadServiceAsync";

        /// <summary>
        /// Paths of the two attributes that CheckUserPreference reads to decide whether to ask for
        /// confirmation.
        /// </summary>
        public const string DTM_MODE_PARAM_PATH =
                  "MDL#Environment|CFG#ApplicativeStates|ATB#DtmMode";

        public const string EDITING_MODE_PARAM_PATH =
                     "MDL#Environment|CFG#ApplicativeStates|ATB#IsEditing";
      
        private readonly SystemDeviceBrick systemDevice;
 
        /// <summary>
        /// Synchronized state attribute, looked up in BeforeRun. Its string value ("NO",
        /// "SYNCHRONIZING" or "YES") chooses the path in OnRun.
        /// </summary>
        private IAttribute synchronizedAtt;
        /// <summary>
        /// Cached after the first lookup in CheckUserPreference.
        /// </summary>
        private IAttribute dtmModeAttribute;
       /// <summary>
       /// DtmMode value for which the upload asks the user for confirmation while editing.
       /// </summary>
       private const string BLOKED_MODE = "BLOCKED_MODE";

        /// <summary>
        /// invokeId received from UploadService and echoed in the UploadFinished notification.
        /// </summary>
        private string uploadInvokeId;

        /// <summary>
        /// Set by the TopologyApplied handler; created in BeforeRun and cleared in AfterRun.
        /// </summary>
        private ManualResetEvent topologyAppliedEvent;

        /// <summary>
        /// Set when the Synchronized attribute changes to "YES"; OnRun's waiting loop checks it
        /// once a second.
        /// </summary>
        private ManualResetEvent synchroStateChangedEvent;

        private const string SYNCHRONIZED_PARAM_PATH =
              "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>
        /// Started at the beginning of OnRun and stopped when UploadSystem finishes successfully,
        /// so elapsedTime covers the checks, the connection and the transfer.
        /// </summary>
        private Stopwatch stopwatch;

        private long elapsedTime;

        #endregion
        #region ctor

        public UploadServiceAsync(SystemDeviceBrick serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            this.systemDevice = serviceOwner;
        }

        #endregion

        #region IAsynchronousService Members


        public override bool BeforeRun(params object[] arguments)
        {
            

            // arguments[0] must be the invokeId string.
            this.uploadInvokeId = (string)arguments[0];

            if (this.systemDevice != null)
            {
                if (systemDevice.SynchronousServiceExists("ParametersManagerServices"))
                {
                    // Backup call with false; the finish handler makes the same call with true.
                    object[] parameters = new object[] { PMServicesType.BackupSystemData, false };

                    systemDevice.ExecuteSynchronousDeviceService("ParametersManagerServices", parameters);
                }
                
                this.topologyAppliedEvent = new ManualResetEvent(false);
                // Both handlers attached here are detached in AfterRun.
                this.systemDevice.TopologyApplied += systemDevice_TopologyApplied;

                this.synchroStateChangedEvent = new ManualResetEvent(false);

                this.synchronizedAtt = this.systemDevice.extraDataParametersManager.GetAttribute(SYNCHRONIZED_PARAM_PATH);
                this.synchronizedAtt.ValueChanged += synchronizedAtt_ValueChanged;
            }

            return true;
        }

        private void synchronizedAtt_ValueChanged(object sender, IAttribute attribute)
        {
            string value = attribute.AsString();

            // Only a change to "YES" sets the event; other values leave it unset, so the wait
            // keeps polling.
            if (value == "YES")
            {
                if (this.synchroStateChangedEvent != null)
                {
                    this.synchroStateChangedEvent.Set();   
                }
            }
        }

        private void systemDevice_TopologyApplied()
        {
            if (this.topologyAppliedEvent != null)
            {
                this.topologyAppliedEvent.Set();
            }
        }

        /// <summary>
        /// Detaches both handlers; synchronizedAtt must have been set by BeforeRun.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            if (this.systemDevice != null)
            {
                this.systemDevice.TopologyApplied -= systemDevice_TopologyApplied;
                this.synchronizedAtt.ValueChanged -= synchronizedAtt_ValueChanged;
            }
            this.topologyAppliedEvent = null;
            return new object[0];
        }

        protected override void OnRun(params object[] arguments)
        {
            this.stopwatch = Stopwatch.StartNew();
            object[] parameter = new object[] { this.systemDevice };
            bool enableOperationAllowed = false;
            bool success = false;

            // "NO" takes the full path with connection and checks; any other value takes the
            // waiting path.
            if (this.synchronizedAtt.AsString() == "NO")
            {
                // When IsPS3FDT() is false and ManageSingleConnectionService is registered,
                // "Connect" is requested first. A long first element of zero or less ends the run
                // with a false finish notice, before user actions are switched to transfer state.
                if (!this.systemDevice.IsPS3FDT())
                {
                    if (kernel.ServicesManager.SynchronousServiceRegistered("ManageSingleConnectionService"))
                    {
                        object[] connectionResult = kernel.ServicesManager.ExecuteInternalService(
                                                "ManageSingleConnectionService",
                                        new object[] { "Connect" });
                        if (connectionResult != null)
                        {
                            if (connectionResult.Length > 0)
                            {
                                if ((long)connectionResult[0] <= 0)
                                {
                                    this.NotifyAsynchronousServiceExecutionFinished(
                                               string.Empty,
                                               null,
                                               new object[] { false });
                                    return;
                                }
                            }
                        }
                    }
                }

                // The finish handler switches user actions back.
                this.systemDevice.ChangeUserActionsStateDuringTransfer(true);

                // CheckOperationAllowed must return a leading true; a null or empty reply leaves
                // the upload refused.
                object[] resultOperationAllowed = kernel.ServicesManager.ExecuteInternalService(
                                "CheckOperationAllowed", new object[] { "Upload" });

                if (resultOperationAllowed != null)
                {
                    if (resultOperationAllowed.Length > 0)
                    {
                        enableOperationAllowed = (bool)resultOperationAllowed[0];
                    }
                }

                if (enableOperationAllowed)
                {
                    // The physical reference must be confirmed before the topology is checked;
                    // both checks receive the system device as their only argument.
                    object[] resultCheckRef =
                        this.systemDevice.ExecuteSynchronousDeviceService("CheckPhysicalReference", parameter);

                    if (resultCheckRef != null
                    && resultCheckRef.Length != 0
                    && (bool)resultCheckRef[0])
                    {
                        object[] resultCheckTopo =
                            this.systemDevice.ExecuteSynchronousDeviceService("CheckPhysicalTopology", parameter);

                        if (resultCheckTopo != null)
                        {
                            bool topologySupported = false;
                            bool topologyMatch = false;
                            bool performUpdateTopology = false;

                            CheckTopologyResponse recipe = null;

                            // CheckPhysicalTopology answers either with two bools {supported,
                            // match} or with a single CheckTopologyResponse. Example: {true,
                            // false} gives supported true and match false; with no response object
                            // no update runs, so success stays false.
                            if (resultCheckTopo.Length > 1)
                            {
                                topologySupported = (bool)resultCheckTopo[0];
                                topologyMatch = (bool)resultCheckTopo[1];
                            }
                            else if (resultCheckTopo.Length > 0)
                            {
                                recipe = resultCheckTopo[0] as CheckTopologyResponse;
                                if (recipe != null)
                                {
                                    topologySupported = recipe.TopologySupported;
                                    topologyMatch = recipe.TopologyMatch;
                                    // ModeChangingBetweenStandardAndExpert stays true during the
                                    // update below and is reset afterwards.
                                    if (recipe.DynamicTopologyUpdateRequired)
                                    {
                                        performUpdateTopology = true;
                                        this.systemDevice.ModeChangingBetweenStandardAndExpert = true;
                                    }
                                }
                            }

                            if (topologySupported)
                            {
                                object[] updateTopologyParameters = null;
                                // Only the response form runs UpdateTopologyFromPhysical. Its
                                // first result element replaces topologyMatch, so a successful
                                // update can turn a mismatch into success.
                                if (recipe != null)
                                {
                                    updateTopologyParameters = new object[] { new object[] { topologyMatch, recipe } };

                                    object[] resultUpdateTopo =
                                                this.systemDevice.ExecuteSynchronousDeviceService(
                                                "UpdateTopologyFromPhysical", updateTopologyParameters);

                                    if (resultUpdateTopo != null && resultUpdateTopo.Length != 0)
                                    {
                                        topologyMatch = (bool)resultUpdateTopo[0];
                                    }
                                }

                                // An unsupported topology leaves success false whatever the match
                                // flag says.
                                success = topologyMatch;
                            }

                            if (performUpdateTopology)
                            {
                                this.systemDevice.ModeChangingBetweenStandardAndExpert = false;
                            }
                        }

                        // Because of &&, the user is asked only after the topology checks
                        // succeeded.
                        success = success && this.CheckUserPreference();
                    }
                }
            }
            else
            {
                // Polls while the state is "SYNCHRONIZING". Each WaitOne waits up to 1000 ms, and
                // the loop ends once the handler has set the event or the attribute shows another
                // value.
                while (this.synchronizedAtt.AsString().Equals("SYNCHRONIZING")
                       && !(this.synchroStateChangedEvent != null && this.synchroStateChangedEvent.WaitOne(1000)))
                {
                    ;
                }

                // Only a settled "YES" continues, and it still needs CheckOperationAllowed. The
                // connection, reference, topology and user checks are skipped on this path.
                if (this.synchronizedAtt.AsString().Equals("YES"))
                {
                    object[] resultOperationAllowedLater = kernel.ServicesManager.ExecuteInternalService(
                                    "CheckOperationAllowed", new object[] { "Upload" });

                    if (resultOperationAllowedLater != null)
                    {
                        if (resultOperationAllowedLater.Length > 0)
                        {
                            success = (bool)resultOperationAllowedLater[0];
                        }
                    }
                }
            }

            // LaunchUpload's result replaces success, so a false there also produces the false
            // finish notice below.
            if (success)
            {
                success = this.LaunchUpload();
            }

            if (!success)
            {
                // With an empty serviceId and a null owner, the finish handler skips the Connect
                // step and the timing. It still releases the lock, repeats the backup call, raises
                // OnUploadFinished with success False and switches user actions back.
                this.NotifyAsynchronousServiceExecutionFinished(
                            string.Empty,
                            null,
                            new object[] { false });
            }
        }

        /// <summary>
        /// Returns false only when the user presses Cancel on the confirmation; a missing manager,
        /// attribute or function manager leaves the result true. Example: DtmMode "BLOCKED_MODE"
        /// with IsEditing true shows the OK/Cancel question.
        /// </summary>
        private bool CheckUserPreference()
        {
            bool operationAllowedAfterPreference = true;
            MsgBt? msgPreference = null;

            if (this.systemDevice != null)
            {
                if (this.systemDevice.extraDataParametersManager != null)
                {
                    // check Dtm mode
                    if (this.dtmModeAttribute == null)
                    {
                        this.dtmModeAttribute = this.systemDevice.extraDataParametersManager.GetAttribute(DTM_MODE_PARAM_PATH);
                    }

                    // The editing state must be a BooleanAttribute; any other type skips the
                    // question.
                    BooleanAttribute booleanEditingMode = this.systemDevice.extraDataParametersManager.GetAttribute(EDITING_MODE_PARAM_PATH) as BooleanAttribute;

                    if (this.dtmModeAttribute != null && booleanEditingMode != null)
                    {
                        string dtmModeValue = this.dtmModeAttribute.AsString();

                        if (!string.IsNullOrEmpty(dtmModeValue) &&
                             dtmModeValue == BLOKED_MODE 
                            && booleanEditingMode.AsBoolean())
                        {
                            if (this.systemDevice.functionManager != null)
                            {
                                MsgConf msgPreferenceConfig = new MsgConf(MsgIco.Question, MsgStyle.OkCancel, MsgBt.Ok,
                                    Properties.Resources.MESSAGE_UPLOAD_CONFIRMATION_TITLE);

                                List<string> msgPreferenceContent = new List<string>();

                                msgPreferenceContent.Add(Properties.Resources.MESSAGE_UPLOAD_CONFIRMATION);

                                msgPreference = this.systemDevice.functionManager.DisplayMessageDialogBox(
                                    msgPreferenceConfig, msgPreferenceContent);
                            }

                            if (msgPreference == MsgBt.Cancel)
                            {
                                operationAllowedAfterPreference = false;
                            }
                        }
                    }
                }
            }

            return operationAllowedAfterPreference;
        }

        /// <summary>
        /// The protocol lock must be taken before UploadSystem starts; it is released in the finish
        /// callback. If the lock or the start fails, OnRun sends a false finish notice.
        /// </summary>
        private bool LaunchUpload()
        {
            // The result of the launch call counts only when the lock was taken; otherwise the
            // method returns false.
            bool uploadStarted = this.systemDevice.ProtocolManager.LockProtocol();
            if (uploadStarted)
            {
                uploadStarted = this.systemDevice.ExecuteAsynchronousDeviceService("UploadSystem", this, new object[] { });
            }

            return uploadStarted;
        }

        /// <summary>
        /// Receives completions of UploadSystem and of other services launched with this instance,
        /// as well as the direct failure calls from OnRun. DtmSutService completions are ignored
        /// entirely. result must be non-null with a bool first element, because success is read
        /// from result[0].
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
            if (serviceId != "DtmSutService")
            {
                IAttribute attr = this.systemDevice.extraDataParametersManager.GetAttribute(SYNCHRONIZED_PARAM_PATH);

                if (attr != null)
                {
                    if (!this.systemDevice.IsPS3FDT())
                    {
                        // After a successful UploadSystem, when IsPS3FDT() is false and the state
                        // is still "NO", the "Connect" function is run with this instance as
                        // launcher.
                        if (attr.AsString() == "NO" &&
                           serviceId.Equals("UploadSystem") &&
                            result != null && (bool)result[0])
                        {
                            IAsynchronousServiceLauncher serviceLauncher = this;
                            ServiceResult serviceResult;
                            systemDevice.functionManager.ExecuteFunctionId(
                                                "Connect",
                                                serviceLauncher,
                                                out serviceResult);
                        }
                    }
                }

                // Releases the lock taken in LaunchUpload before the notification is raised.
                this.systemDevice.ProtocolManager.ReleaseProtocolLock();
                bool success = (bool)result[0];

                if (systemDevice != null && systemDevice.SynchronousServiceExists("ParametersManagerServices"))
                {
                    object[] parameters = new object[] { PMServicesType.BackupSystemData, true };

                    systemDevice.ExecuteSynchronousDeviceService("ParametersManagerServices", parameters);
                }

                // Builds an UploadFinished element with the stored invokeId and success as "True"
                // or "False" for the OnUploadFinished event.
                StringBuilder notificationBuilder = new StringBuilder();

                XmlWriter writer = Tools.Xml.Writing.CreateXmlWriter(
                    true,
                    true,
                    notificationBuilder);

                Tools.Xml.Writing.StartBuffer(writer, "UploadFinished");
                writer.WriteAttributeString("invokeId", this.uploadInvokeId);
                writer.WriteAttributeString("success", success.ToString());

                Tools.Xml.Writing.CloseBuffer(writer);

                this.systemDevice.Kernel.ServicesManager.NotifyEvent(
                        "OnUploadFinished",
                        notificationBuilder.ToString());

                // Switches back the user actions that OnRun put into transfer state.
                this.systemDevice.ChangeUserActionsStateDuringTransfer(false);

                // Timing is reported only for a successful UploadSystem. elapsedTime is in
                // milliseconds, and the stopwatch is reset for the next run.
                if (serviceId == "UploadSystem"
                 && result != null
                 && result.Length != 0
                 && result[0] is bool
                 && success)
                {
                    this.stopwatch.Stop();
                    this.elapsedTime = this.stopwatch.ElapsedMilliseconds;
                    this.stopwatch.Reset();

                    if (this.systemDevice != null)
                    {
                        if (this.systemDevice.AsynchronousServiceExists("DtmSutService"))
                        {
                            // The DtmSutService completion returns to this handler, and the first
                            // check ignores it.
                            this.systemDevice.ExecuteAsynchronousDeviceService("DtmSutService", this, new object[] { "UploadTime", this.elapsedTime });
                        }
                    }
                }
            }
        }

        #endregion
    }
}
