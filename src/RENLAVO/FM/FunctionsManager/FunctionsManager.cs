using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DependenciesEngine;
using GUILibraryInterfaces.DialogBox;
using GUIManager.Architecture;
using ParametersManager.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.FM.Information;

namespace RENLAVO.FM.FunctionsManager
{
    /// <summary>
    /// The functions provider of the functions manager brick. A functions model is an XML
    /// document of Functions groups holding Function elements (name, label, help, an optional
    /// operationPhase) whose Status element carries the states (enabled, hidden, checked,
    /// separator); a state is read and changed by its path, e.g. "Status.enabled". Each loaded
    /// function gets a DTM function id, unique in the manager. A function runs the service
    /// registered for it, or else the service of the same id as the function.
    /// </summary>
    public class FunctionsManager : FunctionalPort, IFunctionsProvider
    {
        /// <summary>
        /// Data the brick hands to Initialize.
        /// </summary>
        public struct InitializationDatas
        {
            public IKernel kernel;
            public string brickFullId;
            public IParametersManagerPort parametersManager;
            public IDependenciesEngine dependenciesEngine;
            public IGUIManagerPort guiManager;
            public IServicesManager servicesManager;
            public string functionsManagerDatasModelId;
            public string userProfilAttributePath;
            public string operationPhaseAttributePath;
        }

        private const string FunctionsListChangedEvent = "FunctionsListChanged";
        private const string FunctionElement = "Function";
        private const string FunctionsElement = "Functions";
        private const string NameAttribute = "name";
        private const string FunctionIdAttribute = "functionId";
        private const string OperationPhaseAttribute = "operationPhase";
        private const string EnabledPath = "Status.enabled";
        private const string HiddenPath = "Status.hidden";

        private readonly object sync = new object();
        private readonly Dictionary<string, XmlDocument> models = new Dictionary<string, XmlDocument>();
        private readonly Dictionary<XmlElement, string> functionServices = new Dictionary<XmlElement, string>();
        private readonly Dictionary<string, OwnerUI> dialogBoxFunctions = new Dictionary<string, OwnerUI>();
        private Dictionary<XmlElement, string> suspendedStates;
        private int lastFunctionDtmId;
        private bool notificationsEnabled;
        private InitializationDatas datas;

