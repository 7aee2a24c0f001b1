/*
 * Decides, before each of a fixed set of device services runs, whether it may run, by registering
 * one check method per service id with the base CheckIsServiceAuthorized. Each check reads
 * inherited state flags (synchro mode, control panel, motor running, current injection, local mode
 * forcing) plus extra-data attributes such as connection status and the HMIS parameter. It then
 * returns AuthorizeService or MakeServiceUnauthorized. Many refusals also open a dialog through
 * the system device's function manager. Registration happens in the constructor. The connect check
 * and the motor-status check reset the inactivate-safety-dialog parameter before deciding.
 */
using ArchitectureLayer.Services;
using CommonDtmServices.Properties;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections.Generic;
using System.Globalization;
using ArchitectureLayer.Architecture;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmServices
{
    /// <summary>
    /// Device service authorization manager.
    /// </summary>
    public class BaseServiceAuthorization : CheckIsServiceAuthorized, IAsynchronousServiceLauncher
    {
        #region Constants
        /// <summary>
        /// Attribute behind the IsCommandInactivateSafetyDialogShown parameter. It stays null when
        /// systemDevice is null, when the lookup finds no attribute or when the lookup throws;
        /// writes through SetInactivateSafetyDialogShownParam are then skipped.
        /// </summary>
        protected IAttribute IsCommandInactiveSafetyDialogShownAttribute;

        /// <summary>
        /// Extra-data element path in MDL#/CFG#/PRM#/ATB# segments, resolved only once, in the
        /// constructor.
        /// </summary>
        private const string IsInactivateSafetyDialogShown = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#WarningStates|PRM#IsCommandInactivateSafetyDialogShown|ATB#value";

        /// <summary>
        /// Read on every call to GetConnexionStatus; only the exact value ONLINE counts as
        /// connected.
        /// </summary>
        private const string connexionAttribute =
            "MDL#Environment|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        /// <summary>
        /// Service ids in this group are fixed; those in the next group are virtual, so a derived
        /// class can attach the same checks to its own ids.
        /// </summary>
        private const string RestoreConfigurationService = "RestoreConfigurationService";
        private const string ChangeUserService = "ChangeUserService";
        private const string SetSecurityChannelPolicyService = "SetSecurityChannelPolicyService";
        private const string RestoreSecurityConfigurationService = "RestoreSecurityConfigurationService";
        private const string RestoreBackupFileService = "RestoreBackupFileService";
        private const string DisplayCustomTabService = "DisplayCustomTabService";
        private const string ChangeVisibilityOfTab = "DeviceView.TabsPanel.ChangeVisibilityOfTab";

        /// <summary>
        /// These overrides are read during base construction by
        /// RegisterCustomizedServiceAuthorization. They must therefore not depend on fields set in
        /// a derived constructor body, which has not run yet.
        /// </summary>
        protected virtual string ConnectCommandService => "ConnectCommandService";
        protected virtual string DisconnectCommandService => "DisconnectCommandService";
        protected virtual string DriveRebootService => "CommonDeviceRebootService";
        protected virtual string ExecuteFactorySettingService => "ExecuteFactorySettingService";
        protected virtual string SaveConfigurationService => "SaveConfigurationService";

        #endregion

        /// <summary>
        /// Looks up the dialog attribute first, then registers all handlers. Each check runs only
        /// later, when the base class invokes it for its service id.
        /// </summary>
        public BaseServiceAuthorization(IArchitectureElement serviceOwner)
            : base(serviceOwner)
        {
            try
            {
                // Failures while looking up the dialog attribute are swallowed; the
                // authorizations are registered regardless.
                IsCommandInactiveSafetyDialogShownAttribute = systemDevice?.ExtraDataParametersManager.GetElement(IsInactivateSafetyDialogShown) as IAttribute;
            }
            catch (Exception ex)
            {
            }
            RegisterCustomizedServiceAuthorization();
        }

        /// <summary>
        /// Required by IAsynchronousServiceLauncher; completion notifications are ignored.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {

        }

        //---------------------------------------------------------------------
        //Private Methods
        //---------------------------------------------------------------------
        #region Private Methods
        /// <summary>
        /// Set value of parameter for IsCommandInactivateSafetyDialogShown
        /// </summary>
        /// <param name="isDialogShown">status to be set </param>
        private void SetInactivateSafetyDialogShownParam(bool isDialogShown)
        {
            // With a null attribute the null-conditional call does nothing, so callers need not
            // check it.
            IsCommandInactiveSafetyDialogShownAttribute?.ChangeFrom(this, isDialogShown, true);
        }

        /// <summary>
        /// Register the service authorization which should be executed at service level itself.
        /// </summary>
        private void RegisterCustomizedServiceAuthorization()
        {
            // Each id maps to one check, but one check can serve several ids: CheckBeforeRestore
            // covers both restore services and CheckBeforeServiceTabAdd_Remove covers both tab
            // services.
            AddCustomizedServiceAutorization(ConnectCommandService, CommandActiveStateAuthorization);
            AddCustomizedServiceAutorization(DisconnectCommandService, CommandDeActiveStateAuthorization);
            AddCustomizedServiceAutorization(DriveRebootService, CommandDeviceRebootAuthorization);
            AddCustomizedServiceAutorization(ExecuteFactorySettingService, GetServiceAuthorizationStatus);
            AddCustomizedServiceAutorization("SaveConfigurationService", GetServiceAuthorizationStatus);
            AddCustomizedServiceAutorization(RestoreConfigurationService, GetServiceAuthorizationStatusForRestoreConfiguration);
            AddCustomizedServiceAutorization(ChangeUserService, CheckBeforeChangeUser);
            AddCustomizedServiceAutorization(SetSecurityChannelPolicyService, CheckBeforeSetSecurityPolicy);
            AddCustomizedServiceAutorization(RestoreSecurityConfigurationService, CheckBeforeRestore);
            AddCustomizedServiceAutorization(RestoreBackupFileService, CheckBeforeRestore);
            AddCustomizedServiceAutorization(DisplayCustomTabService, CheckBeforeServiceTabAdd_Remove);
            AddCustomizedServiceAutorization(ChangeVisibilityOfTab, CheckBeforeServiceTabAdd_Remove);
        }

        /// <summary>
        /// Checks before Service Tab Add and Remove
        /// </summary>
        /// <param name="serviceId">Deploy editor command id.</param>
        /// <param name="serviceArgs">service Args</param>
        /// <returns></returns>
        private ServiceResult CheckBeforeServiceTabAdd_Remove(string serviceId, object[] serviceArgs)
        {
            // Defaults to unauthorized, so an exception while reading state refuses the tab
            // change. Only one case refuses: control panel active and connection ONLINE. For
            // example, panel active while offline authorizes, and panel inactive authorizes
            // whatever the connection.
            var result = ServiceResult.MakeServiceUnauthorized;
            try
            {
                if (isControlPanelActive.AsBoolean() == true)
                {
                    if (GetConnexionStatus())
                    {
                        // The warning is shown, and the result keeps its unauthorized default.
                        ShowUnauthorizedMessageBox(MsgIco.Warning, Resources.Warning_Title, new List<string> { Resources.UnauthorizedMessage });
                    }
                    else
                    {
                        result = ServiceResult.AuthorizeService;
                    }
                }
                else
                {
                    result = ServiceResult.AuthorizeService;
                }
            }
            catch (Exception ex)
            {
            }
            return result;
        }

        /// <summary>
        /// To GetHmisStatus
        /// </summary>
        /// <returns> boolean value </returns>
        private bool GetHmisStatus()
        {
            bool hmisStatus = false;
            // The element id is built from the kernel domain id; if no parameter model is found,
            // the status stays false.
            ParametersManagerBrick model = kernel.ElementsProvider.GetElement<ParametersManagerBrick>($"{kernel.DomainId}#DEV#Drive#DeviceModule.CD.ParameterModel");
            if (model != null)
            {
                string value = null;
                // A missing model, configuration, parameter or attribute yields a null value,
                // which matches no case and leaves false.
                var hmispara = model.GetModel("DeviceParameters")?.GetConfiguration("RAM")?.GetParameter("HMIS");
                value = hmispara?.GetAttribute("Value")?.AsString();
                // Only these four exact codes return true; any other value, including FLU (tested
                // by IsMotorInFlux), gives false.
                switch (value)
                {
                    case "ACC":
                    case "RUN":
                    case "CLI":
                    case "DEC":
                        hmisStatus = true;
                        break;
                }
            }
            return hmisStatus;
        }

        /// <summary>
        /// Show ShowUnauthorizedMessageBox
        /// </summary>
        /// <param name="icon">icon</param>
        /// <param name="headerText">headerText</param>
        /// <param name="messageStatements">messageStatements</param>
        private void ShowUnauthorizedMessageBox(MsgIco icon, string headerText, IList<string> messageStatements)
        {
            // Resources.Culture is switched to the UI culture for resource lookups made after this
            // point; a null culture leaves the previous one.
            CultureInfo culture = kernel.ServicesManager.GetUICulture();
            if (culture != null)
            {
                Resources.Culture = culture;
            }
            MsgConf configuration = new MsgConf(icon, MsgStyle.OK, MsgBt.OK, headerText);
            // The statements are copied into a new list before being passed to the dialog.
            systemDevice.functionManager.DisplayMessageDialogBox(configuration, new List<string>(messageStatements));
        }

        /// <summary>
        /// To IsMotorInFlux
        /// </summary>
        /// <returns>boolean value</returns>
        private bool IsMotorInFlux()
        {
            bool isMotorFlux = false;
            // Reads the same RAM HMIS parameter as GetHmisStatus but tests for the single value
            // FLU. The null-conditionals make a missing kernel or provider give false.
            ParametersManagerBrick model =
                kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>($"{kernel.DomainId}#DEV#Drive#DeviceModule.CD.ParameterModel");
            if (model != null)
            {
                var parameter = model.GetModel("DeviceParameters")?.GetConfiguration("RAM")?.GetParameter("HMIS");
                if (parameter != null && parameter.GetAttribute("Value") != null)
                {
                    // String Equals is ordinal and case-sensitive, so only exactly FLU returns
                    // true.
                    isMotorFlux = parameter.GetAttribute("Value").AsString().Equals("FLU");
                  }
            }
            return isMotorFlux;
        }

        /// <summary>
        /// Check for Block mode For Restore Configuration.
        /// </summary>
        /// <returns>Service Result</returns>
        private ServiceResult CheckForBlockModeForRestoreConfiguration()
        {
            ServiceResult serviceResult = ServiceResult.MakeServiceUnauthorized;
            // Both attributes come from the extra-data manager; if either is missing, the check
            // authorizes.
            IAttribute forcedBlockedModeParameter = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DtmMode");
            IAttribute deviceModifiedParameter = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEditing");

            // Refuses only when DtmMode is exactly BLOCKED_MODE and IsEditing is true. For
            // example, BLOCKED_MODE with IsEditing false authorizes.
            if (forcedBlockedModeParameter != null && deviceModifiedParameter != null && forcedBlockedModeParameter.AsString().Equals("BLOCKED_MODE") && deviceModifiedParameter.AsBoolean())
            {
                // Without a function manager the refusal still applies, just without the error
                // dialog.
                if (systemDevice.functionManager != null)
                {

                    MsgConf configuration = new MsgConf(MsgIco.Error, MsgStyle.OK, MsgBt.OK, Resources.MESSAGE_RESTORE_CONFIRMATION_TITLE);
                    List<string> statement = new List<string> { Resources.RESTORE_CONFIG_APPLY_MODIFICATION_CHANGES };
                    systemDevice.functionManager.DisplayMessageDialogBox(configuration, statement);
                }
                serviceResult = ServiceResult.MakeServiceUnauthorized;
            }
            else
            {
                serviceResult = ServiceResult.AuthorizeService;
            }
            return serviceResult;
        }

        /// <summary>
        /// Get ConnexionStatus.
        /// </summary>
        /// <returns>True when the device is online</returns>
        private bool GetConnexionStatus()
        {
            // A missing attribute gives null here.
            var connectionValue = systemDevice.ExtraDataParametersManager.GetAttribute(connexionAttribute)?.AsString();
            // This resolves to the static object.Equals, which accepts null and compares strings
            // by value, case-sensitively; null or any other value returns false.
            if (System.Linq.Enumerable.Equals(connectionValue, "ONLINE"))
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Disconnecting is always authorized here; a derived class can override this to add
        /// conditions.
        /// </summary>
        protected virtual ServiceResult CommandDeActiveStateAuthorization(string serviceId, object[] serviceArgs)
        {
            return ServiceResult.AuthorizeService;
        }

        /// <summary>
        /// The starting value is authorize, so an exception raised before the state test returns
        /// authorized. Out of synchro mode the command is authorized without a dialog.
        /// </summary>
        protected virtual ServiceResult CommandActiveStateAuthorization(string serviceId, object[] serviceArgs)
        {
            var serviceResult = ServiceResult.AuthorizeService;
            try
            {
                // The safety-dialog flag is cleared on every connect check, whatever the outcome.
                SetInactivateSafetyDialogShownParam(false);
                if (systemDevice != null && systemDevice.IsInSynchroMode == true)
                {
                    // Only motor running or local mode forced refuse here; the control panel and
                    // current injection are not checked.
                    if (motorRunning.AsBoolean() == true ||  localModeForced.AsBoolean() == true)
                    {
                        serviceResult = ServiceResult.MakeServiceUnauthorized;
                    }
                    // Called for both outcomes; it opens the dialog only when the result is not
                    // authorize.
                    ShowCommandUnauthorizedMessageBox(serviceResult);
                }
                else
                {
                    serviceResult = ServiceResult.AuthorizeService;
                }
            }
            catch (Exception ex)
            {

            }
            return serviceResult;
        }

        /// <summary>
        /// Opens the complex dialog registered as CommandActiveUnauthorizedMessageBox, passing the
        /// statement list as its single argument; an authorized result shows nothing.
        /// </summary>
        protected void ShowCommandUnauthorizedMessageBox(ServiceResult serviceResult)
        {
            if (serviceResult != ServiceResult.AuthorizeService)
            {
                IList<string> messageStatements = new List<string> { Resources.Label_Attention, Resources.ConnectCommandUnAuthorized };
                systemDevice.functionManager.DisplayComplexDialogBox("CommandActiveUnauthorizedMessageBox", new object[] { messageStatements });
            }
        }
        /// <summary>
        /// Automatically called before the DeviceReboot service.
        /// Service only authorized when the device is synchronized, the control panel is inactive and the motor is neither running nor injecting current.
        /// </summary>
        /// <param name="serviceId"></param>
        /// <param name="serviceArgs"></param>
        /// <returns></returns>
        protected virtual ServiceResult CommandDeviceRebootAuthorization(string serviceId, object[] serviceArgs)
        {
            ServiceResult serviceResult = ServiceResult.MakeServiceUnauthorized;
            try
            {
                // Out of synchro mode the reboot is refused silently; the dialog appears only when
                // synchronized but busy. An exception also leaves it refused.
                if (systemDevice.IsInSynchroMode)
                {
                    if ((isControlPanelActive.AsBoolean()) || (motorRunning.AsBoolean()) || (currentInjection.AsBoolean()))
                    {

                        ShowUnauthorizedMessageBox(MsgIco.Error, Resources.OperationUnauthorized,
                                 new List<string> {Resources.OperationUnauthorizedStmt});
                    }
                    else
                    {
                        serviceResult = ServiceResult.AuthorizeService;
                    }
                }
                else
                {
                    serviceResult = ServiceResult.MakeServiceUnauthorized;
                }
            }
            catch (Exception ex)
            {
            }
            return serviceResult;
        }

        /// <summary>
        /// Refused when not synchronized, or when the control panel is active or current is
        /// injected. Unlike the reboot check, a running motor alone does not refuse a user change.
        /// </summary>
        protected virtual ServiceResult CheckBeforeChangeUser(string serviceId, object[] serviceArgs)
        {
            var serviceResult = ServiceResult.MakeServiceUnauthorized;
            try
            {
                if (systemDevice.IsInSynchroMode)
                {
                    if (isControlPanelActive.AsBoolean() || 
                        currentInjection.AsBoolean())
                    {
                        ShowUnauthorizedMessageBox(MsgIco.Warning, Resources.ChangeUser, new List<string> { Resources.DISCONNECT_REFUSED_DURING_COMMAND_ACTIVE_MESSAGE });
                    }
                    else
                    {
                        serviceResult =  ServiceResult.AuthorizeService;
                    }
                }
                else
                {
                    serviceResult = ServiceResult.MakeServiceUnauthorized;
                }
            }
            catch (Exception ex)
            {
            }
            return serviceResult;
        }

        /// <summary>
        /// Shared by factory settings and save configuration, and used as the first stage of
        /// restore configuration. It clears the safety-dialog flag, then delegates to
        /// IsMotorStatusOkToAllowOperation, which shows its own dialog on refusal.
        /// </summary>
        protected virtual ServiceResult GetServiceAuthorizationStatus(string serviceId, object[] serviceArgs)
        {
            ServiceResult serviceResult = ServiceResult.MakeServiceUnauthorized;
            try
            {
                SetInactivateSafetyDialogShownParam(false);
                // An exception leaves the result unauthorized, since the default is unauthorize.
                serviceResult = IsMotorStatusOkToAllowOperation() ? ServiceResult.AuthorizeService : ServiceResult.MakeServiceUnauthorized;
            }
            catch (Exception)
            {
            }
            return serviceResult;
        }

        /// <summary>
        /// Authorizes unless synchronized and one of these holds: motor running, current injection,
        /// autotune running, local mode forced, HMIS equal to FLU, or HMIS in one of the four
        /// active codes. It has no try block, so exceptions reach the caller.
        /// </summary>
        protected virtual ServiceResult ChecksGatingOnStates(string serviceId, object[] serviceArgs)
        {
            var serviceResult = ServiceResult.AuthorizeService;
            if (systemDevice.IsInSynchroMode)
            {
                // Both helpers read the same HMIS parameter, one for FLU and one for the four
                // active codes, so together they refuse on five values.
                bool isMotorInFlux = IsMotorInFlux();
                bool getHmisStateStatus = GetHmisStatus();
                if (motorRunning.AsBoolean() == true ||
                    currentInjection.AsBoolean() == true ||
                    autotuneRunning.AsBoolean() == true || 
                    localModeForced.AsBoolean()==true ||
                    isMotorInFlux ||
                    getHmisStateStatus)
                {
                    serviceResult = ServiceResult.MakeServiceUnauthorized;
                    ShowUnauthorizedMessageBox(MsgIco.Error, Resources.OperationUnauthorized,
                                new List<string> {Resources.OperationUnauthorizedStmt});
                }
            }
            else
            {
                serviceResult = ServiceResult.AuthorizeService;
            }
            return serviceResult;
        }

        /// <summary>
        /// Offline refuses without a dialog. Online, the order of tests picks the message. Panel
        /// active or current injected shows UnauthorizedMessage, even if the motor is also running.
        /// A running motor alone shows the OperationUnauthorized text as the body.
        /// </summary>
        protected virtual ServiceResult CheckBeforeSetSecurityPolicy(string serviceId, object[] serviceArgs)
        {
            var serviceResult = ServiceResult.MakeServiceUnauthorized;
            try
            {
                if (GetConnexionStatus())
                {
                    if ((isControlPanelActive.AsBoolean()) || (currentInjection.AsBoolean()))
                    {
                            ShowUnauthorizedMessageBox(MsgIco.Warning, Resources.Warning_Title,
                            new List<string> {Resources.UnauthorizedMessage});
                    }
                    else if (motorRunning.AsBoolean())
                    {
                        ShowUnauthorizedMessageBox(MsgIco.Warning, Resources.Warning_Title,
                            new List<string> { Resources.OperationUnauthorized });
                    }
                    else
                    {
                        serviceResult = ServiceResult.AuthorizeService;
                    }
                }
                else
                {
                    serviceResult = ServiceResult.MakeServiceUnauthorized;
                }
            }
            catch (Exception ex)
            {
            }
            return serviceResult;
        }

        /// <summary>
        /// Offline refuses silently. Online, the order of tests picks the message. A running motor
        /// with the panel inactive gives OperationUnauthorizedStmt. An active panel, even with the
        /// motor running, or current injection gives UnauthorizedMessage. Otherwise the restore is
        /// authorized.
        /// </summary>
        protected virtual ServiceResult CheckBeforeRestore(string serviceId, object[] serviceArgs)
        {
            var serviceResult = ServiceResult.MakeServiceUnauthorized;
            try
            {
                if (GetConnexionStatus())
                {
                    if (motorRunning.AsBoolean() && !isControlPanelActive.AsBoolean())
                    {
                        ShowUnauthorizedMessageBox(MsgIco.Warning, Resources.OperationUnauthorized,
                            new List<string> { Resources.OperationUnauthorizedStmt });
                    }
                    else if ((isControlPanelActive.AsBoolean()) || (currentInjection.AsBoolean()))
                    {
                        ShowUnauthorizedMessageBox(MsgIco.Warning, Resources.OperationUnauthorized,
                            new List<string> { Resources.UnauthorizedMessage });
                    }
                    else
                    {
                        serviceResult = ServiceResult.AuthorizeService;
                    }
                }
                else
                {
                    serviceResult = ServiceResult.MakeServiceUnauthorized;
                }
            }
            catch (Exception ex)
            {
            }
            return serviceResult;
        }

        /// <summary>
        /// Runs the motor-status check first and the blocked-mode check only if that passes, so at
        /// most one of their two dialogs is shown per call.
        /// </summary>
        protected virtual ServiceResult GetServiceAuthorizationStatusForRestoreConfiguration(string serviceId, object[] serviceArgs)
        {
            var serviceResult = ServiceResult.AuthorizeService;
            try
            {
                    serviceResult = GetServiceAuthorizationStatus(serviceId, serviceArgs);
                    if (serviceResult == ServiceResult.AuthorizeService)
                    {
                        // When device is in "Blocked mode" and there is config change then below method will return Make Service Un-Authorized
                        serviceResult = CheckForBlockModeForRestoreConfiguration(); 
                    }
            }
            catch (Exception ex)
            {
            }
            return serviceResult;
        }

        /// <summary>
        /// Returns true to allow. Out of synchro mode it always allows. When synchronized, motor
        /// running, current injection, local mode forced or an active HMIS code make it return
        /// false and show the error dialog. Autotune and FLU are not checked here, unlike
        /// ChecksGatingOnStates.
        /// </summary>
        private bool IsMotorStatusOkToAllowOperation()
        {
            bool allServiceToBeBlocked = true;
            if (systemDevice.IsInSynchroMode)
            {
                if (motorRunning.AsBoolean() == true ||
                currentInjection.AsBoolean() == true ||
                localModeForced.AsBoolean() == true ||
                GetHmisStatus() == true)
                {
                    allServiceToBeBlocked = false;

                    ShowUnauthorizedMessageBox(MsgIco.Error, Resources.OperationUnauthorized,
                               new List<string> { Resources.OperationUnauthorizedStmt });
                }
            }
            return allServiceToBeBlocked;
        }
    }
}
