using System.Collections.Generic;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using DependenciesEngine;
using ParametersManager.Architecture;
using GUIManager.Architecture;
using RENLAVO.FM.Information;
using Tools;
using GUILibraryInterfaces.DialogBox;

namespace RENLAVO.FM.Architecture
{
    /// <summary>
    /// Brick exposing the functions provider port and forwarding its calls to the managed
    /// FunctionsManager created in Loading.
    /// </summary>
    public class FunctionsManagerBrick : Brick
    {
        #region constants
        //Path wherein validation XML Schema is, to validate context file
        private const string _ContextXmlValidationSchemaName = @".\data\Schemas\DtmFmk\DeviceDomain\FunctionsManager\DD.FM.context.xsd";

        /// <summary>
        /// Element names below must match the context schema; OnLoadContext reads them without null
        /// checks, so a missing node or attribute throws when validation is skipped.
        /// </summary>
        private const string _DependenciesFilesPathsXmlNodesName = "DependenciesEngineFilesPaths";
        private const string _DependenciesFilesPathXmlNodeName = "DependenciesEngineFilesPath";

        private const string _FMDatasXmlNodeName = "FunctionsManagerDatas";
        private const string _FMDatasModelDatasXmlNodeName = "DatasModelDatas";
        private const string _FMDatasModelIdXmlAttributeName = "modelId";
        private const string _FMUseContextDatasXmlNodeName = "UseContext";
        private const string _FMUserProfileAttributePathDatasXmlAttributeName = "userProfilePath";
        private const string _FMOperationPhaseAttributePathDatasXmlAttributeName = "operationPhasePath";
        #endregion;

        #region ports
        // provided port which ensures functions provider functional service
        private const string _FunctionsManagerPortName = "FunctionsProvider";
        /// <summary>
        /// Assigned in Loading to the FunctionsManager instance itself and set back to null in
        /// Releasing.
        /// </summary>
        [ProvidedPort(_FunctionsManagerPortName)]
        public IFunctionsProvider functionsProvider ;

        // consumed port which ensures ParametersManager functional service
        private const string _ParametersManagerPortName = "ParametersManager";
        /// <summary>
        /// Declared as not required at initialization, yet Initializing passes it on and registers
        /// it with the dependencies engine unconditionally.
        /// </summary>
        [ConsumedPort(_ParametersManagerPortName, InitializationRequired.No)]
        public IParametersManagerPort parametersManager;

        //dependenciesEngine functional port to consume
        private const string _DependenciesEnginePortName = "DependenciesEngine";
        /// <summary>
        /// Used without a null check in Initializing and when loading dependency files on Start.
        /// </summary>
        [ConsumedPort(_DependenciesEnginePortName, InitializationRequired.No)]
        public IDependenciesEngine dependenciesEngine;

        //guiManager functional port for GUI libraries elements lookup
        private const string _GUIManagerPortName = "GUIManagerPort";
        [ConsumedPort(_GUIManagerPortName, InitializationRequired.No)]
        public IGUIManagerPort guiManager;

        #endregion // Port


        #region architecture's elements

        // Functions manager component instanciating managed component
        private RENLAVO.FM.FunctionsManager.FunctionsManager functionsManager;

        // Functions manager initialization datas
        private RENLAVO.FM.FunctionsManager.FunctionsManager.InitializationDatas fMInitializationDatas;
        

        // PrivateDialogBorderStyleInfo informationn to set to functionsManager
        [ProvidedInformation]
        private PrivateDialogBorderStyleInfo privateDialogBorderStyleInfo;
 
        #endregion //Informations

        #region management data

        // collection containing dependency's engine XML files paths
        private readonly List<string> dependenciesEngineFilesPaths = new List<string>();

        // Warn error message when context check failed
        private const string _ErrorMessageBrickContextNotValid = " : FM context not valid";

        // Flag for Dependeciers is already loaded in batabase
        private bool dependeciesAreLoaded;

        #endregion


        #region XML

        // context post validation: check simple structure and so
        private class XmlValidationState
        {
            //Context is valid
            private bool isValid;

            //Validation error handler which gets isValid value
            public System.Xml.Schema.ValidationEventHandler ValidationEventHandler
            {
                // Reading this property resets the state to valid, so fetch it once per validation
                // run, just before calling Validate.
                get
                {
                    isValid = true;
                    return InternalValidationEventHandler;
                }
            }

            //Validation state
            public bool IsValid
            {
                get
                {
                    return isValid;
                }
            }

            //validates event handler
            private void InternalValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs eventArguments)
            {
                // Any schema warning or error marks the context invalid; passing a handler also
                // keeps Validate from throwing on the first error.
                isValid = false;
            }
        }
        #endregion // xml post validation


        #region Brick Management

