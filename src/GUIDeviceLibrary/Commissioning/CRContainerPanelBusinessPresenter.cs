/*
 * Serves a commissioning report wizard panel by answering UI GetInfo and PerformAction requests,
 * building the wizard header tree from a parameter model, and resolving image and assembly paths
 * through the kernel. InitializePresenter has to run first. It reads the panel's XML
 * configuration, loads its Model element into the drive's parameter manager when that model is
 * absent, keeps the model in _wizardPageModel, and obtains the data-model creator from
 * CreateCrModel. UpdateGroupDetails walks the group named by GroupName, and
 * PopulateSubMenuHeaderGroups recurses into subgroups to fill the main headers. Setting
 * ResetCrDetails pushes an event to the HMI.
 */
using CommonFmkBusinessLib.TreeViewScreen.Model;
using RENLAVO.FM.Architecture;
using GUILibraryInterfaces.Common.CommonSharedLibrary;
using GUILibraryInterfaces.UIPresenter;
using GUIManager.Architecture;
using GUIManager.Common;
using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Text;
using UIMessagesLibrary.UISpecificMessages;

namespace GUIDeviceLibrary.Commissioning
{
    public class CRContainerPanelBusinessPresenter : BusinessPresenter
    {
        /// <summary>
        /// Set from CreateCrModel at the end of InitializePresenter; the base CreateCrModel returns
        /// null, so this stays null unless a subclass supplies a creator.
        /// </summary>
        private ICRDataModelCreator CRModelCreator = null;

        /// <summary>
        /// Every set raises the HMI event, even when the value does not change, and the event
        /// carries true rather than the new value.
        /// </summary>
        public bool ResetCrDetails
        {
            get { return _resetCrDetails; }
            set
            {
                _resetCrDetails = value;
                CallNotifyToHmi();
            }
        }
        /// <summary>
        /// Used as the source id of the ResetCRDetails event, separately from the panelId that
        /// responses carry.
        /// </summary>
        public string tPanelId { get; set; } = "CommissiongReportPanel";
        /// <summary>
        /// Folder name resolved through the kernel's bitmaps path when GetBitmapsInfoPath is
        /// requested.
        /// </summary>
        public string BitmapPath { get; set; } = "CAImages";
        /// <summary>
        /// Name of the model group that UpdateGroupDetails reads to build the wizard headers.
        /// </summary>
        public string GroupName { get; set; } = "CRWizardGroups";
        private bool _resetCrDetails = false;

        private void CallNotifyToHmi()
        {
            var newEvent = new EventInfo(tPanelId)
            {
                InfoId = "ResetCRDetails",
                Value = true
            };


            NotifyHMIEventOccured(new UiEventMessage[] { newEvent });
        }


        public CRContainerPanelBusinessPresenter()
        {

        }

        protected ParametersManager.Valorizations.Model.IModel _wizardPageModel = null;

        /// <summary>
        /// Dispatch compares exact runtime types, so derived request types are not matched, and any
        /// other request returns null.
        /// </summary>
        public override UiResponseMessage TreatCurrentRequest(UiRequestMessage request)
        {
            UiResponseMessage response = null;
            if (request.GetType() == typeof(GetInfoRqst))
            {
                string infoId = ((GetInfoRqst)request).InfoId;
                response = GetInfoIdValue(infoId);
            }
            else if (request.GetType() == typeof(PerformActionRqst))
            {
                response = PerformAction(((PerformActionRqst)request).ActionId, ((PerformActionRqst)request).Arguments);
            }

            return response;
        }

        /// <summary>
        /// Method to perform the requested action.
        /// </summary>
        /// <param name="actionId">pass the actionId</param>
        /// <param name="arguments">Need to pass the arguments</param>
        /// <returns></returns>
        public UiResponseMessage PerformAction(string actionId, object arguments)
        {
            // An unknown action id still returns a response with its ActionId and no Result.
            var response = new PerformActionRspExt(panelId) { ActionId = actionId };
            switch (actionId)
            {
                case "ShowDialog":
                    // The value returned by ShowDialog is not placed in the response.
                    ShowDialog(arguments);
                    break;
                case "GetAssemblyPath":
                    {
                        // A non-string argument becomes null through the as cast, and appending
                        // null adds nothing, so the result is the bin path alone.
                        response.Result = GetAssemblyPath(arguments as string);
                    }
                    break;
                case "ResetDataModel":
                    {
                        // Depends on a creator having been supplied by an overriding CreateCrModel
                        // during initialization.
                        CRModelCreator.ClearModel();
                    }
                    break;
            }

            return response;
        }

