/*
 * Presenter for a device GUI panel that ties framework data, the system device brick and the HMI
 * together. InitializePresenter resolves the device brick and builds a five-slot flag list
 * describing the hosting environment. When the device offers "DtmSutService", it launches that
 * service with the list and subscribes to the active-tab attribute, so that each of four tabs
 * triggers its counter service once. Three linked framework attributes are cached as they change
 * and pushed to the HMI. HMI GetInfo requests read those cached values or query the device, and
 * PerformAction requests run functions or device services. InitializePresenter must run first
 * because it stores panelId and functionsManager, and ReleasePresenter undoes the links and the
 * tab subscription.
 */
using System;
using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.FM.Architecture;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using UIManager = UIMessagesLibrary.UISpecificMessages;

namespace GUIDeviceLibrary.MyDevice
{

    /// <summary>
    /// Class used for the main GUI business
    /// </summary>
    public class MyDeviceBusinessPresenter : FunctionalBusinessPresenter, IAsynchronousServiceLauncher
    {
        #region Attribute Paths
        /// <summary>
        /// The three localizable-data paths are relative; LinkIdentifyInterface prefixes
        /// kernel.DomainId to each of them before registering it with the Linker.
        /// </summary>
        private const string deviceBitmapAttributePath =
            "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#LocalizableDatas|CFG#DeviceView.TabsPanel.TopologyPanel|ATB#topologyTabPage.DeviceLogo.bitmapPath";

        private const string productRangeBitmapAttributePath =
            "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#LocalizableDatas|CFG#DeviceView.TabsPanel.TopologyPanel|ATB#topologyTabPage.ProductRange.bitmapPath";

        private const string productRangeAttributePath =
            "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#LocalizableDatas|CFG#DeviceView.TabsPanel.TopologyPanel|ATB#topologyTabPage.ProductRange.name";

        /// <summary>
        /// Relative to the environment parameter model and read through the device's
        /// ExtraDataParametersManager in InitializePresenter to fill slot 1 of the launch
        /// arguments.
        /// </summary>
        private const string ISPS3FDT_ATTRIBUTE_PATH =
            "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsPS3Fdt";

        /// <summary>
        /// The attribute at this path is watched for value changes, which drive the one-shot tab
        /// counter services.
        /// </summary>
        private const string ActiveTabPath =
            "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab";
        /// <summary>
        /// Appended to kernel.DomainId to locate the environment ParametersManagerBrick, which
        /// supplies the tool name, the active tab attribute and the DTM version.
        /// </summary>
        private const string EnvironmentModuleElementId =
        "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Fixed prefix of the QR code link; GetQrCodeLink appends the drive's displayed reference
        /// to it.
        /// </summary>
        private const string QrCodeRefLink =
            "http://qrlink.example/ref=";
        #endregion
        // Variables
        private string deviceBitmap, productRangeBitmap, productRangeName;
        /// <summary>
        /// Set in InitializePresenter; ExecuteFunction requests call through it, so they rely on
        /// the presenter having been initialized.
        /// </summary>
        private IFunctionsProvider functionsManager;
        /// <summary>
        /// Looked up lazily: InitializePresenter, GetServiceType and both ExecuteService overloads
        /// fetch it when it is still null, and the as-cast leaves it null when the element is not a
        /// SystemDeviceBrick.
        /// </summary>
        private SystemDeviceBrick systemDevice;
        private IAttribute toolNameAttr;
        /// <summary>
        /// Kept in a field so ReleasePresenter can detach the same ValueChanged handler that
        /// InitializePresenter attached.
        /// </summary>
        private IAttribute activeTab;
        /// <summary>
        /// Both are filled in InitializePresenter and stay null when the device, its parameters
        /// manager or the parameter is missing; GetQrCodeLink then returns an empty string.
        /// </summary>
        private IAttribute _driveDisplayReference;
        private IParameter _driveIdentification;

        /// <summary>
        /// One-shot flags: each is cleared once its tab's counter service has been launched, so
        /// each counter fires at most once until InitializePresenter sets all four back to true.
        /// </summary>
        private bool myDashboardTab = true;
        private bool diagnosticsTab = true;
        private bool displayTab = true;
        private bool ScopeTab = true;

