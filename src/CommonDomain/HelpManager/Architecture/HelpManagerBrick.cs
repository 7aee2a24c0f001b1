/*
 * A brick that loads help data for one owner and answers help requests for that owner's controls.
 * RegisterHelpBrick feeds the help parameter model and the help menu XML into a HelpAccessor.
 * GetHelpData then turns a display id into a file path, navigation type, help context and MIME
 * type, and falls back to the default language when the localized file is missing. TreatFilePath
 * makes the menu's relative path absolute and may redirect it to a help folder read from the
 * registry. GetHelpData returns null before RegisterHelpBrick has run and again after
 * UnRegisterHelp.
 */
using System;
using System.IO;

using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using System.Xml;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Informations;       
using ArchitectureLayer.Services;
using ParametersManager.Architecture;
using CommonDomain.HelpManager.Descriptors;
using CommonDomain.HelpManager.Common;
using ArchitectureLayer.Configuration;
using ArchitectureLayer.Languages;
using ParametersManager.Valorizations.Attributes;
using ProductDatabaseAccess;
using System.Runtime.InteropServices;

namespace CommonDomain.HelpManager.Architecture
{
    public class HelpManagerBrick : Brick
    {
        #region Public Members

        /// <summary>
        /// Required consumed port; RegisterHelpBrick loads the help model through it, and when it
        /// is null RegisterHelpBrick only warns.
        /// </summary>
        [ConsumedPort(Constants._PARAMETER_MANAGER_PORT_ID, InitializationRequired.Required)]
        public IParametersManagerPort parameterPort;

        #endregion

        #region Private Members

        /// <summary>
        /// Used when there is not exactly one language manager, and as the fallback when the
        /// localized help file is missing.
        /// </summary>
        private const string DefaultLanguage = "1033";

        /// <summary>
        /// Created on the first RegisterHelpBrick and set to null by UnRegisterHelp; GetHelpData
        /// returns null while it is null.
        /// </summary>
        private HelpAccessor objHelpAccessor;
        /// <summary>
        /// Id of the last registered owner, overwritten by each registration. It is used both as
        /// the help configuration key and as the top-level device key of the menu, so the model's
        /// configuration id and the menu's first Device ID must equal it.
        /// </summary>
        private string OwnerID;

        /// <summary>
        /// Extra Data Paramater Manager Port
        /// </summary>
        private IParametersManagerPort extraDataParametersManager;
        /// <summary>
        /// Looked up lazily by TreatFilePath and kept once found; while the extra data model is
        /// absent, the lookup is repeated on each call.
        /// </summary>
        private IAttribute toolNameAttr;

        [ProvidedPort(Constants._HELP_MANAGER_PORT_ID)]
        public IHelpManagerPort iHelpManagerPort;

        private string unityHelpPath;

        #endregion

        #region Internal Methods
        /// <summary>
        /// An existing accessor is reused, so registering the same model or menu twice throws from
        /// the accessor's dictionary Add calls. An empty help XML skips both the model and the
        /// menu. Malformed menu XML throws an XmlException here, before the accessor sees it.
        /// </summary>
        public void RegisterHelpBrick(IArchitectureElement owner, string HelpXmlBuffer, string HelpMenuXmlBuffer)
        {
            if (objHelpAccessor == null)
            {
                objHelpAccessor = new HelpAccessor();
            }
            OwnerID = owner.Id;
            if (!(String.IsNullOrEmpty(HelpXmlBuffer)))
            {
                if (this.parameterPort != null)
                {
                    parameterPort.LoadModelFromResource(HelpXmlBuffer, null);
                    objHelpAccessor.InitializeHelpParameters(parameterPort.GetModel(Constants._HELPMODEL_ID), kernel);

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(HelpMenuXmlBuffer);
                    objHelpAccessor.InitializeHelpMenu(doc.OuterXml);
                }
                else
                {
                    // Nothing is loaded; the warning text is the ArgumentNullException message
                    // built around the _EXCEPTION_PARAMETERPORT name.
                    Notify(ErrorLevel.warning, new ArgumentNullException(Constants._EXCEPTION_PARAMETERPORT).Message);
                }
            }
        }
        /// <summary>
        /// The owner argument is ignored: the whole accessor is dropped, so GetHelpData returns
        /// null until RegisterHelpBrick runs again.
        /// </summary>
        internal void UnRegisterHelp(IArchitectureElement owner)
        {
            objHelpAccessor = null;
        }
        #endregion

        #region Public Methods

        private void iHelpManagerPort_HelpManualActionEvents(string TopicId)
        {
        }