        public FunctionsManager(FunctionsManagerBrick owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Told of the border style of the private dialogs.
        /// </summary>
        public PrivateDialogBorderStyleInfo DialogBorderStyleInfo { get; set; }

        /// <summary>
        /// The current user profile, as SetUserProfile gave it.
        /// </summary>
        public string UserProfile { get; private set; }

        public void Initialize(InitializationDatas initializationDatas)
        {
            datas = initializationDatas;
        }

        protected override void DoRelease()
        {
            lock (sync)
            {
                models.Clear();
                functionServices.Clear();
            }
        }

        #region Models

        public string LoadFunctionsModelFile(string modelId, string functionsModelFilePath, string dependenciesFilePath)
        {
            XmlDocument model = new XmlDocument();
            model.Load(functionsModelFilePath);
            return AddModel(modelId, model, dependenciesFilePath);
        }

        public string LoadFunctionsModelBuffer(string modelId, string functionsModelBuffer, string dependenciesBuffer)
        {
            XmlDocument model = new XmlDocument();
            model.LoadXml(functionsModelBuffer);
            return AddModel(modelId, model, null);
        }

        /// <summary>
        /// Loads a model from a buffer; the module id names the model when no model id is given.
        /// </summary>
        public string LoadFunctionsModelBuffer(string modelId, string moduleId, string functionsModelBuffer, string dependenciesBuffer)
        {
            return LoadFunctionsModelBuffer(string.IsNullOrEmpty(modelId) ? moduleId : modelId, functionsModelBuffer, dependenciesBuffer);
        }

        /// <summary>
        /// Gives each function of the model its DTM function id and keeps the model under its id;
        /// the dependencies file goes to the dependencies engine. Returns the model id.
        /// </summary>
        private string AddModel(string modelId, XmlDocument model, string dependenciesFilePath)
        {
            lock (sync)
            {
                if (models.ContainsKey(modelId))
                {
                    throw new ArgumentException("The functions model '" + modelId + "' is already loaded.", nameof(modelId));
                }
                foreach (XmlElement function in model.GetElementsByTagName(FunctionElement))
                {
                    function.SetAttribute(FunctionIdAttribute, (++lastFunctionDtmId).ToString(CultureInfo.InvariantCulture));
                }
                models.Add(modelId, model);
                foreach (XmlElement function in Functions(model))
                {
                    XmlElement status = function.SelectSingleNode("Status") as XmlElement;
                    foreach (XmlAttribute state in status?.Attributes.Cast<XmlAttribute>() ?? Enumerable.Empty<XmlAttribute>())
                    {
                        MirrorState(function, "Status." + state.Name, state.Value);
                    }
                }
            }
            if (!string.IsNullOrEmpty(dependenciesFilePath) && datas.dependenciesEngine != null)
            {
                datas.dependenciesEngine.LoadDependenciesFile(dependenciesFilePath, true);
            }
            NotifyFunctionsListChanged();
            return modelId;
        }

        public void UnloadFunctionsModel(string modelId)
        {
            lock (sync)
            {
                XmlDocument model;
                if (!models.TryGetValue(modelId, out model))
                {
                    return;
                }
                foreach (XmlElement function in model.GetElementsByTagName(FunctionElement))
                {
                    functionServices.Remove(function);
                }
                models.Remove(modelId);
            }
            NotifyFunctionsListChanged();
        }

        private XmlElement GetFunction(string modelId, string functionModelId)
        {
            XmlDocument model;
            if (!models.TryGetValue(modelId, out model))
            {
                throw new KeyNotFoundException("No functions model '" + modelId + "' is loaded.");
            }
            XmlElement function = Functions(model).FirstOrDefault(f => f.GetAttribute(NameAttribute) == functionModelId);
            if (function == null)
            {
                throw new KeyNotFoundException("The functions model '" + modelId + "' has no function '" + functionModelId + "'.");
            }
            return function;
        }

        private XmlElement GetFunction(int functionDtmId)
        {
            string id = functionDtmId.ToString(CultureInfo.InvariantCulture);
            return models.Values.SelectMany(Functions).FirstOrDefault(f => f.GetAttribute(FunctionIdAttribute) == id);
        }

        private IEnumerable<XmlElement> FunctionsNamed(IEnumerable<string> functionsNames)
        {
            HashSet<string> names = new HashSet<string>(functionsNames.Where(n => n != null));
            return models.Values.SelectMany(Functions).Where(f => names.Contains(f.GetAttribute(NameAttribute))).ToList();
        }

        private static IEnumerable<XmlElement> Functions(XmlDocument model)
        {
            return model.GetElementsByTagName(FunctionElement).Cast<XmlElement>();
        }

        #endregion

        #region States

        /// <summary>
        /// The state's element (the path's first part, made when missing) and attribute name.
        /// </summary>
        private static XmlElement StateElement(XmlElement function, string attributePath, out string attributeName)
        {
            int separator = attributePath.LastIndexOf('.');
            if (separator < 0)
            {
                attributeName = attributePath;
                return function;
            }
            attributeName = attributePath.Substring(separator + 1);
            XmlElement element = function;
            foreach (string part in attributePath.Substring(0, separator).Split('.'))
            {
                XmlElement child = element[part];
                if (child == null)
                {
                    child = function.OwnerDocument.CreateElement(part);
                    element.AppendChild(child);
                }
                element = child;
            }
            return element;
        }

        private static string ReadState(XmlElement function, string attributePath)
        {
            string attributeName;
            XmlElement element = StateElement(function, attributePath, out attributeName);
            return element.HasAttribute(attributeName) ? element.GetAttribute(attributeName) : null;
        }

        /// <summary>
        /// Sets the state; a boolean is kept as "true" or "false". True when the value changed.
        /// </summary>
        private bool WriteState(XmlElement function, string attributePath, string newState)
        {
            bool boolean;
            if (bool.TryParse(newState, out boolean))
            {
                newState = XmlConvert.ToString(boolean);
            }
            string attributeName;
            XmlElement element = StateElement(function, attributePath, out attributeName);
            if (element.GetAttribute(attributeName) == newState && element.HasAttribute(attributeName))
            {
                return false;
            }
            element.SetAttribute(attributeName, newState);
            MirrorState(function, attributePath, newState);
            return true;
        }

        /// <summary>
        /// Keeps the parameters model of the functions (the one the brick's parameters manager holds
        /// under the functions model's id) in step with a state: the state "Status.enabled" of a
        /// function F in the group G of the frame's menu M is the attribute
        /// MDL#model|CFG#G|CFG#F|PRM#Status|ATB#enabled; the menu's own name is no part of the path.
        /// </summary>
        private void MirrorState(XmlElement function, string attributePath, string state)
        {
            IParametersManagerPort parameters = datas.parametersManager;
            string modelId = models.FirstOrDefault(m => m.Value == function.OwnerDocument).Key;
            string[] stateParts = attributePath.Split('.');
            if (parameters == null || modelId == null || stateParts.Length != 2)
            {
                return;
            }
            List<string> configurations = new List<string>();
            for (XmlElement element = function; element != null && element.ParentNode is XmlElement; element = (XmlElement)element.ParentNode)
            {
                if (element.ParentNode != function.OwnerDocument.DocumentElement)
                {
                    configurations.Insert(0, "CFG#" + element.GetAttribute(NameAttribute));
                }
            }
            string path = "MDL#" + modelId + "|" + string.Join("|", configurations) + "|PRM#" + stateParts[0] + "|ATB#" + stateParts[1];
            parameters.GetAttribute(path)?.ChangeFromString(this, state, true);
        }

        private static bool IsTrue(XmlElement function, string attributePath)
        {
            bool value;
            return bool.TryParse(ReadState(function, attributePath), out value) && value;
        }

        /// <summary>
        /// Changes the state of a loaded function; a function no loaded model holds has no state to
        /// change, and nothing happens.
        /// </summary>
        public void ChangeFunctionState(string modelId, string functionModelId, string attributePath, string newState)
        {
            bool changed;
            lock (sync)
            {
                XmlDocument model;
                XmlElement function = models.TryGetValue(modelId, out model)
                    ? Functions(model).FirstOrDefault(f => f.GetAttribute(NameAttribute) == functionModelId)
                    : null;
                changed = function != null && WriteState(function, attributePath, newState);
            }
            if (changed)
            {
                NotifyFunctionsListChanged();
            }
        }

        /// <summary>
        /// The state as a bool when it is one, else its text; null when the function has no such
        /// state.
        /// </summary>
        public object GetFunctionState(string modelId, string functionModelId, string attributePath)
        {
            string value;
            lock (sync)
            {
                value = ReadState(GetFunction(modelId, functionModelId), attributePath);
            }
            bool boolean;
            return bool.TryParse(value, out boolean) ? boolean : value;
        }

        private void ChangeStates(IEnumerable<XmlElement> functions, string attributePath, bool value)
        {
            bool changed = false;
            lock (sync)
            {
                foreach (XmlElement function in functions.ToList())
                {
                    changed |= WriteState(function, attributePath, XmlConvert.ToString(value));
                }
            }
            if (changed)
            {
                NotifyFunctionsListChanged();
            }
        }

        public void EnableFunctions(params string[] functionsNames)
        {
            ChangeStates(FunctionsNamed(functionsNames ?? new string[0]), EnabledPath, true);
        }

        public void DisableFunctions(params string[] functionsNames)
        {
            ChangeStates(FunctionsNamed(functionsNames ?? new string[0]), EnabledPath, false);
        }

        public void ShowFunctions(params string[] functionsNames)
        {
            ChangeStates(FunctionsNamed(functionsNames ?? new string[0]), HiddenPath, false);
        }

        public void HideFunctions(params string[] functionsNames)
        {
            ChangeStates(FunctionsNamed(functionsNames ?? new string[0]), HiddenPath, true);
        }

        public void DisableAllFunctions()
        {
            ChangeStates(models.Values.SelectMany(Functions), EnabledPath, false);
        }

        /// <summary>
        /// Disables and hides every function.
        /// </summary>
        public void ProhibitAllFunctions()
        {
            DisableAllFunctions();
            ChangeStates(models.Values.SelectMany(Functions), HiddenPath, true);
        }

        /// <summary>
        /// Keeps the enabled state of every function, then disables them all until
        /// RestoreAllFunctions. A second suspension keeps the states of the first.
        /// </summary>
        public void SuspendAllFunctions()
        {
            lock (sync)
            {
                if (suspendedStates == null)
                {
                    suspendedStates = models.Values.SelectMany(Functions).ToDictionary(f => f, f => ReadState(f, EnabledPath));
                }
            }
            DisableAllFunctions();
        }

        /// <summary>
        /// Gives back the enabled states kept by SuspendAllFunctions.
        /// </summary>
        public void RestoreAllFunctions()
        {
            bool changed = false;
            lock (sync)
            {
                if (suspendedStates == null)
                {
                    return;
                }
                foreach (KeyValuePair<XmlElement, string> state in suspendedStates)
                {
                    string attributeName;
                    XmlElement element = StateElement(state.Key, EnabledPath, out attributeName);
                    if (state.Value == null)
                    {
                        element.RemoveAttribute(attributeName);
                        changed = true;
                    }
                    else
                    {
                        changed |= WriteState(state.Key, EnabledPath, state.Value);
                    }
                }
                suspendedStates = null;
            }
            if (changed)
            {
                NotifyFunctionsListChanged();
            }
        }

        public void SetUserProfile(string userProfile)
        {
            UserProfile = userProfile;
        }

        /// <summary>
        /// While enabled, every change of the functions list is sent as a FunctionsListChanged
        /// event.
        /// </summary>
        public void EnableNotifications(bool enabled)
        {
            notificationsEnabled = enabled;
        }

        private void NotifyFunctionsListChanged()
        {
            if (notificationsEnabled && datas.servicesManager != null)
            {
                datas.servicesManager.NotifyEvent(FunctionsListChangedEvent);
            }
        }

        #endregion

        #region Functions list and execution

        /// <summary>
        /// The functions of every model, as a ProvidedFunctions buffer of their Functions groups;
        /// with an operation phase, a function or group whose operationPhase attribute names
        /// others is left out.
        /// </summary>
        public string GetFunctionsList(string operationPhase)
        {
            StringBuilder buffer = new StringBuilder();
            using (XmlWriter writer = Tools.Xml.Writing.CreateXmlWriter(true, false, buffer))
            {
                Tools.Xml.Writing.StartBuffer(writer, "ProvidedFunctions");
                lock (sync)
                {
                    foreach (XmlDocument model in models.Values)
                    {
                        foreach (XmlElement group in model.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name == FunctionsElement))
                        {
                            if (InPhase(group, operationPhase))
                            {
                                XmlElement copy = (XmlElement)group.CloneNode(true);
                                RemoveOtherPhases(copy, operationPhase);
                                copy.WriteTo(writer);
                            }
                        }
                    }
                }
                Tools.Xml.Writing.CloseBuffer(writer);
            }
            return buffer.ToString();
        }

