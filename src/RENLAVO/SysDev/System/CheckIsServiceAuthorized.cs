/*
 * Decides whether another service on a system device brick may run, and returns the verdict as a
 * ServiceResult. DoExecute takes a service id and that service's own arguments. It checks the id
 * is registered with the kernel's services manager. It then asks a delegate from the per-id
 * override table, or falls back to IsAuthorizedService. BeforeExecute resolves the device and
 * applicative state attributes once, by path, from the device's extraData parameters manager; the
 * rules then read those attributes. Disconnect is refused while a command or control panel is
 * active or the scope is acquiring. Connect, Upload and Download must pass the first-activation
 * safety popup, and a refused transfer also emits a finished event as XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.Properties;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations;
using RENLAVO.FM;
using System.Text;

namespace RENLAVO.SysDev.System
{
    /// <summary>
    /// Authorizes connect, disconnect, upload and download requests by service id, showing safety
    /// or refusal dialogs, and accepts every other registered service.
    /// </summary>
    [DefaultService(true)]
    public class CheckIsServiceAuthorized : SynchronousService
    {
        /// <summary>
        /// Passed to the base constructor as this service's id.
        /// </summary>
        private const string _ServiceID = "CheckIsServiceAuthorized";

        #region Specifics Attributes
        /// <summary>
        /// Paths are '|'-separated segments with MDL#, CFG#, PRM# and ATB# prefixes, resolved in
        /// BeforeExecute; this one feeds currentUC, which also marks that the lookup has run.
        /// </summary>
        protected const string CURRENT_UC = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC";

        /// <summary>
        /// When this attribute reads DOWNLOAD_COMPARE, DisplayFirstActivationDangerScreen accepts
        /// without showing the popup.
        /// </summary>
        protected const string COMPARE_MODE = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CompareMode";

        /// <summary>
        /// Read as a boolean in the Disconnect rule; true, together with the control panel state
        /// below, is enough to refuse.
        /// </summary>
        protected const string COMMAN_ACTIVE_STATE = @"MDL#Environment|CFG#CommandStates|PRM#Command.Connect|ATB#command.state";

        protected const string CONTROL_ACTIVE_STATE = @"MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state";

        /// <summary>
        /// Its string value is compared with TRIGGERING and READY before a disconnect is allowed.
        /// </summary>
        protected const string SCOPE_STATE = @"MDL#ExtraDataPM|CFG#ScopeAcquisition|ATB#ScopeStateCurrent";

        /// <summary>
        /// Its string value is compared with ONLINE; any other value lets Disconnect skip both the
        /// panel and scope checks.
        /// </summary>
        protected const string CONNEXION_STATUS_PATH = "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";

        /// <summary>
        /// Prefix and suffix of the device-state paths: DRIVE_STATES_PATH + "InFault" + ATB_VALUE
        /// gives the same string as IN_FAULT.
        /// </summary>
        protected const string DRIVE_STATES_PATH = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#";

        protected const string ATB_VALUE = @"|ATB#value";

        /// <summary>
        /// Each DeviceStates path from here on is resolved once in BeforeExecute into the protected
        /// field of matching meaning.
        /// </summary>
        protected const string MEMO_IN_PROGRESS = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MemoInProgress|ATB#value";

        protected const string HIGH_POWER_SUPPLY = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#HighPowerSupply|ATB#value";

        protected const string MOTOR_RUNNING = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value";

        protected const string CURRENT_INJECTION = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#CurrentInjection|ATB#value";

        protected const string RUNNING_FORWARD = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#RunningForward|ATB#value";

        protected const string IN_FAULT = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#InFault|ATB#value";

        protected const string FAULT_DETAILS = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#FaultDetails|ATB#value";

        protected const string FAULT_RESET_ALLOWED = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#FaultResetAllowed|ATB#value";

        protected const string DEVICE_CONTROLED_BY_ANOTHER_PS3 = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#DeviceControledByAnotherPS3|ATB#value";

        protected const string DEVICE_CONTROLED_BY_PS3 = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#DeviceControledByPS3|ATB#value";

        protected const string LOCAL_MODE_FORCED = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#LocalModeForced|ATB#value";

        protected const string READY_FOR_GATING_REQUEST = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#ReadyForGatingRequest|ATB#value";

        protected const string DISABLE_VOLTA = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#NotReadyForGatingRequest_DisableVolta|ATB#value";

        protected const string DC_STOP = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#NotReadyForGatingRequest_DCStop|ATB#value";

        protected const string FAST_STOP = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#NotReadyForGatingRequest_FastStop|ATB#value";

        protected const string POWER_REMOVAL = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#NotReadyForGatingRequest_PowerRemoval|ATB#value";

        protected const string VELOCITY = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#Velocity|ATB#value";

        protected const string LOCAL_STOP = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#LocalStop|ATB#value";

        protected const string FORCED_LOCAL = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#ForcedLocal|ATB#value";

        protected const string FORCE_RUN = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#ForceRun|ATB#value";

        protected const string NO_POWER = @"MDL#Environment|CFG#States|CFG#DeviceStates|PRM#NoPower|ATB#value";

        protected const string AUTOTUNE_RUNNING = @"MDL#Environment|CFG#States|CFG#ApplicativeStates|CFG#AdditionnalStates|CFG#AutotuneStates|PRM#Running|ATB#value";

        /// <summary>
        /// Holds the connection status attribute; null when the path is not found.
        /// </summary>
        private IAttribute connectedAtt;

        protected IAttribute isCommandPanelActive;

        /// <summary>
        /// Typed as an enum attribute so the cast in BeforeExecute fails fast on a wrong type;
        /// AsString gives the state name tested in Disconnect.
        /// </summary>
        protected Int32EnumAttribute scopeState;

        protected IAttribute isControlPanelActive;

        protected IAttribute memoInProgress;

        protected IAttribute highPowerSupply;

        protected IAttribute motorRunning;

        protected IAttribute currentInjection;

        protected IAttribute runningForward;

        protected IAttribute inFault;

        /// <summary>
        /// Cast to UInt16Attribute in BeforeExecute, so a differently typed attribute at
        /// FAULT_DETAILS throws there.
        /// </summary>
        protected UInt16Attribute faultDetails;

        protected IAttribute faultResetAllowed;

        protected IAttribute deviceControledByAnotherPS3;

        protected IAttribute deviceControledByPS3;

        protected IAttribute localModeForced;

        protected IAttribute readyForGatingRequest;

        protected IAttribute notReadyForGatingRequest_DisableVolta;

        protected IAttribute notReadyForGatingRequest_DCStop;

        protected IAttribute notReadyForGatingRequest_FastStop;

        protected IAttribute notReadyForGatingRequest_PowerRemoval;

        /// <summary>
        /// Cast to Int16Attribute in BeforeExecute, with the same throw-on-wrong-type behaviour as
        /// faultDetails.
        /// </summary>
        protected Int16Attribute velocity;

        protected IAttribute localStop;

        protected IAttribute forcedLocal;

        protected IAttribute forceRun;

        protected IAttribute autotuneRunning;

        /// <summary>
        /// Stays null when CURRENT_UC is not found, in which case every BeforeExecute call repeats
        /// the whole lookup.
        /// </summary>
        protected IAttribute currentUC;

        /// <summary>
        /// Null when the owner is not a SystemDeviceBrick; BeforeExecute then throws on its first
        /// dereference.
        /// </summary>
        protected readonly SystemDeviceBrick systemDevice;

        /// <summary>
        /// Compare mode attribute; null when absent, which DisplayFirstActivationDangerScreen
        /// treats as not comparing.
        /// </summary>
        private IAttribute compareModeAtt;
        #endregion

        #region --------------------------------- ARCHITECTURE ELEMENT AUTHORIZATION --------------------------------

        /// <summary>
        /// The flag tested here is existence only: a found attribute at this path turns the
        /// first-activation popup off entirely.
        /// </summary>
        private const string IS_FIRST_ACTIVATION_WARNING = @"MDL#Environment|CFG#WarningStates|ATB#IsFirstActivationWarningDialogShown";
        /// <summary>
        /// Per instance, so the first-activation popup is accepted at most once for the life of
        /// this service object.
        /// </summary>
        protected bool isFirstWarning = true;
        /// <summary>
        /// Null until BeforeExecute resolves IS_FIRST_ACTIVATION_WARNING, and stays null when that
        /// path is absent.
        /// </summary>
        private IAttribute _isFirstActivationWarning;
        
        /// <summary>
        /// Per-service overrides; when a service id is present here it replaces the built-in rules
        /// in IsAuthorizedService.
        /// </summary>
        private Dictionary<string, AddCustomizedServiceAutorization> authorizationsServicesTable = new Dictionary<string, AddCustomizedServiceAutorization>();

        /// <summary>
        /// The owner must also implement IServiceOwner, or the explicit cast in the base call
        /// throws.
        /// </summary>
        public CheckIsServiceAuthorized(IArchitectureElement serviceOwner)
            : base(_ServiceID, (IServiceOwner) serviceOwner)
        {
            // Uses 'as' rather than a cast, so a wrong owner type only shows up later, when
            // BeforeExecute runs.
            systemDevice = serviceOwner as SystemDeviceBrick;
        }

        public override bool BeforeExecute()
        {
            // Attributes are looked up once; currentUC serves as the marker that the lookup
            // already ran.
            if (currentUC == null)
            {
                // Every GetAttribute call below is keyed by one of the path constants; an unknown
                // path leaves that field null rather than stopping the lookup.
                this.currentUC = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.CURRENT_UC);

                // connected
                this.connectedAtt = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.CONNEXION_STATUS_PATH);
                compareModeAtt = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.COMPARE_MODE);
                isCommandPanelActive = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.COMMAN_ACTIVE_STATE);
                isControlPanelActive = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.CONTROL_ACTIVE_STATE);
                // Direct casts throw if the attribute at that path is of another type, and pass
                // null through when it is absent.
                scopeState = (Int32EnumAttribute)this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.SCOPE_STATE);
                memoInProgress = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.MEMO_IN_PROGRESS);
                highPowerSupply = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.HIGH_POWER_SUPPLY);
                motorRunning = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.MOTOR_RUNNING);
                currentInjection = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.CURRENT_INJECTION);
                runningForward = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.RUNNING_FORWARD);
                inFault = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.IN_FAULT);
                faultDetails = (UInt16Attribute)this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.FAULT_DETAILS);
                faultResetAllowed = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.FAULT_RESET_ALLOWED);
                deviceControledByAnotherPS3 = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.DEVICE_CONTROLED_BY_ANOTHER_PS3);
                deviceControledByPS3 = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.DEVICE_CONTROLED_BY_PS3);
                localModeForced = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.LOCAL_MODE_FORCED);
                readyForGatingRequest = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.READY_FOR_GATING_REQUEST);
                notReadyForGatingRequest_DisableVolta = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.DISABLE_VOLTA);
                notReadyForGatingRequest_DCStop = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.DC_STOP);
                notReadyForGatingRequest_FastStop = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.FAST_STOP);
                notReadyForGatingRequest_PowerRemoval = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.POWER_REMOVAL);
                velocity = (Int16Attribute)this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.VELOCITY);
                localStop = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.LOCAL_STOP);
                forcedLocal = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.FORCED_LOCAL);
                forceRun = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.FORCE_RUN);
                // Reads the FORCE_RUN path, so autotuneRunning holds the same attribute as
                // forceRun.
                autotuneRunning = this.systemDevice.extraDataParametersManager.GetAttribute(CheckIsServiceAuthorized.FORCE_RUN);

                // Resolved last, so DisplayFirstActivationDangerScreen sees it on the first call
                // only after this block has run once.
                _isFirstActivationWarning = this.systemDevice.extraDataParametersManager.GetAttribute(IS_FIRST_ACTIVATION_WARNING);
            }

            // DoExecute ignores this return value; it calls BeforeExecute only for the lookups.
            return base.BeforeExecute();
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays ServiceAccepted when arguments are null, empty, do not start with a string, or
            // name an unregistered service.
            ServiceResult isServiceAuthorized = ServiceResult.ServiceAccepted;

            // Ensures the attribute lookups have run even when the caller skipped BeforeExecute.
            BeforeExecute();
            
            // Expects arguments as { serviceId, object[] serviceArgs }; anything else, or an id no
            // services manager registers, is accepted without checks.
            if (arguments != null && arguments.Length > 0 && arguments[0] is string)
            {
                var serviceId = (string)arguments[0];
                // Stays null when only the service id is passed, so rules and custom delegates
                // receive null arguments in that case.
                object[] argumentsList = null;
                if (arguments.Length > 1)
                {
                    // Throws InvalidCastException if the second argument is not an object array.
                    argumentsList = (object[])arguments[1];
                }
                // An id counts as registered if any one of three checks finds it: synchronous
                // overall, synchronous for this device, or asynchronous; an empty id is accepted
                // without checks.
                if (!string.IsNullOrEmpty(serviceId) && (kernel.ServicesManager.SynchronousServiceRegistered(serviceId) || kernel.ServicesManager.SynchronousServiceRegistered(serviceId, this.systemDevice) || kernel.ServicesManager.AsynchronousServiceRegistered(serviceId)))
                {
                    // A custom delegate fully replaces IsAuthorizedService for its id, including
                    // the popups and notifications.
                    isServiceAuthorized = this.authorizationsServicesTable.ContainsKey(serviceId)
                        ? this.authorizationsServicesTable[serviceId](serviceId, argumentsList)
                        : IsAuthorizedService(serviceId, argumentsList);
                }
            }

            // First element always true; the decision is carried in the second element.
            return new object[] { true, isServiceAuthorized };
        }

        /// <summary>
        /// The delegate is called as (serviceId, argumentsList) and must return a ServiceResult;
        /// registering it before the first DoExecute for that id makes it apply from the start.
        /// </summary>
        protected void AddCustomizedServiceAutorization(string serviceId, AddCustomizedServiceAutorization addCustomizedServiceAuthorization)
        {
            // The first registration for an id wins; later ones are ignored silently.
            if (!this.authorizationsServicesTable.ContainsKey(serviceId))
            {
                this.authorizationsServicesTable.Add(serviceId, addCustomizedServiceAuthorization);
            }
        }

        /// <summary>
        /// Returns ServiceAccepted, ServiceCancelled or ServiceRejected; overrides can add ids and
        /// call base for the rest.
        /// </summary>
        protected virtual ServiceResult IsAuthorizedService(string serviceId, object[] serviceArgs)
        {
            ServiceResult isServiceAuthorized = ServiceResult.ServiceAccepted;

            switch (serviceId)
            {
                case "Disconnect":
                    // Throws if the connection status attribute was not found, despite the null
                    // check further down.
                    if (this.connectedAtt.AsString() == "ONLINE")
                    {
                        // Either panel being active is enough; for example, command panel false
                        // and control panel true still refuses.
                        if (this.isCommandPanelActive.AsBoolean() || this.isControlPanelActive.AsBoolean())
                        {
                            this.systemDevice.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.Exclamation, MsgStyle.Ok, MsgBt.Ok, Resources.DISCONNECT_REFUSED_DURING_COMMAND_ACTIVE_TITLE), new List<string> { Resources.DISCONNECT_REFUSED_DURING_COMMAND_ACTIVE_MESSAGE });
                            // Evaluated right after the dialog, so it yields Cancelled unless the
                            // status left ONLINE while the dialog was open.
                            isServiceAuthorized = this.connectedAtt.AsString() != "ONLINE" ? ServiceResult.ServiceAccepted : ServiceResult.ServiceCancelled;
                        }
                    }
                    else
                    {
                        // Explicitly accepted when not ONLINE, so the scope check below finds the
                        // status not ONLINE and does nothing.
                        isServiceAuthorized = ServiceResult.ServiceAccepted;
                    }
                    // The scope check only runs when the panel check did not already refuse.
                    if (isServiceAuthorized == ServiceResult.ServiceAccepted)
                    {
                        // Re-reads the status because the panel dialog may have been open long
                        // enough for it to change.
                        if (this.connectedAtt != null && this.connectedAtt.AsString() == "ONLINE")
                        {
                            // Disconnecting is rejected while the scope is TRIGGERING or READY,
                            // that is, during an acquisition.
                            if (this.scopeState != null && (scopeState.AsString() == "TRIGGERING" || scopeState.AsString() == "READY"))
                            {
                                this.systemDevice.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.Question, MsgStyle.Ok, MsgBt.Ok, Resources.DISCONNECT_REFUSED_DURING_SCOPE_ACQUISITION_TITLE), new List<string> { Resources.DISCONNECT_REFUSED_DURING_SCOPE_ACQUISITION_MESSAGE });
                                // Rejected, unlike the panel refusal above, which yields
                                // Cancelled.
                                isServiceAuthorized = ServiceResult.ServiceRejected;
                            }
                        }
                    }
                    break;
                case "Connect":
                    // Refusing Connect sends no notification and always yields Rejected, whatever
                    // the PS3FDT mode.
                    isServiceAuthorized = DisplayFirstActivationDangerScreen(serviceId) ? ServiceResult.ServiceAccepted : ServiceResult.ServiceRejected;
                    break;
                case "Upload":
                case "Download":
                    if (DisplayFirstActivationDangerScreen(serviceId))
                    {
                        isServiceAuthorized = ServiceResult.ServiceAccepted;
                    }
                    else
                    {
                        // Emits the finished event before returning, so listeners waiting on the
                        // transfer are released even though it never started.
                        NotifyUploadOrDownloadCancelled(serviceId, serviceArgs);
                        // Cancelled under PS3FDT, Rejected otherwise, matching the success flag
                        // sent in the notification.
                        isServiceAuthorized = this.systemDevice.IsPS3FDT() ? ServiceResult.ServiceCancelled : ServiceResult.ServiceRejected;
                    }
                    break;
                default:
                    // Any other registered id passes without checks here.
                    isServiceAuthorized = ServiceResult.ServiceAccepted;
                    break;
            }
            return isServiceAuthorized;
        }

        /// <summary>
        /// Returns true when the request may go ahead. The popup is skipped when the warning
        /// attribute exists, after an earlier acceptance, for other service ids, and in
        /// DOWNLOAD_COMPARE mode.
        /// </summary>
        protected bool DisplayFirstActivationDangerScreen(string serviceId)
        {
            // Starts refused, so an unexpected service id falls through and returns false.
            var isAccepted = false;
            // The mere presence of the attribute accepts without a popup; its value is not read.
            if (this._isFirstActivationWarning != null)
            {
                isAccepted = true;
            }
            else
            {
                // True until the user accepts the popup once; afterwards every call returns true
                // without asking.
                if (this.isFirstWarning)
                {
                    // Other ids never reach the popup and return false.
                    if (serviceId == "Upload" || serviceId == "Download" || serviceId == "Connect")
                    {
                        // Accepting through compare mode leaves isFirstWarning set, so the popup
                        // still appears on a later request outside compare mode.
                        if (compareModeAtt != null && "DOWNLOAD_COMPARE".Equals(compareModeAtt.AsString()))
                        {
                            isAccepted = true;
                        }
                        else
                        {
                            // The first element of the returned array is the user's answer; the
                            // popup is shown once per call until accepted.
                            object[] result = this.systemDevice.functionManager.DisplayComplexDialogBoxNoBorder("SafetyPopup.FirstActivationDangerScreen");
                            // Only a first result of 1 accepts; a null result or any other value
                            // refuses and shows the popup again next time.
                            if (result != null && (int)result[0] == 1)
                            {
                                // Sets isAccepted before clearing the flag; both must happen, or
                                // the next request would show the popup again.
                                isAccepted = true;

                                // First warning is accepted, set the first warning done to true for this session
                                this.isFirstWarning = false;
                            }
                        }
                    }
                }
                else
                {
                    // Reached after an earlier acceptance, for any service id.
                    isAccepted = true;
                }
            }
            // For example, with no warning attribute, isFirstWarning true, compare mode NORMAL and
            // a popup result of {0}, Upload returns false and the flag stays true.
            return isAccepted;
        }

        /// <summary>
        /// Builds a small XML notification and raises OnUploadFinished or OnDownloadFinished, so a
        /// refused transfer ends the way a finished one does.
        /// </summary>
        protected void NotifyUploadOrDownloadCancelled(string serviced, object[] serviceArgs)
        {
            // Requires serviceArgs with the invoke id as a string at index 0; null or empty
            // arguments throw.
            string invokeId = (string)serviceArgs[0];

            string notficationName;
            string eventName;

            StringBuilder strb = new StringBuilder();

            // The writer appends into strb, which is read as the event payload once the buffer is
            // closed.
            XmlWriter writer = Tools.Xml.Writing.CreateXmlWriter(true, true, strb);

            // Chooses the element and event names; they must match what the listeners of each
            // transfer expect.
            if (serviced == "Upload")
            {
                notficationName = "UploadFinished";
                eventName = "OnUploadFinished";
            }
            else if (serviced == "Download")
            {
                notficationName = "DownloadFinished";
                eventName = "OnDownloadFinished";
            }
            else
            {
                // Only Upload and Download have a finished notification.
                throw new Exception("CheckIsServiceAuthorized notification unknown");
            }

            // Starts the buffer with the notification name as element name and no extra
            // attributes.
            Tools.Xml.Writing.StartBuffer(writer, notficationName, null, new KeyValuePair<String, String>[0]);
            // Carries the caller's invoke id so the listener can match this notification to its
            // pending request.
            writer.WriteAttributeString("invokeId", invokeId);
            if (systemDevice.IsPS3FDT())
            {
                // Under PS3FDT the cancelled transfer is reported as failed; otherwise it is
                // reported as finished successfully.
                writer.WriteAttributeString("success", false.ToString());
            }
            else
            {
                // bool.ToString gives "True", so non-PS3FDT listeners receive success="True".
                writer.WriteAttributeString("success", true.ToString());
            }
            // Must close before strb is read, or the payload would be incomplete.
            Tools.Xml.Writing.CloseBuffer(writer);

            ((IArchitectureElement)systemDevice).Kernel.ServicesManager.NotifyEvent(eventName, strb.ToString());
        }

        #endregion
    }
}
