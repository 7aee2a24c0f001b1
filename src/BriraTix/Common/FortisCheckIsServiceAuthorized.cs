/*
 * Decides, for each named service, whether it may run: AUTHORIZED, DENY or CANCEL, based on live
 * drive state, and often shows a modal message when the answer is not AUTHORIZED. Most checks
 * first test systemDevice.IsInSynchroMode. They then combine state flags inherited from the base
 * class (motorRunning, currentInjection, autotuneRunning and others) with drive parameters read
 * from the RAM configuration of the device parameter model. That model is found lazily: the
 * _provider brick, then _ramConf, then each parameter is cached in a field on first use and shared
 * by all helpers, so whichever helper runs first fills them for the rest. The disconnect check can
 * also reset ADC through a device write, or start a disconnect itself whose completion callback is
 * ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using DriveTransportServices.DriveTransportTypes;
using BriraTix.ImportExport;
using BriraTix.Properties;
using GUIDeviceLibrary.SafetyPopup;
using GUILibraryInterfaces.DialogBox;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace BriraTix.Common
{
    /// <summary>
    /// Implements IAsynchronousServiceLauncher so that Disconnect can pass this object as the
    /// launcher of the asynchronous Disconnect service.
    /// </summary>
    public class FortisCheckIsServiceAuthorized : CheckIsServiceAuthorized, IAsynchronousServiceLauncher
    {
        #region Attributes

        /// <summary>
        /// Resolved once in the constructor from a fixed element path.
        /// </summary>
        private readonly FunctionsManagerBrick functionManager;
        readonly SafetyMessages _safetyMsgs = new SafetyMessages();
        /// <summary>
        /// Scratch map from parameter address to write arguments. UpdateDevice fills it and clears
        /// it in its finally block, so each write starts from an empty map. Adding an address that
        /// is already present throws, and UpdateDevice's catch absorbs that.
        /// </summary>
        private Dictionary<ushort, WriteParamArgs> _writeParams = new Dictionary<ushort, WriteParamArgs>();
        /// <summary>
        /// _provider and _ramConf are looked up by whichever helper runs first and are kept for the
        /// life of this object. _ramConf is only fetched once _provider is non-null.
        /// </summary>
        private ParametersManagerBrick _provider;
        private IConfiguration _ramConf;
        /// <summary>
        /// Parameter handles are cached after their first lookup. The tests are for null, so a
        /// lookup that found nothing is repeated on the next call.
        /// </summary>
        private IParameter _adcParameter;
        private IParameter _fluParameter;
        private IParameter tctParameter;
        /// <summary>
        /// Cached only once the lookup returns an attribute; until then IsMotorInForceLocal queries
        /// again on every call.
        /// </summary>
        private IAttribute stateLocalForcingActiveAtt;
        private IParameter hmisParameter;
        private IAttribute isDisconnectDueToFirmwareInconsistencyAtt;

        #endregion

        #region Constants
        /// <summary>
        /// {0} is replaced by kernel.DomainId to build the element path of the parameter model
        /// brick.
        /// </summary>
        private const string MODEL_PATH = "{0}#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string DEVICE_PARAMETERS = "DeviceParameters";
        private const string RAM_CONFIGURATION = "RAM";
        private const string DIALOG_CANCEL = "0";
        private const string FLU_PARAMETER_NAME = "FLU";
        private const string ADC_PARAMETER_NAME = "ADC";
        /// <summary>
        /// ADC value meaning continuous assignment; IsADCFLUAssignedToContinious compares the ADC
        /// value against it.
        /// </summary>
        private const string ADC_CONTINUOUS = "CT";
        private const string FLU_CONTINUOUS = "FCT";
        private const string TCT_PARAMETER_NAME = "TCT";
        /// <summary>
        /// TCT_VALUE_LEVEL and TCT_VALUE_PFO are the two TCT values that IsTCTSetToLevelOrPFO
        /// treats as true.
        /// </summary>
        private const string TCT_VALUE_LEVEL = "LEL";
        private const string HMIS_PARAMETER_NAME = "HMIS";
        /// <summary>
        /// NST and FST are HMIS values that IsMotorInNSTOrFST tests for; FLU_PARAMETER_NAME also
        /// doubles as the HMIS value tested by IsMotorInFlux.
        /// </summary>
        private const string NST_PARAMETER_NAME = "NST";
        private const string FST_PARAMETER_NAME = "FST";
        private const string TCT_VALUE_PFO = "PFO";
        private const string VALUE_ATTRIBUTE = "Value";
        /// <summary>
        /// Dialog identifiers passed as the first argument of DisplayComplexDialogBox.
        /// </summary>
        private const string COMMAND_ACTIVE_UNAUTHORIZED_MSG_BOX = "CommandActiveUnauthorizedMessageBox";
        private const string SERVICE_AUTHORIZATION_ATTENTION_MESSAGEBOX = "ServiceAuthorizationAttentionMessageBox";
        private FortisExportDtmDataService FortisExportDtmDataServiceObj;
        private const string IsInactivateSafetyDialogShown = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#WarningStates|PRM#IsCommandInactivateSafetyDialogShown|ATB#value";
        /// <summary>
        /// Attribute paths into ExtraDataParametersManager, with '|'-separated segments for model,
        /// nested configurations, parameter and attribute.
        /// </summary>
        private const string IS_DISCONNECT_DUE_TO_FIRMWARE_INCONSISTENCY_PATH = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#WarningStates|PRM#IsDisconnectDueToFirmwareInconsistency|ATB#value";
        private const string STATE_LOCAL_FORCING_ACTIVE = "MDL#Environment|CFG#ATVCommandState|PRM#State_LocalForcingActive|ATB#command.state";
        #endregion
        /// <summary>
        /// Binds each service id to the check the base class runs for it. Each id is registered
        /// once, but several ids share a check: eleven password, factory-setting, configuration and
        /// firmware services all go through ChecksGatingOnStates.
        /// </summary>
        public FortisCheckIsServiceAuthorized(IArchitectureElement serviceOwner)
            : base(serviceOwner)
        {
            // Uses systemDevice inside the constructor body, so it relies on that base member
            // being usable once the base constructor has run.
            functionManager = systemDevice.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>("FORTIS#FunctionModule#FunctionModule.DD.UserFunctions");
            AddCustomizedServiceAutorization("ConnectCommandService", CheckCommandActiveState);
            AddCustomizedServiceAutorization("DisconnectCommandService", CheckCommandDeActiveState);
            // Created at registration time so that SafetyConfigurationCheck can query the safety
            // module later without building a service object on each call.
            FortisExportDtmDataServiceObj = new FortisExportDtmDataService(serviceOwner);
            //Gating On State
            AddCustomizedServiceAutorization("ChangePasswordService", ChecksGatingOnStates);
            AddCustomizedServiceAutorization("CreatePasswordService", ChecksGatingOnStates);
            AddCustomizedServiceAutorization("RemovePasswordService", ChecksGatingOnStates);
            AddCustomizedServiceAutorization("TransferRightService", ChecksGatingOnStates);
            AddCustomizedServiceAutorization("CustomFactorySettingService", ChecksGatingOnStates);
            AddCustomizedServiceAutorization("ExecuteFactorySettingService", ChecksGatingOnStates);
            AddCustomizedServiceAutorization("ResetPresetSettingService", ChecksGatingOnStates);
            AddCustomizedServiceAutorization("FunctionPersonalisationId", ChecksGatingOnStates);
            AddCustomizedServiceAutorization("SaveConfigurationService", ChecksGatingOnStates);
            AddCustomizedServiceAutorization("RestoreConfigurationService", ChecksGatingOnStates);
            AddCustomizedServiceAutorization("FirmwareUpdateService", ChecksGatingOnStates);
            AddCustomizedServiceAutorization("DriveRebootService", RebootDeviceAutorization);
            AddCustomizedServiceAutorization("AutoTuneClearLauncher", AutotuneAutorization);
            AddCustomizedServiceAutorization("AutotuneLauncher", AutotuneLauncherAutorization);
            AddCustomizedServiceAutorization("AutotuneCommandService", AutotuneLauncherAutorization);
            AddCustomizedServiceAutorization("AutotuneClearCommandService", AutotuneAutorization);
            AddCustomizedServiceAutorization("MultiConfigurationService", MultiConfigAuthorization);
            AddCustomizedServiceAutorization("ExportGraphicalTerminalData", SafetyConfigurationCheck);
        }
        #region private methods

        /// <summary>
        /// Check for ConnectCommandService. In synchro mode it denies when the motor runs, an
        /// autotune runs, local mode is forced or ADC is continuous, and then shows the
        /// unauthorized dialog. Outside synchro mode it always authorizes.
        /// </summary>
        private ServiceResult CheckCommandActiveState(string serviceId, object[] serviceArgs)
        {
            ServiceResult serviceResult = ServiceResult.AUTHORIZED;
            IList<string> list = new List<string>();

            if (systemDevice.IsInSynchroMode)
            {
                // IsADCFLUAssignedToContinious comes last, so because of short-circuit evaluation
                // the parameter model is only loaded when the three flags are all false.
                if (motorRunning.AsBoolean() || autotuneRunning.AsBoolean() || localModeForced.AsBoolean() || IsADCFLUAssignedToContinious())
                {
                    serviceResult = ServiceResult.DENY;
                }
                if (serviceResult != ServiceResult.AUTHORIZED && _safetyMsgs != null)
                {
                    list.Add(Resources.Label_Attention);
                    list.Add(Resources.COMMAND_CONNECT_UNAUTHORIZED);
                    // Message lines, OK-only button style and title travel together in one object
                    // array.
                    systemDevice.functionManager.DisplayComplexDialogBox(COMMAND_ACTIVE_UNAUTHORIZED_MSG_BOX, new object[] { list, DialogBoxStyle.DBS_BUTTON_OK, Resources.COMMAND_MODE_TITLE });                   
                }
            }
            else
            {
                serviceResult = ServiceResult.AUTHORIZED;
            }
            return serviceResult;
        }
       
          /// <summary>
          /// Check for DisconnectCommandService. In synchro mode without local forcing, and with
          /// ADC continuous or HMIS at FLU, it warns. If there is no firmware-inconsistency
          /// disconnect and no protocol timeout, it returns CANCEL. Otherwise it returns AUTHORIZED
          /// after resetting ADC when current is injected. Example: ADC = CT, TCT = LEL, no timeout
          /// and no inconsistency gives the DCB dialog and CANCEL. The same with a timeout and
          /// current injection shows DCB_WILL_BE_DISABLED, resets ADC and returns AUTHORIZED.
          /// </summary>
          private ServiceResult CheckCommandDeActiveState(string serviceId, object[] serviceArgs)
        {
            ServiceResult serviceResult = ServiceResult.AUTHORIZED;
            IList<string> list = new List<string>();

            if (systemDevice.IsInSynchroMode)
            {
                // The local-forcing case is handled in the else branch below, where no dialog is
                // shown.
                if (IsMotorInForceLocal() == false)
                {
                    if (IsADCFLUAssignedToContinious() || IsMotorInFlux())
                    {
                        // Both TCT branches act the same, except that this branch adds
                        // FLU_WILL_BE_DISABLED when no current is injected but HMIS reads FLU.
                        if (IsTCTSetToLevelOrPFO())
                        {
                            //0- Do not show in DCB or in controle panel timeout, As the disconnect will fail
                            if ((IsCommandDisconnectDueToFirmwareInconsistency() == false) && (systemDevice.ProtocolManager.IsInTimeout() == false))
                            {
                                list.Add(Resources.Label_Attention);
                                list.Add(Resources.DRIVE_STATE_IN_DCB);
                                systemDevice.functionManager.DisplayComplexDialogBox(SERVICE_AUTHORIZATION_ATTENTION_MESSAGEBOX, new object[] { list, DialogBoxStyle.DBS_BUTTON_OK, Resources.COMMAND_MODE_TITLE });

                                // CANCEL rather than DENY is returned for this warning.
                                serviceResult = ServiceResult.CANCEL;
                            }
                            else
                            {
                                list.Add(Resources.ATTENTION_LABEL);
                                if (currentInjection.AsBoolean())
                                {
                                    list.Add(Resources.DCB_WILL_BE_DISABLED);
                                }
                                else if (IsMotorInFlux())
                                {
                                    list.Add(Resources.FLU_WILL_BE_DISABLED);
                                }
                                systemDevice.functionManager.DisplayComplexDialogBox(SERVICE_AUTHORIZATION_ATTENTION_MESSAGEBOX, new object[] { list, DialogBoxStyle.DBS_BUTTON_OK, Resources.COMMAND_MODE_TITLE });
                                // currentInjection is read again after the modal dialog returns,
                                // so the reset follows the flag's value at that moment, not when
                                // the message was built.
                                if (currentInjection.AsBoolean())
                                {
                                    // The boolean result is not used: the disconnect stays
                                    // AUTHORIZED whether or not the write succeeded.
                                    ResetADCToFactoryValue();
                                }
                            }

                        }
                        else
                        {

                            //0- Do not show in DCB or in controle panel timeout, As the disconnect will fail
                            if ((IsCommandDisconnectDueToFirmwareInconsistency() == false) && (systemDevice.ProtocolManager.IsInTimeout() == false))
                            {

                                list.Add(Resources.Label_Attention);
                                list.Add(Resources.DRIVE_STATE_IN_DCB);
                                systemDevice.functionManager.DisplayComplexDialogBox(SERVICE_AUTHORIZATION_ATTENTION_MESSAGEBOX,  new object[] { list, DialogBoxStyle.DBS_BUTTON_OK, Resources.COMMAND_MODE_TITLE });
                                serviceResult = ServiceResult.CANCEL;
                            }
                            else
                            {
                                list.Add(Resources.ATTENTION_LABEL);                              
                                if (currentInjection.AsBoolean())
                                {
                                    list.Add(Resources.DCB_WILL_BE_DISABLED);

                                }

                                systemDevice.functionManager.DisplayComplexDialogBox(SERVICE_AUTHORIZATION_ATTENTION_MESSAGEBOX, new object[] { list, DialogBoxStyle.DBS_BUTTON_OK, Resources.COMMAND_MODE_TITLE });
                                if (currentInjection.AsBoolean())
                                {
                                    ResetADCToFactoryValue();
                                }
                            }


                        }
                    }
                }
                else
                {
                    // With local forcing active and ADC continuous, this check starts the
                    // disconnect sequence itself and still returns AUTHORIZED.
                    if (IsADCFLUAssignedToContinious() )
                    {
                        Disconnect();
                    }
                }

            }
            else
            {
                serviceResult = ServiceResult.AUTHORIZED;
            }
            return serviceResult;
        }

        /// <summary>
        /// Shared check for password, factory-setting, configuration and firmware services. In
        /// synchro mode it denies if any running flag is set or HMIS is in a running state.
        /// RestoreConfigurationService gets an extra editing test afterwards.
        /// </summary>
        private ServiceResult ChecksGatingOnStates(string serviceId, object[] serviceArgs) 
        {
            ServiceResult serviceResult = ServiceResult.AUTHORIZED;
            if (systemDevice.IsInSynchroMode)
            {
                // Order matters here: GetHMISStatus does not load _ramConf itself, and
                // IsMotorInFlux, which does load it, always runs just before it in this chain.
                if (motorRunning.AsBoolean() || currentInjection.AsBoolean() || autotuneRunning.AsBoolean() || localModeForced.AsBoolean()|| IsMotorInFlux() || GetHMISStatus())
                {                                         
                    serviceResult = ServiceResult.DENY;
                }
                if (serviceResult != ServiceResult.AUTHORIZED)
                {
                    // Resources.Culture is switched to the UI culture before the resource strings
                    // are read, so the message is localized. A null culture leaves the previous
                    // setting in place.
                    CultureInfo culture = kernel.ServicesManager.GetUICulture();
                    if (culture != null)
                        Resources.Culture = culture;
                    systemDevice.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.MIC_INFORMATION, MsgStyle.MST_MODAL, MsgBt.MBT_OK, Resources.AUTHORIZED_OPERATION_HEADER), new List<string> { Resources.AUTHORIZED_OPERATION_TEXT }); 
                }
                
            }
            else
            {
                serviceResult = ServiceResult.AUTHORIZED;
            }
            // Runs after the state test and whatever the synchro mode. It can turn AUTHORIZED into
            // DENY, and when both tests deny, two message boxes are shown.
            if (serviceId == "RestoreConfigurationService")
            {
                IAttribute applicativeMode = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#ApplicativeStates|ATB#DtmMode");
                if (applicativeMode != null)
                {
                    string mode = applicativeMode.AsString();
                    IAttribute toRestoreFlag = systemDevice.ExtraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsEditing");
                    // Denies only when the mode is BLOCKED_MODE and IsEditing is true at the same
                    // time.
                    if (mode == "BLOCKED_MODE" && toRestoreFlag.AsBoolean())
                    {
                        // Without a function manager the message is skipped, but the DENY still
                        // stands.
                        if (systemDevice.functionManager != null)
                        {
                            MsgConf msgConf = new MsgConf(MsgIco.MIC_INFORMATION, MsgStyle.MST_MODAL, MsgBt.MBT_OK, Resources.MESSAGE_RESTORE_CONFIRMATION_TITLE);
                            List<string> strings = new List<string>() { Resources.RESTORE_CONFIG_APPLY_MODIFICATION_CHANGES };
                            systemDevice.functionManager.DisplayMessageDialogBox(msgConf, strings);
                        }
                        serviceResult = ServiceResult.DENY;
                    }
                }
            }

            return serviceResult;
        }
        /// <summary>
        /// Unlike ChecksGatingOnStates, this check returns DENY outside synchro mode. Inside
        /// synchro mode it also denies while the control panel is active.
        /// </summary>
        private ServiceResult RebootDeviceAutorization(string serviceId, object[] serviceArgs)
        {
            ServiceResult serviceResult;
            if (systemDevice.IsInSynchroMode)
            {
                if (isControlPanelActive.AsBoolean() || motorRunning.AsBoolean() || currentInjection.AsBoolean() || autotuneRunning.AsBoolean())
                {
                    serviceResult = ServiceResult.DENY;
                }
                else
                {
                    serviceResult = ServiceResult.AUTHORIZED;
                }
                if (serviceResult != ServiceResult.AUTHORIZED)
                {
                    CultureInfo culture = kernel.ServicesManager.GetUICulture();
                    if (culture != null)
                        Resources.Culture = culture;
                    systemDevice.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.MIC_INFORMATION, MsgStyle.MST_MODAL, MsgBt.MBT_OK, Resources.AUTHORIZED_OPERATION_HEADER), new List<string> { Resources.AUTHORIZED_OPERATION_TEXT });
                }
            }
            else
            {
                serviceResult = ServiceResult.DENY;
            }
            return serviceResult;

        }

        /// <summary>
        /// Requires the control panel to be active and no fault. It denies on any running flag, on
        /// HMIS at FLU, NST or FST, or on any running HMIS state. For example, HMIS = NST makes
        /// IsMotorInNSTOrFST true and gives DENY. Outside synchro mode it always denies.
        /// </summary>
        private ServiceResult AutotuneAutorization(string serviceId, object[] serviceArgs)
        {
            ServiceResult serviceResult;

            if (systemDevice.IsInSynchroMode)
            {
                // IsMotorInNSTOrFST loads _ramConf before GetHMISStatus is reached in this chain.
                if (inFault.AsBoolean() || !isControlPanelActive.AsBoolean() || motorRunning.AsBoolean() || currentInjection.AsBoolean() || autotuneRunning.AsBoolean() || IsMotorInFlux() || IsMotorInNSTOrFST() || GetHMISStatus())
                {
                    serviceResult = ServiceResult.DENY;
                }
                else
                {
                    serviceResult = ServiceResult.AUTHORIZED;
                }
                if (serviceResult != ServiceResult.AUTHORIZED)
                {
                    CultureInfo culture = kernel.ServicesManager.GetUICulture();
                    if (culture != null)
                        Resources.Culture = culture;
                    systemDevice.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.MIC_INFORMATION, MsgStyle.MST_MODAL, MsgBt.MBT_OK, Resources.AUTHORIZED_OPERATION_HEADER), new List<string> { Resources.AUTHORIZED_OPERATION_TEXT });

                }
            }
            else
            {
                serviceResult = ServiceResult.DENY;
            }
            return serviceResult;
        }

        /// <summary>
        /// Same rules as AutotuneAutorization, except that the last clause denies only when HMIS
        /// reads NLP, instead of on the running states listed in GetHMISStatus.
        /// </summary>
        private ServiceResult AutotuneLauncherAutorization(string serviceId, object[] serviceArgs)
        {
            ServiceResult serviceResult;
            // HMIS is read before the synchro-mode test, so _ramConf is loaded here even when the
            // result will be DENY.
            string hmiStatus = string.Empty;
            if (_provider == null)
            {
                _provider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(string.Format(MODEL_PATH, kernel.DomainId));
            }
            if (_provider != null && _ramConf == null)
            {
                _ramConf = _provider.GetModel(DEVICE_PARAMETERS).GetConfiguration(RAM_CONFIGURATION);
            }
            if (hmisParameter == null)
            {
                // Loads _ramConf the same way as the IsXxx helpers before reading HMIS.
                hmisParameter = _ramConf.GetParameter(HMIS_PARAMETER_NAME);
            }
            // The null-conditional chain leaves hmiStatus null when the parameter or its attribute
            // is missing, which makes the NLP clause false.
            hmiStatus = hmisParameter?.GetAttribute(VALUE_ATTRIBUTE)?.AsString();
            if (systemDevice.IsInSynchroMode)
            {
                if (inFault.AsBoolean() || !isControlPanelActive.AsBoolean() || motorRunning.AsBoolean() || currentInjection.AsBoolean() || autotuneRunning.AsBoolean() || IsMotorInFlux() || IsMotorInNSTOrFST() || (!string.IsNullOrEmpty(hmiStatus) &&hmiStatus=="NLP"))
                {
                    serviceResult = ServiceResult.DENY;
                }
                else
                {
                    serviceResult = ServiceResult.AUTHORIZED;
                }
                if (serviceResult != ServiceResult.AUTHORIZED)
                {
                    CultureInfo culture = kernel.ServicesManager.GetUICulture();
                    if (culture != null)
                        Resources.Culture = culture;
                    systemDevice.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.MIC_INFORMATION, MsgStyle.MST_MODAL, MsgBt.MBT_OK, Resources.AUTHORIZED_OPERATION_HEADER), new List<string> { Resources.AUTHORIZED_OPERATION_TEXT });
                }
            }
            else
            {
                serviceResult = ServiceResult.DENY;
            }
            return serviceResult;
        }

        /// <summary>
        /// Denies only while the motor runs in synchro mode, and always outside it.
        /// </summary>
        private ServiceResult MultiConfigAuthorization(string serviceId, object[] serviceArgs)
        {
            ServiceResult serviceResult;

            if (systemDevice.IsInSynchroMode)
            {
                if (motorRunning.AsBoolean())
                {
                    serviceResult = ServiceResult.DENY;
                }
                else
                {
                    serviceResult = ServiceResult.AUTHORIZED;
                }
                if (serviceResult != ServiceResult.AUTHORIZED)
                {
                    CultureInfo culture = kernel.ServicesManager.GetUICulture();
                    if (culture != null)
                        Resources.Culture = culture;
                    systemDevice.functionManager.DisplayMessageDialogBox(new MsgConf(MsgIco.MIC_INFORMATION, MsgStyle.MST_MODAL, MsgBt.MBT_OK, Resources.AUTHORIZED_OPERATION_HEADER), new List<string> { Resources.AUTHORIZED_OPERATION_TEXT });

                }
            }
            else
            {
                serviceResult = ServiceResult.DENY;
            }
            return serviceResult;
        }
        /// <summary>
        /// No synchro-mode test and no dialog. Without a safety module it clears the token
        /// indicator and authorizes. With one, it authorizes only when the first byte of the
        /// returned safety configuration is 1, and a null response denies.
        /// </summary>
        private ServiceResult SafetyConfigurationCheck(string serviceId, object[] serviceArgs)
        {
            // The initial value is replaced before it is ever read.
            byte[] response = { 1, };
            ServiceResult serviceResult = ServiceResult.AUTHORIZED;

            if (!FortisExportDtmDataServiceObj.CheckIfSafetyModuleIsPresent())
            {
                //set indicator to indicate that the token does not exist
                FortisExportDtmDataServiceObj.RemoveSafetyModuleTokenExists();
                serviceResult = ServiceResult.AUTHORIZED;
            }
            else
            {
                response = FortisExportDtmDataServiceObj.GetDeviceParameterSafetyConfiguration();
                if (response != null)
                {
                    if (response[0].Equals((byte)1))
                    {
                        serviceResult = ServiceResult.AUTHORIZED;
                    }
                    else
                    {
                        serviceResult = ServiceResult.DENY;
                    }
                }
                else
                {
                    serviceResult = ServiceResult.DENY;
                }
            }
            return serviceResult;
        }

        /// <summary>
        /// True when the HMIS value is exactly FST or NST. A missing parameter or attribute gives
        /// false.
        /// </summary>
        private bool IsMotorInNSTOrFST()
        {
            bool isMotornst = false;
            if (_provider == null)
            {
                _provider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(string.Format(MODEL_PATH, kernel.DomainId));
            }
            if (_provider != null && _ramConf == null)
            {
                _ramConf = _provider.GetModel(DEVICE_PARAMETERS).GetConfiguration(RAM_CONFIGURATION);
            }
            if (hmisParameter == null)
            {
                hmisParameter = _ramConf.GetParameter(HMIS_PARAMETER_NAME);
            }
            if (hmisParameter != null && hmisParameter.GetAttribute(VALUE_ATTRIBUTE) != null)
            {
                isMotornst = hmisParameter.GetAttribute(VALUE_ATTRIBUTE).AsString().Equals((FST_PARAMETER_NAME))
                    || hmisParameter.GetAttribute(VALUE_ATTRIBUTE).AsString().Equals(NST_PARAMETER_NAME);
            }
            return isMotornst;
        }

        /// <summary>
        /// The result depends only on the ADC value. For example, ADC = CT gives true, while any
        /// other value or a missing parameter gives false. The FLU parameter is still cached here
        /// for the other helpers.
        /// </summary>
        private bool IsADCFLUAssignedToContinious()
        {
            bool adcFluAssigned = false;
            IAttribute adcValueAttribute = null;
            if (_provider == null)
            {
                _provider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(string.Format(MODEL_PATH, kernel.DomainId));
            }
            if (_provider != null && _ramConf == null)
            {
                _ramConf = _provider.GetModel(DEVICE_PARAMETERS).GetConfiguration(RAM_CONFIGURATION);
            }
            if (_adcParameter == null)
            {
                _adcParameter = _ramConf.GetParameter(ADC_PARAMETER_NAME);
            }
            if (_fluParameter == null)
            {
                _fluParameter = _ramConf.GetParameter(FLU_PARAMETER_NAME);
            }

            if (_adcParameter != null)
            {
                adcValueAttribute = _adcParameter.GetAttribute(VALUE_ATTRIBUTE);
            }

            if (adcValueAttribute != null)
            {
                adcFluAssigned = adcValueAttribute.AsString().Equals((ADC_CONTINUOUS));
            }

            return adcFluAssigned;
        }

        /// <summary>
        /// Reads the local-forcing command state from the extra-data model. A missing attribute
        /// gives false.
        /// </summary>
        private bool IsMotorInForceLocal()
        {
            bool isMotorInForceLocal = false;
            if (stateLocalForcingActiveAtt == null)
            {

                IAttribute attr = systemDevice.ExtraDataParametersManager.GetElement(STATE_LOCAL_FORCING_ACTIVE) as IAttribute;
                if (attr != null)
                {
                    stateLocalForcingActiveAtt = attr;
                }
            }
            if (stateLocalForcingActiveAtt != null)
            {
                isMotorInForceLocal = stateLocalForcingActiveAtt.AsBoolean();
            }
            return isMotorInForceLocal;
        }

        /// <summary>
        /// Three steps in order: start the asynchronous device Disconnect with this object as
        /// launcher, run the Disconnect function, then raise OnReadyToReleaseProtocol.
        /// </summary>
        private void Disconnect()
        {
            systemDevice.ExecuteAsynchronousDeviceService("Disconnect", this, null);
            systemDevice.functionManager.ExecuteFunctionId("Disconnect", this);
            systemDevice.Kernel.ServicesManager.NotifyEvent("OnReadyToReleaseProtocol", null);

        }

        /// <summary>
        /// True when the TCT value is LEL or PFO. A missing parameter or attribute gives false.
        /// </summary>
        private bool IsTCTSetToLevelOrPFO()
        {
            bool tctSetToLevelPfo = false;
            if (_provider == null)
            {
                _provider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(string.Format(MODEL_PATH, kernel.DomainId));
            }
            if (_provider != null && _ramConf == null)
            {
                _ramConf = _provider.GetModel(DEVICE_PARAMETERS).GetConfiguration(RAM_CONFIGURATION);
            }
            if (tctParameter == null)
            {
                tctParameter = _ramConf.GetParameter(TCT_PARAMETER_NAME);
            }
            if (tctParameter != null && tctParameter.GetAttribute(VALUE_ATTRIBUTE) != null)
            {
                tctSetToLevelPfo = tctParameter.GetAttribute(VALUE_ATTRIBUTE).AsString().Equals(TCT_VALUE_LEVEL) ||
                                   tctParameter.GetAttribute(VALUE_ATTRIBUTE).AsString().Equals(TCT_VALUE_PFO);
            }
            return tctSetToLevelPfo;
        }

        /// <summary>
        /// True only when the HMIS value is exactly FLU.
        /// </summary>
        private bool IsMotorInFlux()
        {
            bool isInFlux = false;
            if (_provider == null)
            {
                _provider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(string.Format(MODEL_PATH, kernel.DomainId));
            }
            if (_provider != null && _ramConf == null)
            {
                _ramConf = _provider.GetModel(DEVICE_PARAMETERS).GetConfiguration(RAM_CONFIGURATION);
            }
            if (hmisParameter == null)
            {
                hmisParameter = _ramConf.GetParameter(HMIS_PARAMETER_NAME);
            }
            if (hmisParameter != null && hmisParameter.GetAttribute(VALUE_ATTRIBUTE) != null)
            {
                isInFlux = hmisParameter.GetAttribute(VALUE_ATTRIBUTE).AsString().Equals(FLU_PARAMETER_NAME);
            }
            return isInFlux;
        }

        /// <summary>
        /// True for seven HMIS running values. For example, DCB gives true, while NST gives false
        /// because IsMotorInNSTOrFST handles it. It does not load _provider or _ramConf, so callers
        /// run a loading helper first.
        /// </summary>
        private bool GetHMISStatus()
        {
            bool isMotorRunning = false;
            if (hmisParameter == null)
            {
                hmisParameter = _ramConf.GetParameter(HMIS_PARAMETER_NAME);
            }
            if (hmisParameter != null)
            {
                IAttribute attrGD = hmisParameter.GetAttribute(VALUE_ATTRIBUTE);
                if (attrGD != null)
                {
                    string value = attrGD.AsString();
                    switch (value)
                    {
                        case "RUN":
                        case "TUN":
                        case "CLI":
                        case "ACC":
                        case "FLO":
                        case "FLU":
                        case "DCB":
                            isMotorRunning = true;
                            break;
                    }
                }
            }
            return isMotorRunning;
        }

        /// <summary>
        /// Returns the attribute's boolean value, or false when the attribute cannot be found.
        /// </summary>
        private bool IsCommandDisconnectDueToFirmwareInconsistency()
        {
            if (isDisconnectDueToFirmwareInconsistencyAtt == null)
            {
                IAttribute attr = systemDevice.ExtraDataParametersManager.GetElement(IS_DISCONNECT_DUE_TO_FIRMWARE_INCONSISTENCY_PATH) as IAttribute;
                if (attr != null)
                {
                    return attr.AsBoolean();
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the ADC value in the model to NO, then writes 0 to the ADC's mbAddress on the
        /// device through UpdateDevice. It returns false when there is no mbAddress attribute or
        /// the write fails. The model value is changed before the device write, so the model reads
        /// NO even if the write fails.
        /// </summary>
        private bool ResetADCToFactoryValue()
        {
            bool updated = true;

            if (_provider == null)
            {
                _provider = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(MODEL_PATH);
            }
            if (_provider != null && _ramConf == null)
            {
                _ramConf = _provider.GetModel(DEVICE_PARAMETERS).GetConfiguration(RAM_CONFIGURATION);
            }

            if (_adcParameter == null)
            {
                _adcParameter = _ramConf.GetParameter(ADC_PARAMETER_NAME);
            }

            IAttribute adcMbAdressAttribute = _adcParameter.GetAttribute("mbAddress");

            // Stays 0 unless the mbAddress text parses as a ushort.
            ushort address = Convert.ToUInt16(0);

            if (adcMbAdressAttribute != null)
            {
                ushort.TryParse(adcMbAdressAttribute.AsString(), out address);
            }
            if (adcMbAdressAttribute != null)
            {
                if (_adcParameter != null)
                {
                    _adcParameter.GetAttribute(VALUE_ATTRIBUTE).ChangeFromString(this, "NO");
                    if (!UpdateDevice(eType.READ_WRITE, address, Convert.ToUInt16(0)))
                        updated = false;
                }
            }
            else
            {
                updated = false;
            }
            return updated;
        }
        /// <summary>
        /// Sends one WriteParamsNonCons request carrying two entries: the requested address and
        /// value, plus a factory-setting entry with value 2. For example, UpdateDevice(READ_WRITE,
        /// a, 0) sends {a: READ_WRITE 0, 8504: UINT16 2}. It returns true only when the response is
        /// exactly [bool, eReadWriteParam[]] and the bool is true.
        /// </summary>
        private bool UpdateDevice(eType type, ushort adress, ushort value)
        {
            bool result = false;
            try
            {
                _writeParams.Add(adress, new WriteParamArgs() { type = type, value = value });

                //To factory set the device (No force factory set paramter using 1)
                ushort factoryAdrress = 8504;
                _writeParams.Add(factoryAdrress, new WriteParamArgs() { type = eType.UINT16, value = Convert.ToUInt16(2) });

                // During a protocol timeout nothing is sent and the result stays false.
                if ((systemDevice != null) && (!systemDevice.ProtocolManager.IsInTimeout()))
                {
                    object[] res = systemDevice.ProtocolsManager.ExecuteCommunicationService("WriteParamsNonCons", new object[] { _writeParams });
                    if (res != null && res.Length == 2 && (res[0] is bool) && (res[1] is eReadWriteParam[]))
                    {
                        result = (bool)res[0];
                    }
                }
            }
            catch (Exception)
            {
                //If drive disconnect in the middle to complete the link failure will occur.
            }
            finally
            {
                // Cleared even after an exception, so the next call does not trip over keys left
                // from a failed write.
                _writeParams.Clear();
            }
            return result;
        }

        #endregion

        #region IAsynchronousServiceLauncher

        /// <summary>
        /// Intentionally empty; the Disconnect started by this class is not followed up.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner iServiceOwner, object[] result)
        {
            // We don't want to monitor Disconnect Result     
        }


        #endregion


    }
}
