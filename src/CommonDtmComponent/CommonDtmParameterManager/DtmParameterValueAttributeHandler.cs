using System;
using System.Globalization;
using System.Linq;
using CommonDtmInterfaces;
using CommonParameterTemplates;
using KernelInterfaces.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.CommonDtmParameterManager
{
    /// <summary>
    /// Lorsque la valeur dans l'application est modifiée (c'est à dire dans les données temporaires), alors on doit 
    /// positionner tous les attributes du parameté dtmValue comme étant modifié.
    /// Il y a 3 attributes modifié à positionner: CV, FS, Extended
    /// </summary>
    /// <example>
    /// la valeur dans l'application a été modifiée, alors il faut modifier tous les attributes [CV], [FS], [EX]
    /// </example>
    public class DtmParameterValueAttributeHandler : IDtmParameterValueAttributeHandler
    {
        private IBaseHandlerManager _baseHandlerManager;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DtmParameterValueAttributeHandler" /> class.
        /// </summary>
        /// <param name="baseHandlerManager">The base handler manager.</param>
        public DtmParameterValueAttributeHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerManager = baseHandlerManager;
        }
        #endregion

        #region Public methods

        /// <inheritdoc />
        public void InitializeHandler()
        {
            // no-op
        }

        /// <inheritdoc />
        public void ReleaseHandler()
        {
            _baseHandlerManager = null;
        }

        /// <inheritdoc />
        public void UpdateValueAttributes(IParameter parameter)
        {
            try
            {
                IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");

                UpdateModifiedCvAttribute(valueAttribute, out var modifiedCv);
                
                UpdateModifiedFsAttribute(parameter, out var modifiedFs);

                IAttribute modifiedExA = valueAttribute?.GetProperty("ModifiedEx");
                // ModifiedEx is true when either the current-configuration flag or the factory
                // flag is set; UpdateModifiedFsAttribute has already written it with the factory
                // flag alone.
                modifiedExA?.ChangeFrom(this, modifiedFs|| modifiedCv, true);   // to refresh display
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// This method is used to update (or not) our specific attribute : Modified
        /// </summary>
        /// <param name="valueAttr">Value of our parameter in current configuration</param>
        /// <param name="modifiedCv">Set to true if value of parameter between DPM and current configuration are different</param>
        private void UpdateModifiedCvAttribute(IExtendedAttribute valueAttr, out bool modifiedCv)
        {
            modifiedCv = false;
            
            if (valueAttr == null)
            {
                return;
            }

            IAttribute modifiedCvA = valueAttr.GetProperty("ModifiedCV");

            // ModifiedCV is refreshed only offline and before pre-treatment completes; otherwise
            // it keeps its last value and modifiedCv reports false.
            if (_baseHandlerManager.DtmParameterHandler.IsPreTreatmentCompleted || 
                _baseHandlerManager.KernelInstance.DtmMode != DtmMode.OFFLINE)
            {
                return;
            }

            modifiedCv = valueAttr.Modified;
            modifiedCvA.ChangeFrom(this, modifiedCv, true); // to save the current diagnostic state in the conf
        }

        /// <summary>
        /// This method is used to update (or not) our specific attribute : Modified
        /// </summary>
        /// <param name="parameter">Our parameter upon which mesure are computed in current configuration</param>
        /// <param name="modifiedFs">Set to true if value of parameter between factory settings and current configuration are different</param>
        private void UpdateModifiedFsAttribute(IParameter parameter, out bool modifiedFs)
        {
            IExtendedAttribute valueAttr = parameter.GetAttribute("Value");
            
            CommonParameterTemplates.DeviceParameter deviceParameter = parameter as CommonParameterTemplates.DeviceParameter;

            modifiedFs = false;

            if (deviceParameter != null)
            {
                string paramId = deviceParameter.Id;
                if (deviceParameter.HasLinkedAttributes())
                {
                    paramId = deviceParameter.Mnemo;
                }

                if (valueAttr != null)
                {
                    IAttribute modifiedFsA = valueAttr.GetProperty("ModifiedFS");
                    
                    long factorySourceValue;
                    long currentnValue;

                    if (valueAttr is BooleanAttribute)
                    {
                        currentnValue = valueAttr.AsBoolean() ? 1 : 0;

                        // Boolean factory values are compared as text, so only the exact "True"
                        // maps to 1 and any other text maps to 0.
                        factorySourceValue = 
                            deviceParameter.DisplayedFactoryValue.Equals("True") ? 1: 0;
                    }
                    else
                    {
                        currentnValue = _baseHandlerManager.DtmParameterValueHandler.GetCurrentValue(paramId);
                        factorySourceValue = _baseHandlerManager.DtmParameterValueHandler.GetFactoryValue(paramId);
                    }
                    
                    IExtendedAttribute cgtyA = _baseHandlerManager.GetCurrentConfiguration().GetParameter("CGTY")?.GetAttribute("Value");
                    if (cgtyA != null)
                    {
                        // With the "CUS" configuration type the reference is the factory value;
                        // any other type compares against the OemConf0Value attribute.
                        if (cgtyA.AsString().Equals("CUS"))
                        {
                            // When CGTY is missing, ModifiedFS is left unchanged and modifiedFs
                            // stays false.
                            modifiedFs = currentnValue != factorySourceValue;
                            modifiedFsA.ChangeFrom(this, modifiedFs, true);
                        }
                        else
                        {
                            string conf0RawValue = deviceParameter.GetAttributeValue("OemConf0Value");
                            if (conf0RawValue != null)
                            {
                                // A non-numeric conf0 value leaves 0, which may then be replaced
                                // by a matching enumeration key below.
                                long.TryParse(conf0RawValue, NumberStyles.Any, CultureInfo.InvariantCulture,
                                    out var conf0RawValueInLong);

                                // #462067: in conf0, Column possible values of FLD parameter can be returned as a string. We need to convert it in numeric value.
                                if (deviceParameter.GetAttribute("Value") is IEnumerableAttribute && _baseHandlerManager.DtmInterpreter != null)
                                {
                                    var possibleValues = _baseHandlerManager.DtmInterpreter.GetParameterPossibleValues(paramId);
                                    // Only the first possible value whose key equals the conf0
                                    // text is used; for example key "FOP" gives its numeric value.
                                    var valueFound = possibleValues?.Where(possibleValue => possibleValue.Key == conf0RawValue);
                                    if (valueFound != null)
                                    {
                                        // key FOP, bus powered : --> [0x40000000][ Numeric     ][ ][      ][Column]{0,64,128}[FLD]
                                        foreach (var value in valueFound)
                                        {
                                            conf0RawValueInLong = value.Value;
                                            break;
                                        }
                                    }
                                }

                                modifiedFs = currentnValue != conf0RawValueInLong;
                                modifiedFsA.ChangeFrom(this, modifiedFs, true);
                            }
                        }
                    }
                }

                IAttribute modifiedExA = valueAttr?.GetProperty("ModifiedEx");
                // When deviceParameter is not a DeviceParameter this block is skipped and
                // modifiedFs stays false.
                modifiedExA?.ChangeFrom(this, modifiedFs, true);
            }             
        }

        #endregion
    }
}