        private string GetAssemblyPath(string assembly)
        {
            // Get the bin folder path and append the assembly
            StringBuilder newBitMapPath = new StringBuilder(kernel?.GetFullAbsoluteBinPath(""));
            // Plain concatenation with no separator added: a bin path ending in a separator plus
            // "X.dll" gives that path followed directly by X.dll.
            newBitMapPath.Append(assembly);
            return newBitMapPath.ToString();

        }

        /// <summary>
        /// The argument is the id of the panel to open, not this presenter's own id; a null
        /// argument opens nothing and returns null.
        /// </summary>
        protected virtual object ShowDialog(object panelId)
        {
            if (panelId == null)
                return null;

            // The first FunctionsManagerBrick the kernel provides shows the borderless dialog.
            FunctionsManagerBrick fBrick = kernel.ElementsProvider.GetElements<FunctionsManagerBrick>()[0];

            return (object[])fBrick.DisplayComplexDialogBoxNoBorder((panelId as string));
        }

        public override bool InitializePresenter(string id)
        {
            // A missing panel or an empty configuration makes initialization return false before
            // any model or creator is set.
            GUIManagerBrick guiBrick = (GUIManagerBrick)kernel.ElementsProvider.GetElements<GUIManagerBrick>()[0];
            PanelData pd = guiBrick.GetPanelData(id);
            if (pd == null)
                return false;

            string nodeList = pd.Configuration;

            if (string.IsNullOrEmpty(nodeList))
                return false;

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.InnerXml = nodeList;
            // Only the first Model element is used; its id attribute names the model, and its
            // outer XML is the description handed to the parameter manager.
            System.Xml.XmlNodeList elements = xmlDoc.GetElementsByTagName("Model");

            string domain = this.kernel.DomainId;
            // The manager element name is built from the domain id; for example, domain D1 gives
            // D1#DEV#Drive#DeviceModule.CD.ExtraData.ParameterModel.
            string deviceName = domain + "#DEV#Drive#DeviceModule.CD.ExtraData.ParameterModel";

            ParametersManager.Architecture.ParametersManagerBrick paramMb = this.kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(deviceName);
            string modelId = "";
            string modelDescription = "";

            if (elements.Count > 0)
            {
                System.Xml.XmlAttributeCollection modelAttributes = elements[0].Attributes;

                if (modelAttributes != null)
                {
                    modelId = modelAttributes["id"].Value;
                }

                modelDescription = elements[0].OuterXml;
            }

            // Both the id and the description are required; otherwise _wizardPageModel keeps its
            // previous value.
            if (!string.IsNullOrEmpty(modelDescription) && !string.IsNullOrEmpty(modelId))
            {
                // A model already registered under this id is reused, so repeated initializations
                // do not load it again.
                if (paramMb.GetModel(modelId) == null)
                {
                    paramMb.LoadModelFromResource(modelDescription, null);
                }
                _wizardPageModel = paramMb.GetModel(modelId);

            }
            // Reached on every successful path, including when no model was found, so the creator
            // is replaced on each initialization.
            CRModelCreator = CreateCrModel();
            return true;
        }

        protected virtual ICRDataModelCreator CreateCrModel()
        {

            return null;
        }



        public IComissioningDataModel CRDataModel
        {
            // Returns null while no creator exists.
            get { return CRModelCreator?.CRDataModel; }
        }

        public override bool ReleasePresenter()
        {
            return true;
        }

        private UiResponseMessage GetInfoIdValue(string infoId)
        {
            var response = new GetInfoRsp(panelId);
            // An unknown info id returns a response with neither InfoId nor Value set.
            switch (infoId)


            {
                case "GetWizardHeaderDetails":
                    // The header tree is rebuilt from the model on every request.
                    WizardHeaders wizardHeaders = UpdateGroupDetails(GroupName);
                    response.Value = wizardHeaders;
                    response.InfoId = infoId;
                    break;
                case "GetBitmapsInfoPath":
                    response.Value = GetFullBitmapPath(BitmapPath);
                    response.InfoId = infoId;
                    break;
                case "GetCRDataModel":
                    response.InfoId = infoId;
                    response.Value = CRDataModel;
                    break;

            }

            return response;

        }

        protected string GetFullBitmapPath(string bitmapPath)
        {
            // Returns null when there is no kernel.
            return kernel?.GetFullAbsoluteBitmapsPath(bitmapPath);
        }

