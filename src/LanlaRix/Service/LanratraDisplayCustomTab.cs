/*
 * Shows, activates and loads the APM SE tab pages of a drive as a diagnostic service. DoExecute
 * reads the drive family from the new topology configuration into a field before the base service
 * runs, and the overridden hooks all read that cached family. For the three APM families,
 * ActivateSpecificTabPages shows the family's module tab at the Export password level and the
 * panel builder tab otherwise. LoadAPMSeModule requires the PWT value that matches the family.
 * When the module is not yet marked as loaded in the temporary topology, it marks it, applies the
 * topology and later refreshes the APM tree nodes; in every matching case it activates the tabs.
 */
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonDtmFunctions.DiagnosticServices;
using CommonDtmShared.Services;
using RENLAVO.SysDev.Architecture;
using FortisParametersManager;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace LanlaRix.Service
{
    public class LanratraDisplayCustomTab : DiagnosticServices
    {
        private IParameter driveIdentParam;
        private IAttribute family;
        private SystemDeviceBrick sysDevice;
        private IDeviceBrick deviceBrick;
        private FortisParametersManagerPort pmPort;
        private const string APMLSTD = "APMLStandard";
        /// <summary>
        /// If the owner is not a DeviceBrick, all three fields stay null, and the null checks in
        /// later methods turn their work into no-ops.
        /// </summary>
        public LanratraDisplayCustomTab(IArchitectureElement serviceOwner) : base(serviceOwner)
        {
            deviceBrick = serviceOwner as DeviceBrick;
            sysDevice = deviceBrick?.ParentDevice as SystemDeviceBrick;
            pmPort = deviceBrick?.ParametersManager as FortisParametersManagerPort;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // The family is assigned only when both the configuration and the identification
            // parameter are found; otherwise it keeps the value from an earlier call, which is
            // null on the first call. The base call comes afterwards, so hooks reached through it
            // see the freshly read family.
            IConfiguration driveConfig = sysDevice?.ParametersManager?.GetModel("Topology")?.GetConfiguration("System_New")?.GetSubConfiguration("Drive_New");
            if (driveConfig != null)
            {
                driveIdentParam = driveConfig.GetParameter("Drive_Identification");
                if(driveIdentParam != null)
                family = driveIdentParam.GetAttribute("Drive_Family");
            }

            return base.DoExecute(arguments);
        }

        protected override void ActivateSpecificTabPages()
        {
            // Nothing happens until DoExecute has cached a family, and nothing happens for
            // families outside the three APM ones.
            if (this.kernel != null && family != null)
            {
                if (family.AsString().Equals("APMStandard") || family.AsString().Equals("APMLowHarmonic") || family.AsString().Equals(APMLSTD))
                {
                    IAttribute serviceAccessLevelattb = this.environmentPM?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ServicePasswordLevel|ATB#ServiceExpertLevel") as IAttribute;
                    if (serviceAccessLevelattb != null)
                    {
                        // The level text is compared with the name of the Export enum member. Any
                        // other level, or a missing attribute, falls through to the panel builder
                        // tab below.
                        if (serviceAccessLevelattb.AsString().Equals(CommParameterEnums.PasswordLevel.Export.ToString()))
                        {
                            if (family.AsString().Equals("APMStandard"))
                            {
                                // Each family makes its own module's tab visible first and then
                                // activates it. The module device path differs per family, but the
                                // tab name ApmSeTab is shared.
                                this.kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", "DEV#Drive$DEV#APMSEModule", "ApmSeTab", true);
                                this.kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ActivateTab", "DEV#Drive$DEV#APMSEModule", "ApmSeTab");
                            }
                            else if (family.AsString().Equals("APMLowHarmonic"))
                            {
                                this.kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", "DEV#Drive$DEV#APMSE_LH_Module", "ApmSeTab", true);
                                this.kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ActivateTab", "DEV#Drive$DEV#APMSE_LH_Module", "ApmSeTab");
                            }
                            else if (family.AsString().Equals(APMLSTD))
                            {

                                this.kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", "DEV#Drive$DEV#APMLSEModule", "ApmSeTab", true);
                                this.kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ActivateTab", "DEV#Drive$DEV#APMLSEModule", "ApmSeTab");
                            }
                            // Returning here stops the panel builder tab from also being shown and
                            // activated.
                            return;
                        }
                    }
                    this.kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", "DEV#Drive$DEV#MCE", "PanelBuilderTab", true);
                    this.kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ActivateTab", "DEV#Drive$DEV#MCE", "PanelBuilderTab");
                }
                
            }
            
        }

        protected override bool IsAPMSupported()
        {
            bool isApmValid;
            // The comparisons are ordinal and case-sensitive, and a null or empty family gives
            // false.
            isApmValid = !string.IsNullOrEmpty(family?.AsString()) && (family.AsString().Equals("APMStandard") || family.AsString().Equals("APMLowHarmonic") || family.AsString().Equals(APMLSTD));
            return isApmValid;
        }
        protected override bool LoadAPMSeModule()
        {
            bool functionExecStatus = false;
            bool loadAPM = false;
            IAttribute loadModuleAttribute;
            IExtendedAttribute pwtVal = deviceBrick?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM")?.GetParameter("PWT")?.GetAttribute("Value");
            // Each family needs its own PWT value: APMStandard with 27, APMLowHarmonic with 28 and
            // APMLSTD with 29. Any other combination changes nothing and returns false.
            if (family != null && family.AsString().Equals("APMStandard") && pwtVal != null && pwtVal.AsObject().ToString().Equals("27", StringComparison.InvariantCulture))
            {
                loadModuleAttribute = sysDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#APMSEModule_Temp|PRM#APMSEModule_Identification|ATB#APMSEModule_APMSEModuleLoaded");
                if (loadModuleAttribute != null)
                {
                    // The comparison is ordinal, so anything other than exactly "YES", such as
                    // "yes" or an empty value, is rewritten.
                    if (string.IsNullOrEmpty(loadModuleAttribute.AsString()) || !loadModuleAttribute.AsString().Equals("YES", StringComparison.InvariantCulture))
                    {
                        loadModuleAttribute.ChangeFrom(this, "YES", true);
                        // The topology is applied only after the loaded flag has actually been
                        // changed.
                        sysDevice?.ApplyTopology(false);
                        loadAPM = true;
                    }
                    // The tabs are activated and true is returned whenever the attribute exists,
                    // even if it already read "YES".
                    this.ActivateSpecificTabPages();
                    functionExecStatus = true;
                }
            }
            else if (family != null && family.AsString().Equals("APMLowHarmonic") && pwtVal != null && pwtVal.AsObject().ToString().Equals("28", StringComparison.InvariantCulture))
            {
                loadModuleAttribute = sysDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#APMSE_LH_Module_Temp|PRM#APMSE_LH_Module_Identification|ATB#APMSE_LH_Module_APMSE_LH_ModuleLoaded");
                if (loadModuleAttribute != null)
                {
                    if (string.IsNullOrEmpty(loadModuleAttribute.AsString()) || !loadModuleAttribute.AsString().Equals("YES", StringComparison.InvariantCulture))
                    {
                        loadModuleAttribute.ChangeFrom(this, "YES", true);
                        sysDevice?.ApplyTopology(false);
                        loadAPM = true;
                    }
                    this.ActivateSpecificTabPages();
                    functionExecStatus = true;
                }
            }
            else if (family != null && family.AsString().Equals(APMLSTD) && pwtVal != null && pwtVal.AsObject().ToString().Equals("29", StringComparison.InvariantCulture))
            {
                loadModuleAttribute = sysDevice?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#APMLSEModule_Temp|PRM#APMLSEModule_Identification|ATB#APMLSEModule_APMLSEModuleLoaded");
                if (loadModuleAttribute != null)
                {
                    if (string.IsNullOrEmpty(loadModuleAttribute.AsString()) || !loadModuleAttribute.AsString().Equals("YES", StringComparison.InvariantCulture))
                    {
                        loadModuleAttribute.ChangeFrom(this, "YES", true);
                        sysDevice?.ApplyTopology(false);
                        loadAPM = true;
                    }
                    this.ActivateSpecificTabPages();
                    functionExecStatus = true;
                }
            }
            // Example: for family APMLowHarmonic with PWT 28 and the flag reading "NO", the flag
            // is set to "YES", the topology is applied, the tabs are activated, the tree nodes are
            // refreshed and true is returned. If the flag already reads "YES", the same path runs
            // without the refresh.
            if(loadAPM)
                pmPort?.EnableDisableTreeNodeofApmTabs("ApmSe");
            return functionExecStatus;
        }
    }
}