        private static bool InPhase(XmlElement element, string operationPhase)
        {
            string phases = element.GetAttribute(OperationPhaseAttribute);
            return string.IsNullOrEmpty(operationPhase) || phases.Length == 0
                || phases.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Contains(operationPhase);
        }

        private static void RemoveOtherPhases(XmlElement group, string operationPhase)
        {
            foreach (XmlElement element in group.SelectNodes(".//" + FunctionElement + "|.//" + FunctionsElement).Cast<XmlElement>().ToList())
            {
                if (!InPhase(element, operationPhase))
                {
                    element.ParentNode.RemoveChild(element);
                }
            }
        }

        public void RegisterFunctionService(string modelId, string functionModelId, string serviceId)
        {
            lock (sync)
            {
                functionServices[GetFunction(modelId, functionModelId)] = serviceId;
            }
        }

        public void UnregisterFunctionService(string modelId, string functionModelId)
        {
            lock (sync)
            {
                functionServices.Remove(GetFunction(modelId, functionModelId));
            }
        }

        private string ServiceOf(XmlElement function)
        {
            string serviceId;
            return functionServices.TryGetValue(function, out serviceId) ? serviceId : function.GetAttribute(NameAttribute);
        }

        /// <summary>
        /// The service the function runs, or null for an unknown DTM function id.
        /// </summary>
        public string GetFunctionService(int functionDtmId)
        {
            lock (sync)
            {
                XmlElement function = GetFunction(functionDtmId);
                return function == null ? null : ServiceOf(function);
            }
        }

