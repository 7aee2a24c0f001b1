/*
 * Adapts an IPs2InterpreterAtv71 (a Ps2Interpreter built from the kernel) to the parameter
 * architecture of an ATV71 drive. InstantiateConfigurationGp must run first: it creates the
 * interpreter, gathers extended identification values, checks the checksums of the GP interpreter
 * and wrapper DLLs, and initializes the PAM from an XML description. After that,
 * UpdateGpBasedOnConfiguration pushes one named configuration's values into the interpreter, and
 * the Transform methods turn raw integer codes into display strings with units. The Transform and
 * update methods swallow every exception and fall back to the input value or to doing nothing. The
 * plain delegating methods throw NullReferenceException if no interpreter exists yet.
 */
using ArchitectureLayer.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CommonDtmShared.Common;

namespace Atv71Interpreter
{
    public class Atv71ParametersManager
    {
        #region private attributes
        /// <summary>
        /// Assigned only in the constructor; it supplies bin paths and is passed to the
        /// interpreter.
        /// </summary>
        private readonly IKernel _kernel;
        private readonly IConfiguration _sourceConfiguration;
        private readonly IParameter _identificationParameter;
        /// <summary>
        /// Stays null until InstantiateConfigurationGp runs, and each later call replaces it with a
        /// fresh instance.
        /// </summary>
        private IPs2InterpreterAtv71 _ps3Interpreter;

        #endregion private attributes

        #region public methods
        public Atv71ParametersManager(IKernel kernel, IConfiguration sourceConfiguration, IParameter identificationParameter)
        {
            // The catch swallows ArgumentNullException, so a null argument does not fail
            // construction. That field and every field assigned after it stay null; for example a
            // null kernel leaves all three unset.
            try
            {
                _kernel = kernel ?? throw new ArgumentNullException(nameof(kernel));
                _sourceConfiguration = sourceConfiguration ?? throw new ArgumentNullException(nameof(sourceConfiguration));
                _identificationParameter = identificationParameter ?? throw new ArgumentNullException(nameof(identificationParameter));

            }
            catch (ArgumentNullException)
            {
            }
        }

        /// <summary>
        /// Instantiates the configuration gp.
        /// </summary>
        /// <returns>True if the initialisation of the GP wass sucessfull.</returns>
        public bool InstantiateConfigurationGp()
        {
            bool result = false;
            try
            {
                // The interpreter is created before the checksum checks, so it is non-null even
                // when they fail and the method returns false.
                _ps3Interpreter = InstantiatePs2Interpreter();

                // Built before the checksum test and passed to InitializePam only when both
                // checksums pass.
                Dictionary<string, ushort> extendedValuesAttributes = RetrieveExtendedValues();

                string GpInterpreterDllPath = _kernel.GetFullAbsoluteBinPath("ATV71_1_GpInterpreter.dll");
                string xmlFilePath = _kernel.GetFullAbsoluteBinPath("RSXS_InterpretedGp_A6.5IE76#01.xml");

                // CodeBase is a file URI. UriBuilder.Path gives its path part with escapes such as
                // %20, and UnescapeDataString restores those characters before the directory is
                // taken.
                var uriBuilder = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                string wrapperDllPath = Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path)) + "\\ATV71PS2Wrapper.dll";

