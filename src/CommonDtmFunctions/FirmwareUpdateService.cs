/*
 * Opens a firmware-update panel for a device, but only when the root (system) device is working
 * over one of two accepted physical protocols. The constructor resolves, once, the owning device,
 * its parameters model, the root device and the shared user-functions manager. ExecuteFunction
 * asks IsProtocolSupportsFirmwareUpdate and either shows the panel through that manager or shows
 * an informational message through the root device's own function manager. The function reports
 * completion as true whatever was displayed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Model;
using RENLAVO.SysDev.Architecture;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;


namespace CommonDtmFunctions
{
    public class FirmwareUpdateService : FunctionService
    {
        #region Variables
        public const string myFunctionModelId = "FirmwareUpdateService";
        public const string serviceId = "FirmwareUpdateService";

        /// <summary>
        /// Appended to the kernel's domain id to form the element path under which the
        /// user-functions manager is looked up.
        /// </summary>
        private const string functionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        private const string deviceParametersModelName = "DeviceParameters";
        private const string firmwareUpdatePanelId = "FirmwareUpdatePanelId";
        private ParametersManager.Architecture.IParametersManagerPort devicePm = null;


        private readonly DeviceBrick deviceBrick;
        private readonly FunctionsManagerBrick functionManager;                
        private readonly DeviceBrick systemDevice;

        private readonly IModel deviceModel;
        #endregion

        #region Constructor
        /// <summary>
        /// constructs a/an <see cref="FirmwareUpdateService"/> object
        /// </summary>
        /// <param name="serviceOwner">owner context</param>
        public FirmwareUpdateService(IArchitectureElement serviceOwner)
        : base(serviceId, myFunctionModelId, serviceOwner)
        {
            // The owner must be a DeviceBrick; any other owner type makes this cast throw, so
            // construction fails.
            deviceBrick = (DeviceBrick)serviceOwner;

            devicePm = deviceBrick.ParametersManager;
            if (devicePm != null)
            {                
                // Stays null when the device has no parameters manager.
                deviceModel = devicePm.GetModel(deviceParametersModelName);
            }

            // Walks up to the root device; the as-cast leaves this null if the root is not a
            // DeviceBrick.
            systemDevice = CommonDtmShared.Common.CommonExtensions.GetRootDevice(deviceBrick) as DeviceBrick;
            string domainId = deviceBrick.Kernel.DomainId;
            // Null when no element is registered at that path, in which case ExecuteFunction shows
            // nothing at all.
            functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(domainId + functionManagerBrickPath);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Exposes the root device to derived classes, for example an override of the protocol
        /// check that needs the same protocol source.
        /// </summary>
        protected DeviceBrick SystemDevice
        {
            get { return systemDevice; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// this method is used to find out if the firmware update supports by this driver 
        /// </summary>
        /// <returns> returns if the function supports the firmware update</returns>
        protected virtual bool IsProtocolSupportsFirmwareUpdate()
        {
            // Defaults to false, so a root device without a protocols manager is treated as not
            // supporting the update.
            bool retVal = false;
            if (systemDevice.protocolsManager != null)
            {
                // The working protocol is compared by exact string equality against two fixed
                // identifiers; any other value, including one that differs only in letter case,
                // yields false.
                if (systemDevice.protocolsManager.GetWorkingPhysicalProtocol().Equals("59629a41-285f-11db-a98b-0800200c9a66") ||
                    systemDevice.protocolsManager.GetWorkingPhysicalProtocol().Equals("6cd80f51-019d-4e60-aeac-b10144943b4b"))
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Displays the firmware update panel or a message when the protocol does not support it.
        /// </summary>
        protected override bool ExecuteFunction()
        {
            if (functionManager != null)
            {
                if (IsProtocolSupportsFirmwareUpdate())
                {
                    // The panel's return value is not inspected; showing it is counted as success.
                    functionManager.DisplayComplexDialogBox(firmwareUpdatePanelId);
                }
                else
                {
                    // The user's UI culture is applied before any resource string is read, so
                    // title and text come out in that language; if none is returned, the culture
                    // set earlier stays in place.
                    CultureInfo userUICulture = kernel.ServicesManager.GetUICulture();
                    if (userUICulture != null)
                    {
                        CommonDtmFunctions.Properties.Resource.Culture = userUICulture;
                    }
                    MsgConf msgConfig = new MsgConf
                    {
                        defaultResultButton = MsgBt.Button_OK,
                        buttonsList = MsgStyle.Buttons_OK,
                        iconType = MsgIco.Information,
                        title = CommonDtmFunctions.Properties.Resource.Message_FWTitel
                    };
                    List<string> message = new List<string>();
                    message.Add(Properties.Resource.Message_FirmwareUpdate);
                    // This message goes through the root device's function manager, not through
                    // the manager resolved in the constructor.
                    systemDevice.functionManager.DisplayMessageDialogBox(msgConfig, message);

                }
            }
            // Returns true even when the manager was not found and nothing was shown.
            return true;
        }
        #endregion
    }

}
