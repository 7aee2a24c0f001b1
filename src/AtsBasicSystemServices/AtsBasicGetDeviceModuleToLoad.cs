/*
 * Registers the topology modules for the drive and its services, and fills in default attribute
 * values before execution. RegisterTopologyData appends two drive modules, "Drive.V1" and
 * "Drive.V2", to the inherited topologyModulesList. Both drive modules are bound to the drive's
 * DeviceModuleToLoad attribute and are conditioned on the VGP and IsStandardMode attributes. It
 * then appends one services module, conditioned on ServiceModuleLoaded being "YES". Last it calls
 * BeforeExecute, which sets that services attribute to "YES" and writes "NO" into an empty
 * IsStandardMode attribute.
 */
using RENLAVO.SysDev.System;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using DriveTransportServices.DriveTransportTypes;

namespace AtsBasicSystemServices
{
    /// <summary>
    /// The module entries are added to topologyModulesList, and systemDevice is read in
    /// BeforeExecute; both are inherited from GetDevicesModulesToLoad.
    /// </summary>
    public class AtsBasicGetDeviceModuleToLoad : GetDevicesModulesToLoad
    {
        private const string DriveV0Version = "0";
        private const string DriveV1Version = "1";
        /// <summary>
        /// Same path as StandardModePath formatted with "Drive"; BeforeExecute reads it directly
        /// through the system device's parameters manager.
        /// </summary>
        private const string IsStandardModePath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_IsStandardMode";
        /// <summary>
        /// With {0} = "Drive" this becomes ...CFG#Drive_Temp|ATB#DeviceModuleToLoad, the attribute
        /// both drive modules are registered against.
        /// </summary>
        private const string DrivePath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|ATB#DeviceModuleToLoad";
        private const string Drive = "Drive";
        private const string TempIdentificationPath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|";
        private const string StandardModePath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_IsStandardMode";
        private const string VgpItemPath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_VGP";
        private const string SwitchMode = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SwitchMode";
        private const string ExportMode = "NO";
        /// <summary>
        /// {0} is the parent configuration and {1} the child; RegisterServicesTopologyData fills
        /// them with "Drive" and "Services", giving
        /// ...CFG#Drive_Temp|CFG#Services_Temp|ATB#DeviceModuleToLoad.
        /// </summary>
        private const string ServiceToLoadAttributePath = "MDL#Topology|CFG#System_Temp|CFG#{0}_Temp|CFG#{1}_Temp|ATB#DeviceModuleToLoad";
        private const string Drive_StandardMode = "YES";
        private const string PATH_TMP_OB_IDENTIFICATION = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#{0}_Temp|PRM#{0}_Identification|";
        /// <summary>
        /// Formatted with "Services" this equals ServiceModuleLoadedPath, so the condition built in
        /// DriveService and the attribute written in BeforeExecute refer to the same attribute.
        /// </summary>
        private const string SERVICE_SELECTED_ITEM_PATH = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#{0}_Temp|PRM#{0}_Identification|ATB#{0}_ServiceModuleLoaded";
        private const string Services = "Services";
        private const string AtsBasicDtm_ServiceModule = "AtsBasicDtm.ServiceModule";
        private const string ServiceModuleLoadedPath = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#Services_Temp|PRM#Services_Identification|ATB#Services_ServiceModuleLoaded";
        private const string ExpertOnlySwitchMode = "EXPERT_ONLY";
        

        public AtsBasicGetDeviceModuleToLoad(IDeviceBrick serviceOwner) : base(serviceOwner) { }

        protected override void RegisterTopologyData()
        {
            RegisterDriveTopologyData();
            RegisterServicesTopologyData();
            // Runs BeforeExecute right after both registrations so the attribute defaults are
            // applied at once; its return value is discarded here.
            BeforeExecute();

        }

        private void RegisterDriveTopologyData()
        {
            string path = string.Format(CultureInfo.InvariantCulture, DrivePath, Drive);
            // Drive.V1 requires VGP "0" and Drive.V2 requires VGP "1"; both also require
            // IsStandardMode "NO", so only the VGP value tells them apart.
            topologyModulesList.Add(new TopologyModule("Drive.V1", path, new TopologyConfiguration(DriveV1()) ));
            topologyModulesList.Add(new TopologyModule("Drive.V2", path, new TopologyConfiguration(DriveV2())));

        }
        private IEnumerable DriveV1()
        {
                return DriveVxx(DriveV0Version, ExportMode);
        }
        private IEnumerable DriveV2()
        {
            return DriveVxx(DriveV1Version, ExportMode);
        }

        /// <summary>
        /// Builds the two conditions of a drive module: Drive_VGP must hold driveVersion and
        /// Drive_IsStandardMode must hold mode, each given as a one-item list of accepted values.
        /// </summary>
        private IEnumerable DriveVxx(string driveVersion, string mode)
        {
            List<TopologyParameter> paramList = new List<TopologyParameter>();
            string vgpItemPath = string.Format(VgpItemPath, Drive);
            string standardModePath = string.Format(StandardModePath, Drive);
            paramList.Add(new TopologyParameter(vgpItemPath, new List<string> { driveVersion }));
            paramList.Add(new TopologyParameter(standardModePath, new List<string> { mode }));

            return paramList;
        }

        private void RegisterServicesTopologyData()
        {
            // Formatting a string that has no placeholders returns it unchanged, so servicePath is
            // just "Services".
            string servicePath = string.Format(CultureInfo.InvariantCulture, Services);
            string path = string.Format(CultureInfo.InvariantCulture, ServiceToLoadAttributePath, Drive, servicePath);
            topologyModulesList.Add(new TopologyModule(AtsBasicDtm_ServiceModule, path, new TopologyConfiguration(DriveServiceModule())));
        }

        private IEnumerable DriveServiceModule()
        {
            return DriveService(new List<string>() { Drive_StandardMode });
        }

        /// <summary>
        /// Wraps nameList as the accepted values of the services ServiceModuleLoaded attribute,
        /// producing a list with a single condition.
        /// </summary>
        private IEnumerable DriveService(List<string> nameList)
        {
            List<TopologyParameter> paramList = new List<TopologyParameter>();
            string selectedService = string.Format(SERVICE_SELECTED_ITEM_PATH, Services);
            paramList.Add(new TopologyParameter(selectedService, nameList));
            return paramList;
        }

        public override bool BeforeExecute()
        {
            if (systemDevice != null)
            {
                // The switch mode is read from the extra-data parameters, while the standard-mode
                // and service attributes come from the main parameter model.
                IAttribute switchMode = ((DeviceBrick)systemDevice).ExtraDataParametersManager.GetAttribute(SwitchMode);
                IAttribute isStandardMode = ((DeviceBrick)systemDevice).ParametersManager.GetAttribute(IsStandardModePath);
                ((DeviceBrick)systemDevice).ParametersManager.GetAttribute(ServiceModuleLoadedPath)?.ChangeFrom(this, Drive_StandardMode, true);
                if (switchMode != null && isStandardMode != null)
                {
                    // Only an empty standard-mode value is filled in and any existing value is
                    // kept; both switch-mode branches write "NO".
                    if (isStandardMode.AsString() == string.Empty)
                    {
                        if (switchMode.AsString() == ExpertOnlySwitchMode)
                        {
                            isStandardMode.ChangeFrom(this, ExportMode, true);
                        }
                        else
                        {
                            isStandardMode.ChangeFrom(this, ExportMode, true);
                        }
                    }
                }
                
            }
            // The base result is returned unchanged; nothing above affects it.
            return base.BeforeExecute();
        }
    }
}
