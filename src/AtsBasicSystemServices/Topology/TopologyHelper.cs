/*
 * Reads display labels for nominal current and supply voltage from the device parameter model
 * found through the kernel, falling back to resource strings. The parameters manager port is
 * located by its id and cached for later calls. When the port cannot be found or a lookup fails,
 * each label keeps its resource text.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicSystemServices.Topology
{
    /// <summary>
    /// TopologyHelper Class
    /// </summary>
    public class TopologyHelper
    {
        #region Variables

        readonly IKernel _helperKernel;

        /// <summary>
        /// Filled lazily by GetDeviceParametersManagerPort; it stays null until a matching brick is
        /// found.
        /// </summary>
        private IParametersManagerPort _deviceParametersManagerPort;

        #endregion

        #region Constructor

        public TopologyHelper(IKernel kernel)
        {
            _helperKernel = kernel;
        }

        #endregion

        #region Public Methods

        public string GetNominalCurrentLabel()
        {
            string value = string.Empty;
            try
            {
                value = Properties.Resource.Print_Nominal_Current;
                // The NCD parameter's long label replaces the resource text only when the
                // attribute exists and is a StringAttribute.
                StringAttribute nominalCurrentLabelAttribute = GetDeviceParametersManagerPort()?.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#NCD|ATB#LongLabel") as StringAttribute;
                if (nominalCurrentLabelAttribute != null)
                {
                    value = nominalCurrentLabelAttribute.Value;
                }
            }
            catch (Exception) { }
            return value;
        }

        public string GetSupplyVoltageLabel()
        {
            string value = Properties.Resource.Print_Supply_Voltage;
            try
            {
                // Follows the same pattern for the SCAL parameter's long label.
                StringAttribute nominalSupplyVoltageLabelAttribute = GetDeviceParametersManagerPort()?.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#SCAL|ATB#LongLabel") as StringAttribute;
                if (nominalSupplyVoltageLabelAttribute != null) value = nominalSupplyVoltageLabelAttribute.Value;
            }
            catch (Exception) { }

            return value;

        }
        #endregion

        #region Private Methods

        private IParametersManagerPort GetDeviceParametersManagerPort()
        {
            // A failed search is not cached, so each later call scans the kernel's bricks again
            // until one matches. A null kernel always yields null.
            if (_deviceParametersManagerPort == null && _helperKernel != null)
            {
                IEnumerable<ParametersManagerBrick> parametersManagerBrick = _helperKernel.ElementsProvider.GetElements<ParametersManagerBrick>();
                if (parametersManagerBrick != null)
                {
                    foreach (ParametersManagerBrick parametersManagerBrickInstance in parametersManagerBrick)
                    {
                        // The first brick whose port id equals this device-module id is taken, and
                        // the search stops.
                        if (parametersManagerBrickInstance.parameterManagerPort.PMId.Equals("AtsBasic#DEV#Drive#DeviceModule.CD.ParameterModel"))
                        {
                            _deviceParametersManagerPort = parametersManagerBrickInstance.parameterManagerPort;
                            break;
                        }

                    }
                }
            }
            return _deviceParametersManagerPort;
        }
        #endregion
    }
}