        // FB 107940
		public object[] GetHelpData(string displayID)
        {
            // Result slots: 0 path, 1 navigation type, 2 help context, 3 MIME type. When no
            // localized entry matches the sub-device, the array comes back with all four slots
            // null. A CHM entry that fails validation, or whose validation service is not
            // registered, returns null instead.
            bool isOptionModuleHelp = false;
            object[] displayData = new object[4];
            if (objHelpAccessor == null)
            {
                return null;
            }

            // Language set from common location
            string currentLanguage = this.GetCurrentLanguageSet();

            // Option board ids carry a 13-character prefix; it is removed, and the file is then
            // resolved under the program data folder instead of the bin folder.
            if (displayID.StartsWith("OptionBoard::"))
            {
                displayID = displayID.Substring(13);
                isOptionModuleHelp = true;
            }

            // FB107940
            string controlId = objHelpAccessor.ChangeSubDeviceIdByLanguage(displayID);

            // FB107940
            ILocalizedInfo localizedInfo = objHelpAccessor.GetSubDeviceHelpPath(OwnerID, controlId, currentLanguage);
            
            // FB107940
            displayID = objHelpAccessor.ChangeSubDeviceIdByLanguage1(displayID, currentLanguage);

            // controlId is the text before the first '::' and is the sub-device key in the menu.
            // displayID keeps its full form, and a three-part id gets its last part set to the
            // current language: 'Ctrl::Page::1036' with language '1033' gives controlId 'Ctrl' and
            // displayID 'Ctrl::Page::1033'.
            if (localizedInfo != null)
            {
                string path = TreatFilePath(localizedInfo.Path, currentLanguage, isOptionModuleHelp);
                
                // FB 107940
                // We need to check now that selected laguage file is there or not, if it is not
                // there we will use en-US
                if (!File.Exists(path))
                {
                    // The sub-device is looked up again under the default language; when it is
                    // found, both the path and the language part of displayID switch to it. When
                    // it is not found, the missing path is returned as it is.
                    ILocalizedInfo localizedInfo2 = objHelpAccessor.GetSubDeviceHelpPath(OwnerID, controlId, DefaultLanguage);
                    if (localizedInfo2 != null)
                    {
                        displayID = objHelpAccessor.ChangeSubDeviceIdByLanguage1(displayID, DefaultLanguage);
                        path = TreatFilePath(localizedInfo2.Path, DefaultLanguage, isOptionModuleHelp);
                    }
                }
                // End FB 107940

                displayData[0] = path;
                uint navigationType;
                // The help context is looked up with the full displayID, so its language part must
                // match a key loaded from the model or from the custom help file.
                string format = objHelpAccessor.GetHelpContext(OwnerID, displayID, out navigationType);

                displayData[1] = navigationType;
                displayData[2] = format;
                // The MIME type comes from the current-language entry, even when the path was
                // switched to the default language.
                displayData[3] = localizedInfo.MimeType;

                if (localizedInfo?.MimeType is Constants._FILE_TYPE_CHM)
                {
                    // Check Windows Help is enabled or not
                    // Validate CHM File
                    if (kernel?.ServicesManager?.SynchronousServiceRegistered("ValidateHelpFileService") == true)
                    {
                        object[] chmParams = new object[] { path };
                        // The service receives the resolved path; the data is kept only when the
                        // first result is a boolean true.
                        object[] isValidChmFile = kernel.ServicesManager.ExecuteInternalService("ValidateHelpFileService", chmParams);

                        if (isValidChmFile?[0] is bool && (bool)isValidChmFile[0])
                        {
                            // Valid HLP
                            // do nothing
                        }
                        else
                        {
                            // Invalid HLP File
                            displayData = null;
                        }
                    }
                    else
                    {
                        displayData = null;
                    }
                }
            }

            return displayData;
        }

