/*
 * Lets a user choose which device parameters make up the current-fault diagnostic list. On each
 * run it rebuilds a two-level tree of the full menu, with groups as parents and their device
 * parameters as children. It also rebuilds a flat list of the parameters already configured,
 * falling back to the default menu when none are. Both lists go to the function manager's complex
 * dialog. On an OK result, the chosen parameter ids replace the configured group's contents, each
 * id resolved through the RAM configuration. The two lists are fields kept across runs, so each
 * run with a device model clears and refills them before the dialog receives them.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ArchitectureLayer.Architecture;
using CommonDtmShared.Common;
using CommonParameterTemplates;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.Device;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using UIMessagesLibrary;
using ParametersManager.Valorizations.Configurations;
using FunctionService = ArchitectureLayer.Architecture.FunctionService;

namespace LanlaRix.Diagnostics
{
    public class ConfigureFaultParameterService : FunctionService
    {
        #region Constants
        /// <summary>
        /// Both ids share one value: this one is the function model id, passed to the base and
        /// assigned again to functionModelId in the constructor.
        /// </summary>
        public const string ConfigureFunctionModelId = "ConfigureFaultParameterService";
        public const string ServiceId = "ConfigureFaultParameterService";
        /// <summary>
        /// Element path used to look up the function manager that displays the dialog.
        /// </summary>
        private const string CFunctionManagerBrickPath = "FORTIS#FunctionModule#FunctionModule.DD.UserFunctions";
        /// <summary>
        /// Source of the complete tree shown in the dialog; each of its subgroups becomes one
        /// parent node.
        /// </summary>
        private const string FullMenuParamGroup = "ParametersListDataSources.TVMenu.Full";
        /// <summary>
        /// Fallback source for the preselected list when the configured group has no parameters.
        /// </summary>
        private const string DefaultConfiguredParamGroup = "ParametersListDataSources.TVMenu.V0_MenuSimplyStart";
        /// <summary>
        /// Group holding the user's selection: it is read to preselect entries, and cleared and
        /// refilled on OK.
        /// </summary>
        private const string ConfiguredParamGroup = "DiagnosticCurrentFaultParameters";
        private const string ConfigureParametersDialog = "ConfigureParametersDialog";
        /// <summary>
        /// Model name requested from the owner's parameters manager.
        /// </summary>
        private const string DeviceParameters = "DeviceParameters";
        #endregion

        #region Fields
        private readonly DeviceBrick _systemDevice;
        private readonly FunctionsManagerBrick _functionsManagerBrick;
        private readonly IModel _deviceModel;
        /// <summary>
        /// Tree of menu groups passed as the dialog's first argument and rebuilt by
        /// PopulateAllParameters.
        /// </summary>
        private readonly List<ConfigureParams> _allParameters = new List<ConfigureParams>();
        /// <summary>
        /// Flat list of preselected parameters passed as the dialog's second argument and rebuilt
        /// by GetConfiguredParameters.
        /// </summary>
        private readonly List<ConfigureParams> _configureParameters = new List<ConfigureParams>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes the service for the given owner.
        /// </summary>
        /// <param name="serviceOwner">Service owner object.</param>
        public ConfigureFaultParameterService(IArchitectureElement serviceOwner)
            : base(ServiceId, ConfigureFunctionModelId, serviceOwner)
        {
            // An owner that is not a DeviceBrick yields null here instead of throwing.
            _systemDevice = serviceOwner as DeviceBrick;
            functionModelId = ConfigureFunctionModelId;
            if (_systemDevice != null)
            {
                // Without a DeviceBrick owner, the model and function manager stay null and
                // ExecuteFunction shows no dialog.
                _functionsManagerBrick = _systemDevice.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(CFunctionManagerBrickPath);
                _deviceModel = _systemDevice.ParametersManager.GetModel(DeviceParameters);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Get all the parameters of the full menu group
        /// </summary>
        private void PopulateAllParameters()
        {
            if (_deviceModel != null)
            {
                _allParameters.Clear();
                IGroup configureParamGroup = _deviceModel.GetGroup(FullMenuParamGroup);
                string groupName = string.Empty;
                if (configureParamGroup != null)
                {
                    // Each subgroup becomes one top-level node, in the order GetSubgroups returns
                    // them.
                    foreach (IGroup parentGroup in configureParamGroup.GetSubgroups())
                    {
                        ConfigureParams expandableNode = new ConfigureParams();
                        // GetAttribute("GroupName") is assumed non-null on every subgroup.
                        groupName = parentGroup.GetAttribute("GroupName").AsString();
                        // Groups with no parameters are still listed as plain, non-expandable
                        // nodes.
                        expandableNode.Node = (groupName != string.Empty) ? groupName : string.Empty;
                        // Reset so the same variable can be reused to build the child labels
                        // below.
                        groupName = string.Empty;
                        if (parentGroup.GetParameters().Count > 0)
                        {
                            expandableNode.IsParentNode = true;
                            expandableNode.ChileNodes = new List<ConfigureParams>();
                            foreach (IParameter param in parentGroup.GetParameters())
                            {
                                // Parameters that are not DeviceParameter are skipped, since the
                                // label needs Mnemo and LongLabel.
                                DeviceParameter deviceParameter = param as DeviceParameter;
                                if (deviceParameter != null)
                                {
                                    ConfigureParams childNode = new ConfigureParams
                                    {
                                        IsParentNode = false, ParamId = param.Id
                                    };
                                    string longLabel = string.Empty;
                                    // Labels read "mnemo : long label", or just the mnemo when the
                                    // long label is empty.
                                    groupName = deviceParameter.Mnemo;
                                    longLabel = deviceParameter.LongLabel;
                                    // For a mnemo of ACC and a long label of Acceleration, the
                                    // node reads "ACC : Acceleration"; with an empty long label it
                                    // is just "ACC".
                                    groupName = (!string.IsNullOrEmpty(longLabel)) ? groupName + " : " + longLabel : groupName;
                                    // A child whose label comes out empty is left out of the tree,
                                    // though its parent node still counts as expandable.
                                    if (groupName != string.Empty)
                                    {
                                        childNode.Node = groupName;
                                        expandableNode.ChileNodes.Add(childNode);
                                    }
                                }
                            }
                        }
                        // _allParameters is cleared at the start, so each execution lists the full
                        // menu once.
                        _allParameters.Add(expandableNode);
                    }
                }
            }
        }


        /// <summary>
        /// Get the Configured single parameters
        /// </summary>
        private void GetConfiguredParameters()
        {
            if (_deviceModel != null)
            {
                // Cleared on every run that has a model, so the preselection reflects the group's
                // current contents.
                _configureParameters.Clear();
                IGroup configureParamGroup = _deviceModel.GetGroup(ConfiguredParamGroup);
                if (configureParamGroup != null)
                {
                    // If no parameters are configured yet, up to the first 15 default-menu
                    // parameters are offered.
                    if (configureParamGroup.GetParameters().Count > 0)
                    {
                        // Each DeviceParameter in the configured group is preselected and labelled
                        // by its mnemo alone, not by the tree's combined label.
                        foreach (IParameter param in configureParamGroup.GetParameters())
                        {
                            DeviceParameter deviceParameter = param as DeviceParameter;
                            if (deviceParameter != null)
                            {
                                ConfigureParams childNode = new ConfigureParams();
                                childNode.ParamId = param.Id;
                                childNode.Node = deviceParameter.Mnemo;
                                _configureParameters.Add(childNode);
                            }
                        }
                    }
                    else
                    {
                        // Reached only when the configured group exists but is empty; if the
                        // configured group is missing, nothing is preselected.
                        configureParamGroup = _deviceModel.GetGroup(DefaultConfiguredParamGroup);

                        if (configureParamGroup != null)
                        {
                            // Counts added nodes. Example: with 20 default entries where the third
                            // is not a DeviceParameter, the first 16 entries fill 15 nodes and the
                            // remaining 4 are passed over.
                            int paramCount = 0;
                            foreach (IParameter param in configureParamGroup.GetParameters())
                            {
                                // The counter only rises for DeviceParameter entries, so
                                // non-device parameters don't use up the 15 slots.
                                if (paramCount < 15)
                                {
                                    DeviceParameter deviceParameter = param as DeviceParameter;
                                    if (deviceParameter != null)
                                    {
                                        ConfigureParams childNode = new ConfigureParams();
                                        childNode.ParamId = param.Id;
                                        childNode.Node = deviceParameter.Mnemo;
                                        _configureParameters.Add(childNode);
                                        paramCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Shows the configuration dialog and stores the selected parameters in the configured group
        /// </summary>
        /// <returns>always true</returns>
        protected override bool ExecuteFunction()
        {
            // Both lists must be rebuilt before the argument array is formed, because the array
            // holds references to these two fields.
            PopulateAllParameters();
            GetConfiguredParameters();
            object[] dialogParameters = new object[] { _allParameters, _configureParameters };
            // Without the function manager, the lists are built but no dialog is shown and nothing
            // is saved.
            if (_functionsManagerBrick != null)
            {
                // The dialog returns an array whose first element is itself an array of {result
                // string, selection dictionary}.
                object[] dialogResult = ((object[])_functionsManagerBrick.DisplayComplexDialogBox(ConfigureParametersDialog, dialogParameters))[0] as object[];
                // Any result other than the string OK, including an empty array, leaves the
                // configured group unchanged.
                if (dialogResult != null && dialogResult.Length != 0 && dialogResult[0] as string == "OK")
                {
                    // Keys are the chosen parameter ids; the dictionary values are not read here.
                    Dictionary<string, string> selectedParameters = dialogResult[1] as Dictionary<string, string>;
                    if (selectedParameters != null)
                    {
                        IGroup configuredGroup = _deviceModel.GetGroup(ConfiguredParamGroup);
                        if (configuredGroup != null)
                        {
                            // The selection replaces the group contents; an empty OK selection
                            // leaves the group empty.
                            configuredGroup.Clear();
                        }
                        foreach (string paramId in selectedParameters.Keys)
                        {
                            // Each id is resolved in the RAM configuration, so the group receives
                            // the RAM parameter object rather than the menu tree entry.
                            if (_deviceModel.GetConfiguration("RAM") != null)
                            {
                                IParameter parameter = _deviceModel.GetConfiguration("RAM").GetParameter(paramId);
                                // A parameter is added only if it exists in RAM and is not already
                                // in the group, so duplicates are ignored.
                                if (parameter != null && configuredGroup != null && configuredGroup.GetParameter(parameter.Id) == null)
                                {
                                    // The parameter is stored under its own id, the same key
                                    // checked for duplicates just above.
                                    configuredGroup.AddParameter(parameter, parameter.Id);
                                }
                            }
                        }
                    }
                }
            }
            // The result is the same whether the dialog ran, was cancelled or was confirmed.
            return true;
        }

        #endregion
    }
}