        /// <summary>
        /// Called when the element is created
        /// </summary>
        /// <param name="architectureElementConfiguration">
        /// Instance of XmlDocument which contains configuration datas
        /// <para>is null if no configuration was defined in the Xml document</para></param>
        protected override void Loading(XmlDocument architectureElementConfiguration)
        {
            // Creates the managed functions manager component
            functionsManager = new FunctionsManager.FunctionsManager(this);

            // functionsProvider port created to give functions like FunctionsManager informations
            functionsProvider = functionsManager;

            // PrivateDialogBorderStyleInfo informationn to set to functionsManager
            privateDialogBorderStyleInfo = new PrivateDialogBorderStyleInfo(this);

            // aggregation between FunctionsManager and PrivateDialogBorderStyleInfo
            functionsManager.DialogBorderStyleInfo = privateDialogBorderStyleInfo;
        }


        /// <summary> Called just after Loading to initialize the component 
        /// <para>Must not be called by the component itself</para>
        /// </summary>
        protected override void Initializing()
        {
            // OnLoadContext runs before this, so the model id and attribute paths it stored in
            // fMInitializationDatas are already filled and are kept alongside these port values.
            fMInitializationDatas.kernel = kernel;
            fMInitializationDatas.brickFullId = FullId;
            fMInitializationDatas.parametersManager = parametersManager;
            fMInitializationDatas.dependenciesEngine = dependenciesEngine;
            fMInitializationDatas.guiManager = guiManager;
            fMInitializationDatas.servicesManager = kernel.ServicesManager;
            // Registration must come after the functions manager is initialized with the same
            // ports.
            functionsManager.Initialize(fMInitializationDatas);

            // inform dependencies engine that parameters manager is an attribute provider
            dependenciesEngine.RegisterAttributeProvider(parametersManager);

        }


        /// <summary>
        /// Loads the XmlElement containing saved data
        /// </summary>
        /// <param name="dataElement">
        /// Element containing saved data to load
        /// <para>dataElement is null if no data were saved</para>
        /// </param>
        protected override void LoadingData(XmlElement dataElement)
        {
        }


        // Called just before the Brick releases
        protected override void Releasing()
        {
            // Only the references are dropped; notifications are turned off separately in Stop.
            functionsProvider = null;
            functionsManager = null;
        }

        
        /// <summary>
        /// Called when the data of this element must be saved.
        /// </summary>
        /// <param name="savedDataElement"> The XmlElement where data is saved.</param>
        protected override void Saving(XmlElement savedDataElement)
        {
        }