        /// <summary>
        /// Callback for asynchronous device services launched with this presenter as owner. Every
        /// finished service other than "DtmSutService" is reported to the HMI as an EventInfo whose
        /// id is the service id and whose value is false. The result array is not read.
        /// </summary>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, object[] result)
        {

            if (serviceId != "DtmSutService")
            {
                SendInfoToHMI(serviceId, false);
            }
        }

        /// <summary>
        /// Method used for panel business initialization
        /// Performs the required actions on GUI panel solicitation
        /// </summary>
        /// <param name="id">The panel identifier</param>
        /// <returns>true if operation succeeded, otherwise false</returns>
        public override bool InitializePresenter(string id)
        {
            // Slots: [0] device offers DtmSutService, [1] IsPS3Fdt attribute is true, [2] tool
            // name matches the first pair of substrings, [3] tool name matches the second pair,
            // [4] tool name attribute present but empty. For example, IsPS3Fdt false with a tool
            // name matching the second pair gives {1,0,0,1,0}.
            var arguments = new List<int> { 0, 0, 0, 0, 0 };


            // Only looks the device up when no brick is cached yet; later calls reuse the stored
            // one.
            if (systemDevice == null && kernel != null)
            {
                this.systemDevice = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as SystemDeviceBrick;
            }
            if (systemDevice != null && systemDevice.AsynchronousServiceExists("DtmSutService"))
            {
                arguments[0] = 1;
            }

            // When the device element cannot be found, the drive identification fields stay null
            // and the id and kernel checks further down still run.
            var parameterManager = this.systemDevice?.ParametersManager;
            _driveIdentification = parameterManager?.GetElement("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification") as IParameter;
            _driveDisplayReference = _driveIdentification?.GetAttribute("Drive_Displayed Reference");

            var device = systemDevice;
            // The whole block runs only when the device offers DtmSutService, so the list sent
            // below always has slot 0 set. Otherwise there is no launch, no flag reset and no tab
            // subscription.
            if (device != null && kernel != null && this.systemDevice != null && systemDevice.AsynchronousServiceExists("DtmSutService"))
            {
                var isPS3Fdt = device.ExtraDataParametersManager.GetAttribute(ISPS3FDT_ATTRIBUTE_PATH);
                if (isPS3Fdt != null)
                {
                    // When the attribute is true the tool name is not read, so slots 2 to 4 stay
                    // 0.
                    if (isPS3Fdt.AsBoolean())
                    {
                        arguments[1] = 1;
                    }
                    else
                    {
                        // If this brick is missing, toolNameAttr keeps whatever value an earlier
                        // call stored in it.
                        var elementId = kernel.DomainId + EnvironmentModuleElementId;
                        var elem = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(elementId);
                        if (elem != null)
                        {
                            this.toolNameAttr = elem.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name") as IAttribute;
                        }

                        if (toolNameAttr != null)
                        {
                            var toolName = toolNameAttr.AsString();
                            if (!string.IsNullOrEmpty(toolName))
                            {
                                // Matching is case-insensitive via ToUpper. The first pair is
                                // tested before the second, so a name matching both sets only slot
                                // 2, and a name matching neither leaves slots 2 and 3 at 0.
                                if (toolName.ToUpper().Contains("UNITY") || toolName.ToUpper().Contains("CONTROL EXPERT"))
                                {
                                    arguments[2] = 1;
                                }
                                else if (toolName.ToUpper().Contains("SOMACHINE") || toolName.ToUpper().Contains("MACHINE EXPERT"))
                                {
                                    arguments[3] = 1;
                                }
                            }
                            else
                            {
                                // A null or empty tool name sets slot 4 instead of slots 2 or 3.
                                arguments[4] = 1;
                            }
                        }
                    }
                }

                // Launched even when the IsPS3Fdt attribute is missing; in that case only slot 0
                // is set, giving {1,0,0,0,0}.
                systemDevice.ExecuteAsynchronousDeviceService("DtmSutService", this, "DtmLaunchAndContainerCounterList", arguments);

                System.Threading.Thread.Sleep(50);
                // Every initialization that reaches this point re-arms all four one-shot tab
                // counters.
                myDashboardTab = true;
                diagnosticsTab = true;
                displayTab = true;
                ScopeTab = true;

                var symbology = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + EnvironmentModuleElementId);
                if (symbology != null)
                {
                    // The attribute is read through the brick's parameterManagerPort; the handler
                    // attached here is removed again in ReleasePresenter.
                    this.activeTab = (symbology as ParametersManagerBrick).parameterManagerPort.GetAttribute(ActiveTabPath);
                    if (activeTab != null)
                    {
                        this.activeTab.ValueChanged += activeTab_ValueChanged;
                    }
                }
            }
            // Check argument exception
            if (String.IsNullOrEmpty(id))
            {
                // An empty string is rejected the same way as null.
                throw new ArgumentNullException("id", "Panel Id can't be null");
            }