        /// <summary>
        /// Adds exactly one page group to wizardMainMenu per call, after any recursive calls. When
        /// HasSubMenu is true, each subgroup is listed as a child and then recursed into, so it
        /// also becomes its own entry. For example, A with leaf subgroups B and C adds B, then C,
        /// then A. Otherwise each parameter becomes a PanelHeader read from its PanelId attribute
        /// and that attribute's properties.
        /// </summary>
        protected void PopulateSubMenuHeaderGroups(IGroup subGroup, ref WizardMainHeader wizardMainMenu)
        {
            WizardPageGroup wizardPageGroup = new WizardPageGroup()
            {
                SubHeaderId = subGroup.Id,
                SubHeaderName = subGroup.GetAttribute("GroupName").AsString()
            };
            // A missing attribute or property makes the null-conditional chain null, which the
            // pattern match treats as no sub menu.
            if (subGroup.GetAttribute("GroupName")?.GetProperty("HasSubMenu")?.AsBoolean() is bool result && result)// sub menu
            {
                foreach (ParametersManager.Valorizations.Groups.IGroup subgroups in subGroup.GetSubgroups())
                {
                    WizardPageGroup pageSubGroup = new WizardPageGroup()
                    {
                        SubHeaderId = subgroups.Id,
                        SubHeaderName = subgroups.GetAttribute("GroupName").AsString()
                    };
                    wizardPageGroup.Add(pageSubGroup);

                    PopulateSubMenuHeaderGroups(subgroups, ref wizardMainMenu);
                }

            }
            else
            {
                foreach (ParametersManager.Valorizations.Parameters.IParameter Param in subGroup.GetParameters())
                {
                    PanelHeader wizardPage = new PanelHeader();

                    // A parameter without a PanelId attribute still adds a header whose string
                    // fields are all null.
                    var panelAttributes = Param?.GetAttribute("PanelId");
                    wizardPage.PanelId = panelAttributes?.AsString();
                    wizardPage.PanelName = panelAttributes?.GetProperty("PanelName")?.AsString();
                    wizardPage.ActiveImagePath = panelAttributes?.GetProperty("ActiveImageName")?.AsString();
                    wizardPage.ConfiguredImagePath = panelAttributes?.GetProperty("ConfiguredImageName")?.AsString();
                    wizardPage.NonConfiguredImagePath = panelAttributes?.GetProperty("NonConfiguredImageName")?.AsString();
                    wizardPage.AssemblyPath = panelAttributes?.GetProperty("AssemblyPath")?.AsString();
                    wizardPage.Type = panelAttributes?.GetProperty("Type")?.AsString();
                    wizardPage.ModelObjectPath = panelAttributes?.GetProperty("ModelObjectPath")?.AsString();
                    var attr = panelAttributes?.GetProperty("IsOnlineScreen");
                    // IsOnlineScreen is read only when the property is exactly a BooleanAttribute;
                    // otherwise the header keeps its default value.
                    if (attr != null && attr.GetType() == typeof(BooleanAttribute))
                    {
                        wizardPage.IsOnlineScreen = attr.AsBoolean();
                    }
                    wizardPageGroup.Add(wizardPage);
                }
            }
            wizardMainMenu.Add(wizardPageGroup);
        }

        /// <summary>
        /// Only subgroups whose GroupName attribute has a true IsMainMenu property become main
        /// headers. A main group with HasSubMenu hands each of its subgroups to
        /// PopulateSubMenuHeaderGroups. A main group without it hands over itself, so its own
        /// parameters become its pages.
        /// </summary>
        protected WizardHeaders
            UpdateGroupDetails(string groupName)
        {

            // Requires _wizardPageModel, which only InitializePresenter sets.
            IGroup pageGroups = _wizardPageModel.GetGroup(groupName);

            // A missing group short-circuits the whole chain to null, so the headers are created
            // with a null context and returned empty.
            WizardHeaders pageHeaders = new WizardHeaders(pageGroups?.GetAttribute("Context").AsString());
            if (pageGroups != null)
            {

                foreach (ParametersManager.Valorizations.Groups.IGroup mainGroup in pageGroups.GetSubgroups())
                {
                    if (mainGroup?.GetAttribute("GroupName")?.GetProperty("IsMainMenu")?.AsBoolean() is bool result && result) // Main Menu
                    {
                        WizardMainHeader wizardHeader = new WizardMainHeader()
                        {
                            HeaderId = mainGroup.Id,
                            HeaderName = mainGroup.GetAttribute("GroupName").AsString()
                        };

                        if (mainGroup.GetAttribute("GroupName")?.GetProperty("HasSubMenu")?.AsBoolean() is bool hasSubmenu && hasSubmenu)// sub menu
                        {
                            foreach (ParametersManager.Valorizations.Groups.IGroup subGroup in mainGroup.GetSubgroups())
                            {
                                PopulateSubMenuHeaderGroups(subGroup, ref wizardHeader);
                            }
                        }
                        else //Group parameter available in main menu
                        {
                            PopulateSubMenuHeaderGroups(mainGroup, ref wizardHeader);
                        }

                        pageHeaders.AddPanel(wizardHeader);
                    }
                }
            }


            return pageHeaders;
        }
    }
}