                // Because of the && the wrapper checksum is checked only when the GP interpreter
                // checksum passes, and a failure of either shows a modal warning box instead of
                // initializing.
                if (ChecksumValidator.ValidateChecksum(GpInterpreterDllPath, Atv71ChecksumManager.PossibleGHashKeys) && ChecksumValidator.ValidateChecksum(wrapperDllPath, Atv71ChecksumManager.PossibleWHashKeys))
                {
                    result = _ps3Interpreter.InitializePam(xmlFilePath, GpInterpreterDllPath, extendedValuesAttributes);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(Utilities.Checksum_Validation_Warning_Message, Utilities.Warning_Title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Updates the GP based on configuration.
        /// </summary>
        /// <param name="confName">Name of the conf.</param>
        public void UpdateGpBasedOnConfiguration(string confName)
        {
            try
            {
                if (_ps3Interpreter != null)
                {
                    // Consistency is disabled for the whole batch of writes; the finally block
                    // re-enables it and refreshes the parameter properties even when a write
                    // throws, and that exception then reaches the outer catch and is swallowed.
                    _ps3Interpreter.DisableConsistency();
                    try
                    {
                        foreach (IParameter parameter in _sourceConfiguration.GetParameters())
                        {
                            // Reads the attribute named after the configuration, for example
                            // confName "Conf1" gives the parameter's "Conf1" attribute text.
                            string sourceValue = parameter.GetAttributeValue(confName);
                            Dictionary<int, string> possibleValues = _ps3Interpreter.GetParameterPossibleValues(parameter.Id);
                            if (possibleValues != null && possibleValues.Any())
                            {
                                if (possibleValues.ContainsValue(sourceValue))
                                {
                                    // Maps display text back to its code: with possible values
                                    // {0:"No", 1:"Yes"} and source "Yes", code 1 is written. If
                                    // several codes share the text, the first in dictionary
                                    // enumeration order wins.
                                    int code = possibleValues.First(x => x.Value == sourceValue).Key;
                                    _ps3Interpreter.SetParameterCurrentValue(parameter.Id, code);
                                }
                                else
                                {
                                    // Text that is neither a listed value nor an integer is
                                    // skipped, so that parameter keeps its current value.
                                    if (int.TryParse(sourceValue, out int res))
                                    {
                                        _ps3Interpreter.SetParameterCurrentValue(parameter.Id, res);
                                    }
                                }
                            }
                            else
                            {
                                if (int.TryParse(sourceValue, out int res))
                                {
                                    _ps3Interpreter.SetParameterCurrentValue(parameter.Id, res);
                                }
                            }
                        }
                    }
                    finally
                    {
                        _ps3Interpreter.EnableConsistency();
                        _ps3Interpreter.UpdateParametersProperties();
                    }
                }
                else
                {
                    // Thrown inside the try, so it is caught just below and a missing interpreter
                    // makes the call a silent no-op.
                    throw new NullReferenceException("Interpreter is null - _ps3Interpreter");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Transforms the real value to displayed value.
        /// </summary>
        /// <param name="realValue">The real value.</param>
        /// <param name="targetParameter">The target parameter.</param>
        /// <returns>The displayed value</returns>
        public string TransformRealValueToDisplayedValue(string realValue, IParameter targetParameter)
        {
            string result = realValue;
            try
            {
                // May be null when no interpreter exists; the interpolations below then render it
                // as empty text.
                string unitLevel = _ps3Interpreter?.GetParameterUnitId(targetParameter.Id);
                var attribute = targetParameter.GetAttribute("Value");

                // Plain integer attributes are converted by the interpreter; any other attribute
                // type falls through and the raw text is returned unchanged.
                if (attribute is Int16Attribute || attribute is Int32Attribute || attribute is UInt16Attribute || attribute is UInt32Attribute)
                {
                    result = GetDisplayedValue(targetParameter.Id, realValue, result, unitLevel);
                }
                else if (attribute is IEnumerableAttribute enumerableAttribute)
                {
                    // The attribute's own code-to-text table is tried first, and the interpreter
                    // is used only when it has no entry, giving for example "12.5 Hz" for
                    // interpreter output "12.5" and unit "Hz".
                    result = enumerableAttribute.GetDisplayedValueFromCode(realValue);
                    if (result == null)
                    {
                        if (int.TryParse(realValue, out int code)) //Pas de mnemo -> envoi du code pour transformation en valeur affichée
                        {
                            result = $"{_ps3Interpreter?.TransformRealValueToDisplayedValue(targetParameter.Id, code)} {unitLevel}";
                        }
                        else
                        {
                            result = realValue;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Same as TransformRealValueToDisplayedValue(string, IParameter), except that the
        /// realValue is first looked up as display text, and for mixed and Int16 enum attributes
        /// the matching code is returned as-is.
        /// </summary>
        public string TransformRealValueToDisplayedValueNonModifiedParameters(string realValue, IParameter targetParameter)
        {
            string result = realValue;
            try
            {
                string unitLevel = _ps3Interpreter?.GetParameterUnitId(targetParameter.Id);
                var attribute = targetParameter.GetAttribute("Value");

                if (attribute is Int16Attribute || attribute is Int32Attribute || attribute is UInt16Attribute || attribute is UInt32Attribute)
                {
                    result = GetDisplayedValue(targetParameter.Id, realValue, result, unitLevel);
                }
                else if (attribute is IEnumerableAttribute enumerableAttribute)
                {
                    string code = enumerableAttribute.GetCodeFromValue(realValue);
                    if (code != null)
                    {
                        // Only these three attribute types return the code early; other enumerable
                        // types with a matching code continue to the code-to-text lookup below.
                        if (enumerableAttribute is UInt16MixedAttribute ||
                            enumerableAttribute is Int16EnumAttribute ||
                            enumerableAttribute is UInt32MixedAttribute)
                        {
                            return code;
                        }
                    }
                    result = enumerableAttribute.GetDisplayedValueFromCode(realValue);
                    if (result == null)
                    {
                        if (int.TryParse(realValue, out int value)) //Pas de mnemo -> envoi du code pour transformation en valeur affichée
                        {
                            result = $"{_ps3Interpreter?.TransformRealValueToDisplayedValue(targetParameter.Id, value)} {unitLevel}";
                        }
                        else
                        {
                            result = realValue;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Transforms the real value to displayed value.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="realValue">The real value.</param>
        /// <returns>The displayed value.</returns>
        public string TransformRealValueToDisplayedValue(IParameter parameter, string realValue)
        {
            string result = realValue;
            try
            {
                string unitLevel = _ps3Interpreter?.GetParameterUnitId(parameter.Id);
                if (int.TryParse(realValue, out int value))
                {
                    result = $"{_ps3Interpreter?.TransformRealValueToDisplayedValue(parameter.Id, value)} {unitLevel}";
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Transforms the real value to scaled value.
        /// </summary>
        /// <param name="parameterId">The parameter identifier.</param>
        /// <param name="realValue">The real value.</param>
        /// <param name="targetParameter">The target parameter.</param>
        /// <returns>The scaled value</returns>
        public string TransformRealValueToScaledValue(string parameterId, string realValue, IParameter targetParameter)
        {
            string result = realValue;
            try
            {
                var attribute = targetParameter.GetAttribute("Value");

                if (attribute is Int16Attribute || attribute is Int32Attribute || attribute is UInt16Attribute || attribute is UInt32Attribute)
                {
                    if (int.TryParse(realValue, out int value))
                    {
                        // No null-conditional operator here: without an interpreter this throws
                        // and the catch returns realValue.
                        result = _ps3Interpreter.TransformRealValueToDisplayedValue(parameterId, value);
                    }
                }
            }
            catch (Exception)
            {
                result = realValue;
            }

            return result;
        }

        /// <summary>
        /// Determines whether the parameter corresponding with the identifier exist in the architecture.
        /// </summary>
        /// <param name="parameterCode">The parameter code.</param>
        /// <returns>
        ///   <c>true</c> if the parameter exists in the architecture; otherwise, <c>false</c>.
        /// </returns>
        public bool IsParameterExists(string parameterCode)
        {
            // Like the delegating methods below, this dereferences the interpreter directly and
            // throws NullReferenceException before InstantiateConfigurationGp has run.
            return _ps3Interpreter.IsParameterExists(parameterCode);
        }

        /// <summary>
        /// Finalizes the PAM.
        /// </summary>
        public void FinalizePam()
        {
            // Does not clear the interpreter field, so the instance stays referenced after its PAM
            // is finalized.
            _ps3Interpreter.FinalizePam();
        }

        /// <summary>
        /// Gets the parameter number of decimal.
        /// </summary>
        /// <param name="parameterId">The parameter identifier.</param>
        /// <returns>The number of decimals.</returns>
        public uint GetParameterNumberOfDecimal(string parameterId)
        {
            return _ps3Interpreter.GetParameterNumberOfDecimal(parameterId);
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Instantiates the ps2 interpreter.
        /// </summary>
        /// <returns></returns>
        private IPs2InterpreterAtv71 InstantiatePs2Interpreter()
        {
            return new Ps2Interpreter(this._kernel);
        }

        /// <summary>
        /// Gets the numerical parameter default value.
        /// </summary>
        /// <param name="sMnemo">The mnemo of the parameter.</param>
        /// <returns>The default factory value.</returns>
        public int GetNumericalParameterDefaultValue(string sMnemo)
        {
            return _ps3Interpreter.GetNumericalParameterDefaultValue(sMnemo);
        }

        /// <summary>
        /// Gets the parameter current value.
        /// </summary>
        /// <param name="sMnemo">The mnemo.</param>
        /// <returns>The code in the GP file.</returns>
        public int GetParameterCurrentValue(string sMnemo)
        {
            return _ps3Interpreter.GetParameterCurrentValue(sMnemo);
        }

        /// <summary>
        /// Gets the parameter unit identifier.
        /// </summary>
        /// <param name="code">The code of the parameter.</param>
        /// <returns>The unitId.</returns>
        public string GetParameterUnitId(string code)
        {
            return _ps3Interpreter.GetParameterUnitId(code);
        }

        /// <summary>
        /// Gets the parameter possible values.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>A dictionary with the enum codes and associated values, with the code as key and the value as item. </returns>
        public Dictionary<int, string> GetParameterPossibleValues(IParameter parameter)
        {
            return _ps3Interpreter.GetParameterPossibleValues(parameter.Id);
        }

        /// <summary>
        /// Retrieves the dictionary containing the NVM addresses and values retrieved from identification parameter.
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, ushort> RetrieveExtendedValues()
        {
            // Each key is looked up as an attribute named "Drive_" plus the key, for example
            // "Drive_VGP".
            string[] extendedValues = new string[] { "NCV", "VCAL", "VGP", "VFD", "O1CT", "O2CT", "EBHT", "NCVE", "C1CT" };

            var result = new Dictionary<string, ushort>();

            foreach (var extendedValue in extendedValues)
            {
                IAttribute valueAttribute = _identificationParameter?.GetAttribute($"Drive_{extendedValue}");

                // A missing attribute, non-numeric text or a number above 65535 leaves value at 0,
                // so such keys are still added with 0.
                ushort.TryParse(valueAttribute?.AsString(), out ushort value);

                // C1CT is left out only when its attribute exists with empty text; when the
                // attribute is missing entirely the else branch adds C1CT with 0.
                if (valueAttribute != null && extendedValue == "C1CT")
                {
                    if (!String.IsNullOrEmpty(valueAttribute.AsString()))
                        result.Add(extendedValue, value);
                }
                else
                {
                    result.Add(extendedValue, value);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the displayed value.
        /// </summary>
        /// <param name="parameterId">The parameter identifier.</param>
        /// <param name="realValue">The real value.</param>
        /// <param name="displayedValue">The displayed value.</param>
        /// <param name="unitLevel">The unit level.</param>
        /// <returns></returns>
        private string GetDisplayedValue(string parameterId, string realValue, string displayedValue, string unitLevel)
        {
            // Non-integer text returns the displayedValue passed in, which callers set to
            // realValue, so for example "abc" comes back as "abc".
            if (int.TryParse(realValue, out int value))
            {
                displayedValue = $"{_ps3Interpreter?.TransformRealValueToDisplayedValue(parameterId, value)} {unitLevel}";
            }

            return displayedValue;
        }


        #endregion private methods
    }
}