            if (kernel == null)
            {
                throw new ArgumentNullException("kernel can't be null");
            }

            // Store panel id
            panelId = id;
            // Get Functions manager
            functionsManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions").functionsProvider;
            // Auto identification of link between Framework datas and presenter
            LinkIdentifyInterface(true);

            // Every path that does not throw returns true.
            return true;
        }

        /// <summary>
        /// Gets the tab id list.
        /// </summary>
        public virtual List<string> GetTabIdList()
        {
            // Order matters: activeTab_ValueChanged maps indices 0 to 3 to the dashboard,
            // diagnostics, display and scope counters. An override returning fewer than four ids
            // disables all of the counters.
            return new List<string>
            {
                "OPERATETAB",
                "DIAGNOSTICTABPAGE",
                "MONITORINGTABPAGE",
                "SCOPETABPAGE",
            };
        }

        /// <summary>
        /// active Tab Value Change.
        /// </summary>
        private void activeTab_ValueChanged(object sender, IAttribute attribute)
        {
            var tabs = GetTabIdList();
            // The count guard keeps tabs[3] in range for overrides that return shorter lists.
            if (tabs != null && tabs.Count >= 4)
            {
                if (attribute != null && this.systemDevice != null && systemDevice.AsynchronousServiceExists("DtmSutService"))
                {
                    var value = attribute.AsString();
                    value = value.ToUpper();
                    // The else-if chain fires at most one counter per change. A tab whose flag is
                    // already false fires nothing; for example, a second switch to
                    // "DIAGNOSTICTABPAGE" finds diagnosticsTab false and sends no further service
                    // call.
                    if (myDashboardTab && value.Equals(tabs[0], StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The counter name is passed as the single service argument, with this
                        // presenter as owner.
                        systemDevice.ExecuteAsynchronousDeviceService("DtmSutService", this, "MyDashboardCounter");
                        myDashboardTab = false;
                    }
                    else if (diagnosticsTab && value.Equals(tabs[1], StringComparison.InvariantCultureIgnoreCase))
                    {
                        systemDevice.ExecuteAsynchronousDeviceService("DtmSutService", this, "DiagnosticsCounter");
                        diagnosticsTab = false;
                    }
                    else if (displayTab && value.Equals(tabs[2], StringComparison.InvariantCultureIgnoreCase))
                    {
                        systemDevice.ExecuteAsynchronousDeviceService("DtmSutService", this, "DisplayCounter");
                        displayTab = false;
                    }
                    else if (ScopeTab && value.Equals(tabs[3], StringComparison.InvariantCultureIgnoreCase))
                    {
                        systemDevice.ExecuteAsynchronousDeviceService("DtmSutService", this, "ScopeTabCounter");
                        ScopeTab = false;
                    }
                }
            }
        }

        /// <summary>
        /// Method used for panel business de-initialization
        /// Performs the required actions on GUI panel closing
        /// </summary>
        /// <returns>true if operation succeeded, otherwise false</returns>
        public override bool ReleasePresenter()
        {
            // Un register on Datas linked
            LinkIdentifyInterface(false);

            // The attribute is only set when InitializePresenter found it, so a presenter that
            // never subscribed skips the detach.
            if (activeTab != null)
            {
                this.activeTab.ValueChanged -= activeTab_ValueChanged;
            }

            return true;
        }

        /// <summary>
        /// Method called when a linked Framework data has changed
        /// </summary>
        /// <param name="objectId">The linked data identifier</param>
        /// <param name="newValue">The new value</param>
        public override void NotificationLinkedDataHasChanged(object objectId, object newValue)
        {
            // Ids that are not strings are ignored.
            var controlId = objectId as string;
            if (controlId != null)
            {
                if (controlId.Equals("DeviceBitmap"))
                {
                    // Bitmap values are stored as full absolute paths resolved by the kernel, so
                    // both the HMI push and later GetInfo requests receive resolved paths; the
                    // range name is stored unchanged.
                    this.deviceBitmap = this.kernel.GetFullAbsoluteBinPath(newValue.ToString());
                    this.SendInfoToHMI(controlId, this.deviceBitmap);
                }
                else if (controlId.Equals("Product_Range_Bitmap"))
                {
                    this.productRangeBitmap = this.kernel.GetFullAbsoluteBinPath(newValue.ToString());
                    this.SendInfoToHMI(controlId, this.productRangeBitmap);
                }
                else if (controlId.Equals("Product_Range_Name"))
                {
                    this.productRangeName = newValue.ToString();
                    this.SendInfoToHMI(controlId, this.productRangeName);
                }
                else
                {
                    // Data linked has changed
                    // Inform GUIManager
                    UIManager.NotificationLinkedPropertyChanged eventMsg = new UIManager.NotificationLinkedPropertyChanged(panelId);
                    // Any linked id other than the three cached ones is forwarded as a
                    // NotificationLinkedPropertyChanged message rather than an EventInfo.
                    eventMsg.PropertyName = controlId;
                    eventMsg.PropertyValue = newValue;
                    UiEventMessage[] messageList = new UiEventMessage[] { eventMsg };
                    // Reception information
                    NotifyHMIEventOccured(messageList);
                }
            }
        }

        /// <summary>
        /// Gets the QR code link.
        /// </summary>
        /// <returns></returns>
        private string GetQrCodeLink()
        {
            // Null when the drive identification parameter or its displayed-reference attribute
            // was not found during initialization.
            if (_driveDisplayReference == null)
            {
                return string.Empty;
            }
            // The link is the fixed prefix followed by the reference string.
            return QrCodeRefLink + _driveDisplayReference.AsString();
        }

        /// <summary>
        /// Method used to link Framework Datas provider
        /// </summary>
        /// <param name="linkState">register if true otherwise unregister</param>
        private void LinkIdentifyInterface(bool linkState)
        {
            // Without a Linker nothing is registered, so the three cached values stay null and
            // GetInfo returns null for them.
            if (Linker != null)
            {
                // These link ids must match the strings tested in NotificationLinkedDataHasChanged
                // and in TreatCurrentRequest.
                if (linkState == true)
                {
                    // Link device bitmap
                    Linker.RegisterLink("DeviceBitmap", this.kernel.DomainId + deviceBitmapAttributePath);
                    // Link product range bitmap
                    Linker.RegisterLink("Product_Range_Bitmap", this.kernel.DomainId + productRangeBitmapAttributePath);
                    // Link product range name
                    Linker.RegisterLink("Product_Range_Name", this.kernel.DomainId + productRangeAttributePath);
                }
                else
                {
                    // Unregister: Disable notification
                    Linker.UnRegisterLink("DeviceBitmap");
                    // Links are unregistered by id alone; the domain path is not needed.
                    Linker.UnRegisterLink("Product_Range_Bitmap");
                    Linker.UnRegisterLink("Product_Range_Name");
                }
            }
        }

        /// <summary>
        /// Sends data TO HMI
        /// </summary>
        /// <param name="controlId">Control Id</param>
        /// <param name="newValue">new data value</param>
        private void SendInfoToHMI(string controlId, object newValue)
        {
            // The message carries panelId, so it should be sent only after InitializePresenter has
            // stored that id.
            UIManager.EventInfo eventMsg = new UIManager.EventInfo(panelId);
            eventMsg.InfoId = controlId;
            eventMsg.Value = newValue;
            UiEventMessage[] messageList = new UiEventMessage[] { eventMsg };
            // Reception information
            NotifyHMIEventOccured(messageList);
        }

        /// <summary>
        /// Treats the current HMI request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns> response </returns>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            // Initialize response
            UiResponseMessage response = null;
            // Request types other than GetInfoRqst and PerformActionRqst get a null response.
            if (request is UIManager.GetInfoRqst)
            {
                // Response initialisation
                UIManager.GetInfoRqst infoRequest = request as UIManager.GetInfoRqst;
                UIManager.GetInfoRsp infoResponse = new UIManager.GetInfoRsp(panelId);
                // An unknown InfoId still returns a GetInfoRsp, but with InfoId and Value left
                // unset.
                switch (infoRequest.InfoId)
                {
                    case "DeviceBitmap":
                        infoResponse.InfoId = infoRequest.InfoId;
                        infoResponse.Value = this.deviceBitmap;
                        break;
                    case "Product_Range_Bitmap":
                        infoResponse.InfoId = infoRequest.InfoId;
                        infoResponse.Value = this.productRangeBitmap;
                        break;
                    case "Product_Range_Name":
                        infoResponse.InfoId = infoRequest.InfoId;
                        infoResponse.Value = this.productRangeName;
                        break;
                    case "GetServiceType":
                        infoResponse.InfoId = infoRequest.InfoId;
                        // The request arguments are cast to object[], with the service id as the
                        // first element.
                        infoResponse.Value = this.GetServiceType((object[])infoRequest.arguments);
                        break;
                    case "GetDtmVersion":
                        infoResponse.InfoId = infoRequest.InfoId;
                        infoResponse.Value = this.GetDtmVersion();
                        break;
                    // Both ids return the same value: the Drive_Family attribute of the temporary
                    // drive topology.
                    case "GetDriveFamily":
                    case "GetDriveName":
                        infoResponse.InfoId = infoRequest.InfoId;
                        infoResponse.Value = this.GetDriveName();
                        break;
                    case "GetQRCodeLink":
                        infoResponse.InfoId = infoRequest.InfoId;
                        infoResponse.Value = GetQrCodeLink();
                        break;
                    default:
                        break;
                }

                response = infoResponse;
            }
            else if (request is UIManager.PerformActionRqst)
            {
                UIManager.PerformActionRqst actionRequest = request as UIManager.PerformActionRqst;
                // An action with null Arguments gets a null response and nothing runs; an unknown
                // ActionId gets an empty PerformActionRsp.
                if (actionRequest.Arguments != null)
                {
                    response = new UIManager.PerformActionRsp(panelId);
                    switch (actionRequest.ActionId)
                    {
                        case "ExecuteFunction":
                            // Get Interface element id
                            string interfaceId = actionRequest.Arguments.ToString();
                            // The function id is the ToString of Arguments, and this presenter is
                            // passed along with it.
                            functionsManager.ExecuteFunctionId(interfaceId, this);
                            break;
                        case "ExecuteService":
                            // Arguments may be a bare service id or a pair of service id and mode
                            // flag; see the object overload below.
                            ExecuteService(actionRequest.Arguments);
                            break;
                        default:
                            break;
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Gets the type of the service.
        /// </summary>
        /// <param name="arguments">The arguments, the first one being the service identifier.</param>
        /// <returns> service type </returns>
        private UIMessagesLibrary.CommonObjects.ServiceType GetServiceType(object[] arguments)
        {
            // Bug #1201 - Try to identify the service through a new device
            UIMessagesLibrary.CommonObjects.ServiceType response = UIMessagesLibrary.CommonObjects.ServiceType.UNDEFINED;
            // Null or empty arguments leave the result UNDEFINED.
            if (arguments != null && arguments.Length > 0)
            {
                string serviceId = arguments[0].ToString();

                // Bug#3806 
                if (systemDevice == null)
                {
                    this.systemDevice = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as SystemDeviceBrick;
                }

                if (this.systemDevice != null)
                {
                    // The synchronous check comes first, so an id registered both ways reports
                    // SYNCHRONOUS. An unknown id or a missing device stays UNDEFINED.
                    if (systemDevice.SynchronousServiceExists(serviceId))
                    {
                        response = UIMessagesLibrary.CommonObjects.ServiceType.SYNCHRONOUS;
                    }
                    else if (systemDevice.AsynchronousServiceExists(serviceId))
                    {
                        response = UIMessagesLibrary.CommonObjects.ServiceType.ASYNCHRONOUS;
                    }
                }
            }
            return response;

        }

        /// <summary>
        /// Executes the service.
        /// </summary>
        /// <param name="serviceId">The service identifier.</param>
        private void ExecuteService(string serviceId)
        {
            // Bug#3806 
            if (systemDevice == null)
            {
                // Same lazy device lookup as in InitializePresenter.
                this.systemDevice = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as SystemDeviceBrick;
            }

            if (this.systemDevice != null)
            {
                // Only synchronous services run here, and an asynchronous id does nothing. The
                // execute call happens only when initialization returns true, and both calls pass
                // null arguments.
                if (systemDevice.SynchronousServiceExists(serviceId))
                {
                    if (systemDevice.InitSynchronousDeviceService(serviceId, null))
                    {
                        systemDevice.ExecuteSynchronousDeviceService(serviceId, null);
                    }
                }
            }
        }

        /// <summary>
        /// Executes the service.
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        private void ExecuteService(object arguments)
        {
            // Two shapes are accepted: a string id, which runs synchronous services only, or a
            // two-element array {string id, bool mode}. Any other shape does nothing.
            string serviceId = string.Empty;
            if (arguments != null)
            {
                if (arguments is string)
                {
                    serviceId = arguments.ToString();
                    this.ExecuteService(serviceId);
                }
                else if (arguments is object[])
                {
                    object[] objTab = arguments as object[];
                    // Only the second element's type is checked; the first is cast directly to
                    // string.
                    if (objTab.Length == 2 && objTab[1] is bool)
                    {
                        serviceId = (string)objTab[0];
                        bool asynchronousMode = (bool)objTab[1];

                        // Bug#3806 
                        if (systemDevice == null)
                        {
                            this.systemDevice = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as SystemDeviceBrick;
                        }

                        if (this.systemDevice != null)
                        {
                            // The asynchronous check comes first. A mode of true starts the
                            // service with this presenter as owner, so its completion reaches
                            // NotifyAsynchronousServiceExecutionFinished; false stops it. For
                            // example, {"X", false} with X asynchronous stops X.
                            if (systemDevice.AsynchronousServiceExists(serviceId))
                            {
                                if (asynchronousMode)
                                {
                                    systemDevice.ExecuteAsynchronousDeviceService(serviceId, this, null);
                                }
                                else
                                {
                                    systemDevice.StopAsynchronousDeviceService(serviceId);
                                }
                            }
                            else if (systemDevice.SynchronousServiceExists(serviceId))
                            {
                                // Synchronous ids ignore the bool and run through the string
                                // overload.
                                this.ExecuteService(serviceId);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Gets the dtm version.
        /// </summary>
        private string GetDtmVersion()
        {
            string version = string.Empty;
            var elementId = kernel.DomainId + EnvironmentModuleElementId;
            var symbology = this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(elementId);
            // A missing environment brick yields an empty string.
            if (symbology == null)
            {
                return version;
            }

            // Get Device name from my local Device datas
            string versionPath = "MDL#LocalizableDatas|CFG#DeviceView.IdentificationPanel|ATB#identificationPanel.version";
            // The version is read from the localizable identification panel data of the
            // environment brick.
            version = (symbology as ParametersManagerBrick).parameterManagerPort.GetAttribute(versionPath).AsString();

            return version;
        }

        /// <summary>
        /// Gets the drive name.
        /// </summary>
        private string GetDriveName()
        {
            string temp_DeviceID = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Family";
            // Reads the temporary drive identification rather than the current one used for the QR
            // link, and returns null when the attribute is not a StringAttribute.
            var driveD = ((DeviceBrick)systemDevice).ParametersManager.GetAttribute(temp_DeviceID) as ParametersManager.Valorizations.Attributes.StringAttribute;
            return driveD?.Value;
        }
    }
}
