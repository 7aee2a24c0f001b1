/*
 * Maps unit ids to unit labels. The constructor indexes the parameters of the DeviceParameters
 * model's "UNITS" configuration by their Id. The interpreter supplies the unit id for a parameter,
 * and GetValue turns it into that unit parameter's ShortLabel. UpdateParameterUnit writes that
 * label to a DeviceParameter, looking it up by mnemonic when the parameter has linked attributes.
 * Lookup failures give an empty string and leave labels unchanged.
 */
using System;
using System.Collections.Generic;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;

namespace Ats48PlusParameterManager.OperationHandlers
{
    public class UnitParameterHandler
    {
        private readonly Dictionary<string, IParameter> unitParameterById;
        private readonly ParametersManagerBrick pmBrickInstance;
        private readonly GpHandler gpHandlerObj;

        /// <summary>
        /// Constructor for UnitParameterHandler.
        /// </summary>
        public UnitParameterHandler(ParametersManagerBrick pmBrick, GpHandler gpHandler)
        {
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
            unitParameterById = new Dictionary<string, IParameter>();
            pmBrickInstance = pmBrick;
            Initialize();
        }

        #region Public Functions
        /// <summary>
        /// This function gets the value of the parameter on basis of provided unit.
        /// </summary>
        public string GetValue(string unitId)
        {
            string value = string.Empty;
            try
            {
                // An unknown id gives an empty string. A null id makes ContainsKey throw, which is
                // caught, so the result is empty as well.
                if (unitParameterById != null && unitParameterById.ContainsKey(unitId))
                {
                    var labelAttribute = unitParameterById[unitId]?.GetAttribute("ShortLabel");
                    if (labelAttribute != null)
                    {
                        value = labelAttribute.AsString();
                    }
                }

            }
            catch (Exception exception)
            {
                
            }

            return value;
        }

        /// <summary>
        /// This function gets the unit id of the parameter.
        /// </summary>
        public string GetParameterUnitId(IParameter parameter)
        {
            string unitId = string.Empty;
            if (parameter != null)
            {
                try
                {
                    // The interpreter is queried by the parameter's Id, without the mnemonic
                    // fallback used in UpdateParameterUnit.
                    string unit = gpHandlerObj.Ps3Interpreter.GetParameterUnitId(parameter.Id);
                    if (!string.IsNullOrEmpty(unit))
                    {
                        unitId = GetValue(unit);
                    }
                }
                catch (Exception exception)
                {
                    
                }
            }
            return unitId;
        }

        /// <summary>
        /// Function to update the unit.
        /// </summary>
        public void UpdateParameterUnit(DeviceParameter deviceParameter)
        {
            try
            {
                if (deviceParameter != null)
                {
                    string id = deviceParameter.Id;
                    // For parameters with linked attributes, the unit is looked up by Mnemo
                    // instead of Id.
                    if (deviceParameter.HasLinkedAttributes())
                    {
                        id = deviceParameter.Mnemo;
                    }
                    string unit = gpHandlerObj.Ps3Interpreter.GetParameterUnitId(id);
                    string unitValue = GetValue(unit);
                    // An empty label leaves any existing UnitLabel in place rather than clearing
                    // it.
                    if (!string.IsNullOrEmpty(unitValue))
                    {
                        deviceParameter.UnitLabel = unitValue;
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
        #endregion

        #region Private Functions

        private void Initialize()
        {
            // A missing model or "UNITS" configuration leaves the dictionary empty, so every
            // lookup returns an empty string.
            var unitConfiguration = pmBrickInstance.GetModel("DeviceParameters")?.GetConfiguration("UNITS");
            if (unitConfiguration != null)
            {
                foreach (IParameter param in unitConfiguration.GetParameters())
                {
                    // When two unit parameters share an Id, the first one found is kept.
                    if (!unitParameterById.ContainsKey(param.Id))
                    {
                        unitParameterById.Add(param.Id, param);
                    }
                }
            }
        }
        #endregion
    }
}