        /// <summary>
        /// Called before the port will be released
        /// </summary>
        /// <param name="consumedPortId">Identifier of the port which will be released</param>
        /// <param name="releasingFunctionalPort">
        /// Functionnal port which will be released
        /// <para>Can be used to unregister the port</para>
        /// </param>
        protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort)
        {
            // Both ports are needed to undo the registration; this runs for whichever consumed
            // port is released, so it can run more than once.
            if ((null != dependenciesEngine) && (null != parametersManager))
            {
                // inform dependencies engine that parameters manager is no more an attribute provider
                dependenciesEngine.UnregisterAttributeProvider(parametersManager);
            }
       }

        // Called when domain informations list changed
        protected override void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations)
        {
        }
        
        // Called when remote domain is added
        protected override void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList)
        {
        }

        // Called when remote domain is removed
        protected override void RemoteDomainRemoved(string removedRemoteDomainId)
        {
        }
 
        #endregion //brick management

        #region management of inter brick dependencies
  
        // Called before release
        public override void BeforeRelease()
        {
        }

        // Called when the start of the application was asked
        // start the component
        public override void Start()
        {
            // Dependency files are loaded only on the first Start; later Stop and Start cycles
            // only toggle notifications.
            if(false ==  dependeciesAreLoaded)
            {
                // load the dependencies engine database
                LoadDependenciesFiles();
                dependeciesAreLoaded = true;
            }

            // Enables the functions trigged by data and messaging
            functionsManager.EnableNotifications(true);
        }


        /// <summary>
        /// Called when the application is stopped
        /// stop the component
        /// </summary>
        public override void Stop()
        {
            // Disables the functions notifications
            functionsManager.EnableNotifications(false);
        }


        // called to load the context of the brick
        protected override void OnLoadContext(XmlElement elementContext)
        {
            // A null context leaves the paths list empty and the initialization data unset,
            // without reporting an error.
            if (null != elementContext)
            {
                bool bResult = true;

                // Check the context validity only if the data folder is not compressed
                if (false == Kernel.FilesManager.DataFolderZipped)
                {
                    // Copied into its own document because schema validation runs on an
                    // XmlDocument holding the context as its root.
                    XmlDocument oXmlDocument = new XmlDocument();

                    oXmlDocument.InnerXml = elementContext.OuterXml;

                    // load schema
                    oXmlDocument.Schemas.Add(null, Kernel.GetFullAbsoluteDataPath(null, _ContextXmlValidationSchemaName));

                    // Get validation status after checking
                    XmlValidationState oXmlValidationState = new XmlValidationState();
                    // The handler property is read here, which resets the state to valid right
                    // before validation.
                    oXmlDocument.Validate(oXmlValidationState.ValidationEventHandler);

                    bResult = oXmlValidationState.IsValid;
                }

                // When the data folder is zipped there is no validation, so bResult stays true and
                // malformed XML fails below with a null reference instead of a Stop error.
                if (bResult)
                {
                    // get data model
                    System.Xml.XmlNode oFMDatasNode = elementContext.SelectSingleNode(_FMDatasXmlNodeName);

                    XmlNode oDatasModelNode = oFMDatasNode.SelectSingleNode(_FMDatasModelDatasXmlNodeName);
                    fMInitializationDatas.functionsManagerDatasModelId = oDatasModelNode.Attributes[_FMDatasModelIdXmlAttributeName].Value;

                    //  get users profile datas and operation phase model manager informations
                    XmlNode oUseContextNode = oFMDatasNode.SelectSingleNode(_FMUseContextDatasXmlNodeName);

                    fMInitializationDatas.userProfilAttributePath = oUseContextNode.Attributes[_FMUserProfileAttributePathDatasXmlAttributeName].Value;
                    fMInitializationDatas.operationPhaseAttributePath = oUseContextNode.Attributes[_FMOperationPhaseAttributePathDatasXmlAttributeName].Value;

                    // get dependencies engine file path
                    XmlNodeList oDnODatasModelNodeList = elementContext.SelectNodes(_DependenciesFilesPathsXmlNodesName + ConstantValues._XPathElementSeparator + _DependenciesFilesPathXmlNodeName);
                    // Each path is resolved against the data folder; duplicates are kept and
                    // loaded twice. With two entries, both are appended to paths already in the
                    // list, since it is never cleared.
                    int iCount = oDnODatasModelNodeList.Count;
                    for (int iIndex = 0; iIndex < iCount; iIndex++)
                    {
                        string sFilePath = kernel.GetFullAbsoluteDataPath(this, oDnODatasModelNodeList[iIndex].InnerXml);
                        dependenciesEngineFilesPaths.Add(sFilePath);
                    }
                }
                else
                {
                    // The error is Stop level and nothing is read, so initialization goes on with
                    // empty model id and paths.
                    kernel.ServicesManager.NotifyError(ErrorLevel.Stop, FullId + _ErrorMessageBrickContextNotValid);
                }
            }
        }


        /// <summary>
        /// Called after the port was initialized
        /// </summary>
        /// <param name="consumedPortId">Identifier of the port which was initialized</param>
        /// <param name="initializedFunctionalPort">
        /// Functionnal port which was initialized
        /// </param>
        protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort)
        {
        }
      
        #endregion

        #region other internal methods

        // Loads dependency engine datbases and register consumerdependencies
        private void LoadDependenciesFiles()
        {
            for (int iIndex = 0; iIndex < dependenciesEngineFilesPaths.Count; iIndex++)
            {
                LoadDependenciesFile(dependenciesEngineFilesPaths[iIndex]);
            }
        }


        // Loads dependency engine datbases and register consumerdependencies
        private void LoadDependenciesFile(string filePath)
        {
            bool bFileExist;

            // In a zipped data folder the file is not on disk, so existence is asked of the files
            // manager.
            if (kernel.FilesManager.DataFolderZipped)
            {
                bFileExist = kernel.FilesManager.IsFileExist(filePath);
            }
            else
            {
                bFileExist = System.IO.File.Exists(filePath);
            }

            // A missing dependency file is silently skipped; the other files are still loaded.
            if (false == bFileExist)
            {

                return;
            }
            
            // Register the user pofile dependencies contained in the dependencies file
            dependenciesEngine.LoadDependenciesFile(filePath, true);
        }
        #endregion

        #region FunctionsProvider port interface

        /// <summary>
        /// Display a complex dialog box using panelId parameter
        /// </summary>
        /// <param name="panelId">Dialog box panel id</param>
        /// <param name="userData">dialog box user datas</param>
        /// <returns>dialog box datas, can be null </returns>
        public object[] DisplayComplexDialogBox(string panelId, params object[] userData)
        {
            return functionsManager.DisplayComplexDialogBox(panelId, userData);
        }


        /// <summary>
        /// Display a complex dialog box without border using panelId parameter
        /// </summary>
        /// <param name="panelId">Dialog box panel id</param>
        /// <param name="userData">dialog box user datas</param>
        /// <returns>dialog box datas, can be null </returns>
        public object[] DisplayComplexDialogBoxNoBorder(string panelId, params object[] userData)
        {
            return functionsManager.DisplayComplexDialogBoxNoBorder(panelId, userData);
        }


        /// <summary>
        /// Display a message dialog box. Message, title and buttons are defined by the settings
        /// </summary>
        /// <param name="settings">Settings of message box to display</param>
        /// <param name="textLinesList">Lines of displayed text to display</param>
        /// <returns>selected button in dialog box..</returns>
        public MsgBt DisplayMessageDialogBox(MsgConf settings, List<string> textLinesList)
        {
            return functionsManager.DisplayMessageDialogBox(settings, textLinesList);
        }


        /// <summary>
        /// Display a safety pop up.
        /// Display the message in the popup according to the given parameters.
        /// </summary>
        /// <param name="safetyParams">safety parameters object containing the popup message datas.</param>
        /// <returns>result of the pop up dialog.</returns>
        public object[] DisplaySafetyPopup(SafetyParams safetyParams)
        {
            //This popup is not bordered
            return DisplayComplexDialogBoxNoBorder("SafetyPopup.GenericSafetyDialogBox", safetyParams);
        }


        /// <summary>
        /// Display a safety pop up.
        /// Display the message in the popup according to the given parameters.
        /// </summary>
        /// <param name="safetyMessagesSafetyParameter">safety parameters object containing the popup message datas.</param>
        /// <param name="ePopupButtonType">type of popup to display.</param>
        /// <returns>result of the pop up dialog.</returns>
        public object[] DisplaySafetyPopupParameter(object safetyMessagesSafetyParameter, object ePopupButtonType)
        {

            //This popup is not bordered
            return DisplayComplexDialogBoxNoBorder("SafetyPopup.GenericSafetyDialogBox",
                                                   safetyMessagesSafetyParameter, ePopupButtonType);
        }


        /// <summary>
        /// Display a file dialog box.
        /// </summary>
        /// <param name="fileDialogSettings">Parameters regarding the file dialog box design.</param>
        public object[] DisplayFileDialogBox(FileDialogSettings fileDialogSettings)
        {
            // The settings object is passed both to select the panel, by its FileDialogId, and as
            // user data.
            return DisplayComplexDialogBox(fileDialogSettings.FileDialogId, fileDialogSettings);
        }


        /// <summary>
        /// Display the private file select dialog box.
        /// <para>Contrary to the usual private dialog, this one is actually modal.</para>
        /// </summary>
        /// <param name="fileDialogSettings">Parameters regarding the file dialog box design.</param>
        public string[] DisplayOpenFileDialogBox(FileDialogSettings fileDialogSettings)
        {
            string[] fileNames = new string[0];

            // Only the "OpenFileDialog" id opens the Windows Forms picker; any other id returns an
            // empty array without showing anything.
            if (fileDialogSettings.FileDialogId == "OpenFileDialog")
            {
                using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
                {
                    openFileDialog.InitialDirectory = fileDialogSettings.InitialDirectory;
                    openFileDialog.Filter = fileDialogSettings.Filter;
                    openFileDialog.Multiselect = fileDialogSettings.MultiSelect;
                    // Restores the process working directory after the dialog closes, so relative
                    // data paths elsewhere keep resolving.
                    openFileDialog.RestoreDirectory = true;
                    // Cancel or close returns the empty array, never null.
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (openFileDialog.Multiselect)
                        {
                            fileNames = new string[openFileDialog.FileNames.Length];
                            for (int i = 0; i < openFileDialog.FileNames.Length; i++)
                            {
                                fileNames[i] = openFileDialog.FileNames[i];
                            }
                        }
                        else
                        {
                            fileNames = new string[] { openFileDialog.FileName };
                        }
                    }
                }
            }
            return fileNames;
        }


        /// <summary>
        /// Suspends all functions
        /// </summary>
        public void SuspendAllFunctions()
        {
            functionsManager.SuspendAllFunctions();
        }


        /// <summary>
        /// Restore all functions
        /// </summary>
        public void RestoreAllFunctions()
        {
            functionsManager.RestoreAllFunctions();
        }


        /// <summary>
        /// Execute function passed as parameter in the context of the specified Launcher.
        /// </summary>
        /// <param name="functionId">Requested function Id.</param>
        /// <param name="asynchronousServiceLauncher">Launcher client executing the function.</param>
        /// <returns></returns>
        public bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher asynchronousServiceLauncher)
        {
            return functionsManager.ExecuteFunctionId(functionId, asynchronousServiceLauncher);
        }


        /// <summary>
        /// Check if a dialog box is available for the panel panelId.
        /// </summary>
        /// <param name="panelId"></param>
        /// <returns></returns>
        public bool IsDisplayComplexDialogBoxAvailable(string panelId)
        {
            return functionsManager.IsDisplayComplexDialogBoxAvailable(panelId);
        }
        #endregion
    }
}
