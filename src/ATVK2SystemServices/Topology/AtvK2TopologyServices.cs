using System.Collections.Generic;
using System.Text;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ParametersManager.Valorizations.Attributes;
using AtvK2DtmConstants;


namespace ATVK2SystemServices.Topology
{
    /// <summary>
    /// ATV specific implementation of DD.SysDev.System.TopologyService
    /// </summary>
    public class AtvK2TopologyServices : TopologyService
    {
        #region Fields
        /// <summary>
        /// The system device
        /// </summary>
        private readonly SystemDeviceBrick _systemDevice;

        /// <summary>
        /// The services module path (enough as device for different service modules)
        /// </summary>
        private const string ServiceModule = @"data\ATVK2Dtm.ServiceModule";

        /// <summary>
        /// The drive device OB1 path
        /// </summary>
        private const string DriveDevOB1Path = "DEV#Drive$DEV#OB1";
        #endregion Fields

        #region C'tor

        /// <summary>
        /// Initializes a new instance of the <see cref="AtvK2TopologyServices"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public AtvK2TopologyServices(IServiceOwner serviceOwner) : base(serviceOwner)
        {
            // This is null when the owner is not a SystemDeviceBrick. BeforeTopologyUpdate reads
            // it without a check and would then throw.
            _systemDevice = serviceOwner as SystemDeviceBrick; ;
        }
        #endregion C'tor

        #region Methods

        /// <summary>
        /// Specific processing before update the topology, add to the lists of device to unload/load because the state is changed
        /// (for example because a the option board is already configured)
        /// </summary>
        /// <param name="devicesToBeUnloaded">The devices to be unloaded.</param>
        /// <param name="devicesToBeLoaded">The devices to be loaded.</param>
        protected override void BeforeTopologyUpdate(Dictionary<string, string> devicesToBeUnloaded, Dictionary<string, string> devicesToBeLoaded)
        {
            // On a switch between standard and expert mode, the OB1 and services devices are
            // unloaded and loaded again, even though their module choice is unchanged.
            if (_systemDevice.ModeChangingBetweenStandardAndExpert)
            {
                var ob1ModuleName = string.Empty;
                // The path includes the System_Temp level, like the paths in
                // AtvK2GetDeviceModuleToLoad. When it does not resolve, the module name stays
                // empty.
                var attributeValue = _systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|CFG#OB1_Temp|ATB#DeviceModuleToLoad") as IAttribute;
                if (attributeValue != null)
                {
                    ob1ModuleName = GetModuleName(attributeValue.AsString());
                }
                // The same device is placed in both lists so it is reloaded. Existing entries set
                // by the base logic win.
                AddDeviceIfNotExists(devicesToBeUnloaded, DriveDevOB1Path, ob1ModuleName);
                AddDeviceIfNotExists(devicesToBeLoaded, DriveDevOB1Path, ob1ModuleName);
                // Add services module
                AddDeviceIfNotExists(devicesToBeUnloaded, "DEV#Drive$DEV#Services", ServiceModule);
                AddDeviceIfNotExists(devicesToBeLoaded, "DEV#Drive$DEV#Services", ServiceModule);
            }
            
            base.BeforeTopologyUpdate(devicesToBeUnloaded, devicesToBeLoaded);
            
        }

        /// <summary>
        /// Gets the name of the module from the attribute value.
        /// </summary>
        /// <param name="attributeValue">The attribute value.</param>
        /// <returns></returns>
        private string GetModuleName(string attributeValue)
        {
            // This only removes braces. For example "{ATVK2Dtm.OB.EtherNet}" becomes
            // "ATVK2Dtm.OB.EtherNet".
            var sb = new StringBuilder();
            foreach (var c in attributeValue)
            {
                switch (c)
                {
                    case '{':
                    case '}':
                        continue;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// This keeps the first value for a key, since Dictionary.Add would throw on a duplicate. A
        /// null dictionary is ignored.
        /// </summary>
        private void AddDeviceIfNotExists(Dictionary<string, string> devices, string key, string value)
        {
            if (devices != null)
            {
                if (!devices.ContainsKey(key))
                {
                    devices.Add(key, value);
                }
            }
        }

        #endregion Methods
    }
}
