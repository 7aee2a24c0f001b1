/*
 * Restarts the device after the user confirms a warning dialog. If the dialog returns "1" and the
 * protocol is not in timeout, it sets the Value attribute of the restart parameter in the "RAM"
 * configuration of the "DeviceParameters" model. It then writes that parameter through the
 * "WriteSynchronizedParameters" internal service. A write that reports true starts the system
 * device's "DtmSutService" with "ResetCounter". A write that reports false shows a localized
 * restart-failed message. Subclasses choose the parameter and value through two virtual
 * properties.
 */
using CommonDtmFunctions.Properties;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmFunctions.DeviceReboot
{
    public class DriveRebootService : FunctionService, IAsynchronousServiceLauncher
    {
        #region Private constants

        private const string myFunctionModelId = "DriveRebootService";
        private const string serviceId = "DriveRebootService";
        /// <summary>
        /// Appended to the kernel's DomainId to find the function manager that shows the dialogs.
        /// </summary>
        private const string functionManagerBrickPath = @"#FunctionModule#FunctionModule.DD.UserFunctions";
        private const string DriveRestartWarningDialog = "RestartDeviceWarningDialog";
        /// <summary>
        /// Appended to DomainId to resolve the system device on the first successful write.
        /// </summary>
        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";

        #endregion

        #region Private Member

        private readonly FunctionsManagerBrick functionManager;
        private readonly DeviceBrick deviceBrick;
        /// <summary>
        /// Not readonly because it is cached the first time it is resolved, inside ExecuteFunction.
        /// </summary>
        private SystemDeviceBrick systemDevice;

        #endregion

        #region Virtual field
        /// <summary>
        /// Defaults: write 21072 to "MODE". CommonDeviceRebootService overrides both to write 1 to
        /// "RP".
        /// </summary>
        protected virtual string  ParameterForRestartOperation => "MODE";
        protected virtual int ParameterValueForRestartOperation => 21072;
        #endregion


        #region Constructor

        public DriveRebootService(IArchitectureElement serviceOwner) :
            base(myFunctionModelId, serviceId, serviceOwner)
        {
            deviceBrick = (DeviceBrick)serviceOwner;
            // The lookup can return null; ExecuteFunction then does nothing and returns true.
            functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>
              (deviceBrick.Kernel.DomainId + functionManagerBrickPath);

        }

        /// <summary>
        /// Lets a subclass register under its own function model and service ids.
        /// CommonDeviceRebootService passes the same id for both.
        /// </summary>
        public DriveRebootService(string myFunctionModelId, string serviceId, IArchitectureElement serviceOwner) :
            base(myFunctionModelId, serviceId, serviceOwner)
        {
            deviceBrick = (DeviceBrick)serviceOwner;
            functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>
              (deviceBrick.Kernel.DomainId + functionManagerBrickPath);

        }
        #endregion

        #region Functions

        protected override bool ExecuteFunction()
        {

            // Check that FunctionManager is not null
            if (functionManager != null)
            {
                // Only a result whose first element's text is exactly "1" continues the restart.
                // Any other reply, including an empty one, ends here.
                object[] result = functionManager.DisplayComplexDialogBoxNoBorder(DriveRestartWarningDialog);

                if (result != null && result.Length > 0 && "1".Equals(result[0].ToString()))
                {
                    // While the protocol is in timeout, nothing is written and no message is
                    // shown.
                    if (!deviceBrick.protocolsManager.IsInTimeout())
                    {
                        IModel model = deviceBrick.ParametersManager.GetModel("DeviceParameters");
                        if (model != null)
                        {
                            IConfiguration configuration = model.GetConfiguration("RAM");
                            if (configuration != null)
                            {
                                // The name comes from the virtual property, so a subclass decides
                                // which RAM parameter is written.
                                IParameter parameter = configuration.GetParameter(ParameterForRestartOperation);
                                if (parameter != null)
                                {
                                    // If the parameter has no "Value" attribute, its value is left
                                    // unchanged but the parameter is still written below.
                                    IExtendedAttribute attribute = parameter.GetAttribute("Value");
                                    if (attribute != null)
                                    {
                                        ((IAttribute)attribute).ChangeFrom(this, ParameterValueForRestartOperation, true);
                                    }
                                    // Passes the parameter object to the write service. The
                                    // reply's first element must parse as a bool for either
                                    // outcome below to run.
                                    object[] writeResult = kernel.ServicesManager.ExecuteInternalService("WriteSynchronizedParameters", deviceBrick, parameter);
                                    bool boolResult = false;
                                    // If the first element does not parse as a bool, neither the
                                    // counter reset nor the failure message happens.
                                    if (writeResult != null && writeResult.Length > 0 && bool.TryParse(writeResult[0].ToString(), out boolResult))
                                    {
                                        if (boolResult) //DTM-1086: Device Reboot does not write restart parameter, successful write parameter has to be checked
                                        {
                                            // Resolved once and kept. The as-cast leaves the field
                                            // null if the element found is not a
                                            // SystemDeviceBrick, and the lookup is then tried
                                            // again on the next successful write.
                                            if (systemDevice == null && kernel != null)
                                            {
                                                systemDevice = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + SystemDevicePath) as SystemDeviceBrick;
                                            }
                                            if (systemDevice != null && systemDevice.AsynchronousServiceExists("DtmSutService"))
                                            {
                                                // Started with this object as launcher, so
                                                // completion reaches the empty
                                                // NotifyAsynchronousServiceExecutionFinished below.
                                                systemDevice.ExecuteAsynchronousDeviceService("DtmSutService", this, "ResetCounter");
                                            }
                                        }
                                        else
                                        {
                                            // Sets the resource culture before the title and
                                            // message are read, so they follow the UI culture.
                                            // Resource.Culture is static and also affects later
                                            // resource lookups elsewhere.
                                            var cultureInfo = kernel.ServicesManager.GetUICulture();
                                            if (cultureInfo != null)
                                            {
                                                Resource.Culture = cultureInfo;
                                            }
                                            // A single-button OK box that uses the question icon.
                                            var settingReset = new MsgConf
                                            {
                                                defaultResultButton = MsgBt.BT_OK,
                                                buttonsList = MsgStyle.BT_OK,
                                                iconType = MsgIco.ICO_QUESTION,
                                                title = Resource.Title_RestartDevice
                                            };

                                            var messageList = new List<string>
                                            {
                                                Resource.Message_RestartFailed                                                
                                            };
                                            functionManager.DisplayMessageDialogBox(settingReset, messageList);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Returns true whether the user cancelled, the write failed or a step was skipped.
            return true;
        }

        #endregion

        /// <summary>
        /// Nothing follows the completion of DtmSutService.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {
        }
    }
}