        /// <summary>
        /// Runs the service of an enabled function of the operation phase: a synchronous one
        /// returns the state changes it answers (its first result, when text); an asynchronous one
        /// is started. Null when nothing ran or no change is asked.
        /// </summary>
        public string RequestFunctionExecution(int functionDtmId, string operationPhase)
        {
            string serviceId;
            lock (sync)
            {
                XmlElement function = GetFunction(functionDtmId);
                if (function == null || !IsTrue(function, EnabledPath) || !InPhase(function, operationPhase))
                {
                    return null;
                }
                serviceId = ServiceOf(function);
            }
            object[] result = RunService(serviceId, null, out _);
            return result != null && result.Length != 0 ? result[0] as string : null;
        }

        public bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher asynchronousServiceLauncher)
        {
            return ExecuteFunctionId(functionId, asynchronousServiceLauncher, out _);
        }

        /// <summary>
        /// Runs the service of the function (asynchronously for the launcher when it is an
        /// asynchronous one), or, when no service has that id and a panel is registered under it,
        /// shows that panel as the function's screen. A function of a loaded model must be enabled;
        /// a function no model holds runs the service of its id. False when nothing ran.
        /// </summary>
        public bool ExecuteFunctionId(string functionId, IAsynchronousServiceLauncher asynchronousServiceLauncher, out ServiceResult serviceResult)
        {
            string serviceId = functionId;
            lock (sync)
            {
                XmlElement function = FunctionsNamed(new[] { functionId }).FirstOrDefault();
                if (function != null)
                {
                    if (!IsTrue(function, EnabledPath))
                    {
                        serviceResult = ServiceResult.ServiceRejected;
                        return false;
                    }
                    serviceId = ServiceOf(function);
                }
            }
            RunService(serviceId, asynchronousServiceLauncher, out serviceResult);
            if (serviceResult != ServiceResult.ServiceAccepted && IsDisplayComplexDialogBoxAvailable(serviceId))
            {
                DisplayComplexDialogBox(serviceId);
                serviceResult = ServiceResult.ServiceAccepted;
            }
            return serviceResult == ServiceResult.ServiceAccepted;
        }

