/*
 * Resolves unit short labels for device parameters. The constructor loads every parameter of the
 * UNITS configuration into a lookup by id, so the brick's DeviceParameters model must be available
 * when the handler is built, and a null brick throws there. The interpreter maps a parameter's
 * mnemo or id to a unit id, and the lookup turns that id into the ShortLabel text.
 */
using System;
using System.Collections.Generic;
using AtsOptimumParameterManager.OperationHandlers;
using CommonParameterTemplates;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumParameterManager
{
    public class UnitParameterHandler
    {
        /// <summary>
        /// The first unit parameter with a given id wins. Initialize fills this once, and nothing
        /// changes it afterwards.
        /// </summary>
        private readonly Dictionary<string, IParameter> unitParameterById;
        private readonly ParametersManagerBrick pmBrickInstance;
        private readonly GpHandler gpHandlerObj;
        public UnitParameterHandler(ParametersManagerBrick pmBrick, GpHandler gpHandler)
        {
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
            unitParameterById = new Dictionary<string, IParameter>();
            pmBrickInstance = pmBrick;
            Initialize();
        }
        /// <summary>
        /// Returns an empty string for an unknown unit id. A null id throws inside ContainsKey and
        /// is caught, also giving an empty string. A unit that lacks ShortLabel gives null.
        /// </summary>
        public string GetValue(string unitId)
        {
            string result = string.Empty;
            try
            {
                if (unitParameterById != null && unitParameterById.ContainsKey(unitId))
                {
                    result = unitParameterById[unitId]?.GetAttribute("ShortLabel")?.AsString();
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        public void UpdateParameterUnit(DeviceParameter deviceParameter)
        {
            try
            {
                if (deviceParameter != null)
                {
                    // Linked parameters are looked up by mnemo, and all others by id.
                    string mnemoOrId = deviceParameter.HasLinkedAttributes() ? deviceParameter.Mnemo : deviceParameter.Id;
                    string unitId = gpHandlerObj.Ps3Interpreter.GetParameterUnitId(mnemoOrId);
                    string unitLabel = GetValue(unitId);
                    // An empty or missing label leaves the current UnitLabel as it is.
                    if (!string.IsNullOrEmpty(unitLabel))
                    {
                        deviceParameter.UnitLabel = unitLabel;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the unit's ShortLabel, not the unit id, and always queries by parameter Id, even
        /// for linked parameters. The result is empty when no unit is found.
        /// </summary>
        public string GetParameterUnitId(IParameter parameter)
        {
            string result = string.Empty;
            if (parameter != null)
            {
                try
                {
                    string unitId = gpHandlerObj.Ps3Interpreter.GetParameterUnitId(parameter.Id);
                    if (!string.IsNullOrEmpty(unitId))
                    {
                        result = GetValue(unitId);
                    }
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
        private void Initialize()
        {
            IConfiguration unitsConfiguration =
                pmBrickInstance.GetModel("DeviceParameters")?.GetConfiguration("UNITS");
            if (unitsConfiguration != null)
            {
                IList<IParameter> allUnitParameters = unitsConfiguration.GetParameters();
                foreach (IParameter unitParameter in allUnitParameters)
                {
                    if (!unitParameterById.ContainsKey(unitParameter.Id))
                    {
                        unitParameterById.Add(unitParameter.Id, unitParameter);
                    }
                }
            }
        }
    }
}