        // supporting method to make the help path modifications. 
        // for Unity chm files, path should point to the respective languge folder (LanguageCode) under Install
        // Other products will point to the local path
        private string TreatFilePath(string relativePath, string currentLanguage, bool isOptionModuleHelp)
        {
            // Builds an absolute path from the menu's relative path. When the tool name has the
            // prefix checked below and a registry help folder is set, the method uses
            // folder\language\file name if that file exists. For example, relative 'help\x.chm',
            // folder 'D:\Help' and language '1033' give 'D:\Help\1033\x.chm'.
            string path = string.Empty;

            if (isOptionModuleHelp)
            {
                // For Option module we store chm file in program data.
                path = kernel.GetProgramDataFolderPath(relativePath);
            }
            else
            {
                path = kernel.GetFullAbsoluteBinPath(relativePath);
            }

            // Within Unity, help are difined in interleavedfile 
            // The path needs to be Pointed to Unity Path for loading help files
            if(toolNameAttr == null)
            {
                // Extra Data PM is Present in Each Product. This is not the case for DDT Driver. 
                string extraDataModelId = kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                // The extra data brick is found by the domain id plus a fixed model path; when it
                // is absent the attribute stays null.
                ParametersManagerBrick extraDataBrick = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(extraDataModelId);
                if(extraDataBrick != null)
                    this.toolNameAttr = extraDataBrick.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#FdtToolIdentification|ATB#Name") as IAttribute;
            }

            string unityPath = null; 
        	if(this.toolNameAttr != null && this.toolNameAttr.AsString().StartsWith("Unity"))
            {
                unityPath = this.GetUnityHelpPath();
                if(!String.IsNullOrEmpty(unityPath))
                {
                    unityPath = Path.Combine(unityPath, currentLanguage);
                    string fileName = Path.GetFileName(path);
                    unityPath = Path.Combine(unityPath, fileName);   
                }
            }

            // unityPath stays null when the redirect does not apply, and File.Exists returns false
            // for null, so the bin or program data path is kept.
            if (File.Exists(unityPath))
                path = unityPath;

            return path;
        }

        private string GetUnityHelpPath()
        {
            // Reads the HelpPath value of the tool's Install key under HKEY_LOCAL_MACHINE, using
            // the Wow6432Node branch when Is64Bit reports true. The result is cached only when it
            // is non-empty, so a missing key or value is read again on each call. toolNameAttr
            // must already be set; TreatFilePath sets it before calling.
            if(String.IsNullOrEmpty(this.unityHelpPath))
            {
                string H_KEY = null;
                if(ProductDataBaseAccess.Is64Bit())
                {
                    H_KEY = String.Format("SOFTWARE\\Wow6432Node\\Zallanex Electric\\{0}\\ProductVersion0\\Install", this.toolNameAttr.AsString());
                }
                else
                {
                    H_KEY = String.Format("SOFTWARE\\Zallanex Electric\\{0}\\ProductVersion0\\Install", this.toolNameAttr.AsString());
                }

                Microsoft.Win32.RegistryKey installKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(H_KEY);
                if(installKey != null)
                    this.unityHelpPath = installKey.GetValue("HelpPath") as string;
            }

            return this.unityHelpPath;
        }
        private string GetCurrentLanguageSet()
        {
            // Zero or several registered language managers both give the default; only a single
            // manager supplies the current id.
            string currentLanguage = DefaultLanguage;
            IList<ILanguagesManager> iLanguagesManagerList = kernel.ElementsProvider.GetElements<ILanguagesManager>();
            if (iLanguagesManagerList.Count == 1)
            {
                currentLanguage = iLanguagesManagerList[0].GetCurrentLanguageId();
            }
            return currentLanguage;
        }
        #endregion

        #region IBrick Members

        protected override void Loading(System.Xml.XmlDocument architectureElementConfiguration)
        {
            // The port wraps this brick so its calls are forwarded here, and it must exist before
            // the handler is attached.
            this.iHelpManagerPort = new HelpManagerPort(this);
            iHelpManagerPort.HelpManualActionEvents += new Delegates.HelpManualActionHandler(iHelpManagerPort_HelpManualActionEvents);
        }

        protected override void Initializing()
        {
        }

        protected override void LoadingData(System.Xml.XmlElement dataElement)
        {
        }

        protected override void Releasing()
        {
            // Removing a new delegate over the same method and target detaches the handler added
            // in Loading.
            iHelpManagerPort.HelpManualActionEvents -= new Delegates.HelpManualActionHandler(iHelpManagerPort_HelpManualActionEvents);
        }

        protected override void Saving(System.Xml.XmlElement savedDataElement)
        {
        }

        protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort)
        {
        }

        protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort)
        {

        }

        protected override void DomainInformationsListChanged(string domainId, System.Collections.Generic.List<string> addedInformations, System.Collections.Generic.List<string> removedInformations)
        {
        }

        protected override void RemoteDomainAdded(string addedRemoteDomainId, System.Collections.Generic.List<string> addedRemoteDomainInformationsList)
        {
        }

        protected override void RemoteDomainRemoved(string removedRemoteDomainId)
        {
        }

        public override void BeforeRelease()
        {
        }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }

        protected override void OnLoadContext(XmlElement elementContext)
        {
        }

        #endregion

        #region private methods

        /// <summary>
        /// Notifications
        /// </summary>
        /// <param name="errorLevel"></param>
        /// <param name="message"></param>
        private void Notify(ErrorLevel errorLevel, string message)
        {
            kernel.ServicesManager.NotifyError(errorLevel, message);
        }
        #endregion
    }
}