        private object[] RunService(string serviceId, IAsynchronousServiceLauncher launcher, out ServiceResult serviceResult)
        {
            IServicesManager services = datas.servicesManager;
            object[] result = null;
            serviceResult = ServiceResult.ServiceRejected;
            if (services == null || string.IsNullOrEmpty(serviceId))
            {
                return null;
            }
            if (services.AsynchronousServiceRegistered(serviceId))
            {
                if (services.Start(serviceId, launcher))
                {
                    serviceResult = ServiceResult.ServiceAccepted;
                }
            }
            else if (services.SynchronousServiceRegistered(serviceId))
            {
                result = services.ExecuteInternalService(serviceId);
                serviceResult = ServiceResult.ServiceAccepted;
            }
            return result;
        }

        #endregion

        #region Dialog boxes

        private const string SafetyPopupPanelId = "SafetyPopup.GenericSafetyDialogBox";

        /// <summary>
        /// Shows a dialog box panel through the GUI manager, telling the border style information
        /// first. Null when no GUI manager or no such panel.
        /// </summary>
        private object[] DisplayDialogBox(string panelId, bool showBorder, object[] userData)
        {
            DialogBorderStyleInfo?.DisplayBorderStyle(showBorder);
            return datas.guiManager?.DisplayComplexDialogBox(panelId, showBorder, userData);
        }

        public object[] DisplayComplexDialogBox(string panelId, params object[] userData)
        {
            return DisplayDialogBox(panelId, true, userData);
        }

        public object[] DisplayComplexDialogBoxNoBorder(string panelId, params object[] userData)
        {
            return DisplayDialogBox(panelId, false, userData);
        }

        public bool IsDisplayComplexDialogBoxAvailable(string panelId)
        {
            return datas.guiManager != null && datas.guiManager.GetPanelData(panelId) != null;
        }

        [Obsolete("Use the method object[] DisplaySafetyPopup(object showBorder, SafetyParams safetyParams)")]
        public object[] DisplaySafetyPopup(SafetyParams safetyParams)
        {
            return DisplayComplexDialogBoxNoBorder(SafetyPopupPanelId, safetyParams);
        }

        public object[] DisplaySafetyPopup(object showBorder, SafetyParams safetyParams)
        {
            return DisplayDialogBox(SafetyPopupPanelId, Convert.ToBoolean(showBorder, CultureInfo.InvariantCulture), new object[] { safetyParams });
        }

        [Obsolete("Use the method object[] DisplaySafetyPopupParameter(object showBorder, SafetyParams safetyParams, object ePopupButtonType)")]
        public object[] DisplaySafetyPopupParameter(object safetyMessagesSafetyParameter, object ePopupButtonType)
        {
            return DisplayComplexDialogBoxNoBorder(SafetyPopupPanelId, safetyMessagesSafetyParameter, ePopupButtonType);
        }

        public object[] DisplaySafetyPopupParameter(object showBorder, object safetyMessagesSafetyParameter, object ePopupButtonType)
        {
            return DisplayDialogBox(SafetyPopupPanelId, Convert.ToBoolean(showBorder, CultureInfo.InvariantCulture), new[] { safetyMessagesSafetyParameter, ePopupButtonType });
        }

        public object[] DisplayFileDialogBox(FileDialogSettings fileDialogSettings)
        {
            return DisplayComplexDialogBox(fileDialogSettings.FileDialogId, fileDialogSettings);
        }

        /// <summary>
        /// Records the window whose buttons a functions model defines.
        /// </summary>
        public void RegisterDialogBoxFunctions(string modelId, OwnerUI uiOwner)
        {
            lock (sync)
            {
                dialogBoxFunctions[modelId] = uiOwner;
            }
        }

        public void UnregisterDialogBoxFunctions(string modelId, OwnerUI uiOwner)
        {
            lock (sync)
            {
                OwnerUI registered;
                if (dialogBoxFunctions.TryGetValue(modelId, out registered) && registered == uiOwner)
                {
                    dialogBoxFunctions.Remove(modelId);
                }
            }
        }

        /// <summary>
        /// Shows the lines in a message box with the settings' title, icon and buttons, and
        /// returns the button the user chose.
        /// </summary>
        public MsgBt DisplayMessageDialogBox(MsgConf settings, List<string> textLinesList)
        {
            MessageBoxButtons buttons = ButtonsOf(settings.buttonsList);
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1;
            int defaultIndex = Array.IndexOf(ResultsOf(buttons), ResultOf(settings.defaultResultButton));
            if (defaultIndex == 1)
            {
                defaultButton = MessageBoxDefaultButton.Button2;
            }
            else if (defaultIndex == 2)
            {
                defaultButton = MessageBoxDefaultButton.Button3;
            }
            DialogResult result = MessageBox.Show(string.Join(Environment.NewLine, textLinesList ?? new List<string>()), settings.title,
                buttons, IconOf(settings.iconType), defaultButton);
            return ButtonOf(result);
        }

        private static MessageBoxButtons ButtonsOf(MsgStyle style)
        {
            switch (style)
            {
                case MsgStyle.AbortRetryIgnore: return MessageBoxButtons.AbortRetryIgnore;
                case MsgStyle.Ok: return MessageBoxButtons.OK;
                case MsgStyle.RetryCancel: return MessageBoxButtons.RetryCancel;
                case MsgStyle.YesNo: return MessageBoxButtons.YesNo;
                case MsgStyle.YesNoCancel: return MessageBoxButtons.YesNoCancel;
                default: return MessageBoxButtons.OKCancel;
            }
        }

        private static DialogResult[] ResultsOf(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.OK: return new[] { DialogResult.OK };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                default: return new[] { DialogResult.OK, DialogResult.Cancel };
            }
        }

        private static MessageBoxIcon IconOf(MsgIco icon)
        {
            switch (icon)
            {
                case MsgIco.Exclamation: return MessageBoxIcon.Exclamation;
                case MsgIco.Question: return MessageBoxIcon.Question;
                case MsgIco.Stop: return MessageBoxIcon.Stop;
                default: return MessageBoxIcon.Information;
            }
        }

        private static DialogResult ResultOf(MsgBt button)
        {
            switch (button)
            {
                case MsgBt.Abort: return DialogResult.Abort;
                case MsgBt.Retry: return DialogResult.Retry;
                case MsgBt.Ignore: return DialogResult.Ignore;
                case MsgBt.Cancel: return DialogResult.Cancel;
                case MsgBt.Yes: return DialogResult.Yes;
                case MsgBt.No: return DialogResult.No;
                default: return DialogResult.OK;
            }
        }

        private static MsgBt ButtonOf(DialogResult result)
        {
            switch (result)
            {
                case DialogResult.Abort: return MsgBt.Abort;
                case DialogResult.Retry: return MsgBt.Retry;
                case DialogResult.Ignore: return MsgBt.Ignore;
                case DialogResult.Yes: return MsgBt.Yes;
                case DialogResult.No: return MsgBt.No;
                case DialogResult.Cancel: return MsgBt.Cancel;
                default: return MsgBt.Ok;
            }
        }

        #endregion
    }
}
