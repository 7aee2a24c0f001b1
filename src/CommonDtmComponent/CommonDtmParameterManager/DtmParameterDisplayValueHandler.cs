/*
 * Converts raw values held by the DTM interpreter into display strings for device parameters and
 * back, and writes current and factory display strings onto DeviceParameter objects. Each public
 * entry point takes accessLock, resolves the interpreter mnemonic with GetParameterId and looks up
 * the DtmParameter. It then formats the value through the private GetValue, TransFormValue and
 * GetValueWithUnit helpers. Exceptions are caught, so callers get an empty string or null instead.
 * After ReleaseHandler nulls the manager, interpreter access throws inside those catch blocks and
 * the getters return their defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommonDtmInterfaces;
using CommonParameterTemplates;
using ParametersManager.Tools;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.CommonDtmParameterManager
{
	public abstract class DtmParameterDisplayValueHandler : IDtmParameterDisplayValueHandler
	{
		/// <summary>
		/// IsNumeric returns false for the ids listed here, so an enumerable attribute of such a
		/// parameter is never sent through the interpreter by TransFormValue and keeps its value
		/// unchanged.
		/// </summary>
		public abstract List<string> EnumParamtersWithNumericDisplay { get; }

		private IBaseHandlerManager _baseHandlerManager;

		/// <summary>
		/// One lock guards every interpreter access made through this handler. Nested calls, such
		/// as UpdateFactoryValue calling GetFactoryValue, take it again on the same thread, which
		/// C# locks allow.
		/// </summary>
		private readonly object accessLock = new object();

		protected DtmParameterDisplayValueHandler(IBaseHandlerManager baseHandlerManager)
		{
			_baseHandlerManager = baseHandlerManager;
		}

		#region IDtmParameterDisplayValueHandler Members

		/// <summary>
		/// Get the displayValue of the current parameter value
		/// </summary>
		/// <param name="deviceParameter">the device parameter</param>
		public string GetCurrentValue(DeviceParameter deviceParameter)
		{
			string ret = string.Empty;
			try
			{
				lock (accessLock)
				{
					string sMnemo = GetParameterId(deviceParameter);
					DtmParameter dtmParameter = _baseHandlerManager.DtmInterpreter.GetParameterInfo(sMnemo);
					if (dtmParameter != null)
					{
						// For signed parameters the value is narrowed to int and widened back, so
						// its low 32 bits are read as signed: a stored 4294967295 becomes -1 in
						// the default unchecked context.
						long lValue = _baseHandlerManager.DtmInterpreter.IsParameterSigned(sMnemo)
							? (int) dtmParameter.CurrentValue
							: dtmParameter.CurrentValue;

						ret = GetValue(deviceParameter, DisplayValueType.Current, lValue);
					}
				}
			}
			catch (Exception)
			{
				// Not managed
			}
			return ret;
		}

		/// <summary>
		/// Get the displayValue of the factory value
		/// </summary>
		/// <param name="deviceParameter">the device parameter</param>
		public string GetFactoryValue(DeviceParameter deviceParameter)
		{
			string result = string.Empty;
			try
			{
				lock (accessLock)
				{
					string sMnemo = GetParameterId(deviceParameter);
					DtmParameter dtmParameter = _baseHandlerManager.DtmInterpreter.GetParameterInfo(sMnemo);
					if (dtmParameter != null)
					{
						// For Decimal, Enumerate, Register and SpecializedEnumerate types, the
						// private GetValue ignores this DefaultValue and asks
						// DtmParameterValueHandler.GetFactoryValue instead. Only Simple and Mixed
						// types format it.
						result = GetValue(deviceParameter, DisplayValueType.Default, dtmParameter.DefaultValue);
					}
				}
			}
			catch (Exception)
			{
				// Not managed
			}

			return result;
		}

		/// <summary>
		/// Returns the displayed value as a percentage of the min–max span, rounded to two
		/// decimals. It returns empty when there is no manager or the parameter is not a
		/// DeviceParameter, and null when the value cannot be parsed or the span is zero.
		/// </summary>
		public string GetPercentageModeValueOfAttribute(ICustomParameter customParameter, string attributeId)
		{
			string ret = null;
			try
			{
				lock (accessLock)
				{
					if (_baseHandlerManager == null || !(customParameter is DeviceParameter curParam))
					{
						return string.Empty;
					}
					string sMnemo = GetParameterId(curParam);
					DtmParameter dtmParameter = _baseHandlerManager.DtmInterpreter.GetParameterInfo(sMnemo);
					if (dtmParameter != null)
					{
						long lMinVal = dtmParameter.MinimumValue;
						long lMaxVal = dtmParameter.MaximumValue;

						// The unit label is removed so the interpreter can turn the remaining text
						// back into a raw value; "12 mm" becomes "12 ".
						string sTmpValue = curParam.DisplayedValue;
						if (!string.IsNullOrEmpty(curParam.UnitLabel))
						{
							sTmpValue = sTmpValue.Replace(curParam.UnitLabel, string.Empty);
						}

						long lVal;
						// If the reverse transform yields null or non-numeric text, TryParse fails
						// and ret stays null.
						if (long.TryParse(TransformDisplayedValueToRealValue(curParam, attributeId, sTmpValue), out lVal))
						{
							long denominateur = lMaxVal - lMinVal;
							long numerateur = lVal - lMinVal;

							// Avoid the division by 0
							if (denominateur != 0)
							{
								// Example: min 0, max 200 and raw value 50 give 50*100/200 = 25.
								// Min -10, max 10 and value 0 give 10*100/20 = 50.
								double doubleValue = (numerateur * 100) / (double) denominateur;
								// The string round trip only keeps the rounded value, for example
								// 33.3333 becomes 33.33, written with the invariant culture.
								if (
									double.TryParse(
										Math.Round(doubleValue, 2).ToString(CultureInfo.InvariantCulture),
										NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
								{
									ret = doubleValue.ToString(CultureInfo.InvariantCulture);
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return ret;
		}

		/// <summary>
		/// Formats an arbitrary raw value with DisplayValueType.None, so non-Simple/Mixed types
		/// print the number itself, and then adds the unit through GetValueWithUnit.
		/// </summary>
		public string GetValue(DeviceParameter deviceParameter, long curValue)
		{
			string ret = string.Empty;
			try
			{
				lock (accessLock)
				{
					string sMnemo = GetParameterId(deviceParameter);
					if (_baseHandlerManager.DtmInterpreter.GetParameterInfo(sMnemo) != null)
					{
						string val = GetValue(deviceParameter, DisplayValueType.None, curValue);
						ret = GetValueWithUnit(deviceParameter, val);
					}
				}
			}
			catch (Exception)
			{
			}
			return ret;
		}

		public void InitializeHandler()
		{
		}

		/// <summary>
		/// From here on, every method that reaches _baseHandlerManager throws inside its try block
		/// and returns its default.
		/// </summary>
		public void ReleaseHandler()
		{
			_baseHandlerManager = null;
		}

		/// <summary>
		/// Transform a displayed value to a real value
		/// </summary>
		/// <param name="relatedAttribute">The attribute containing this value</param>
		/// <param name="displayedValue">The DisplayValue of the attribute</param>
		public string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue)
		{
			string sOut = string.Empty;
			try
			{
				lock (accessLock)
				{
					sOut = TransFormValue(relatedAttribute, displayedValue, TransformValueType.DisplayValueToRealValue);
				}
			}
			catch (Exception)
			{
				// Not managed
			}

			return sOut;
		}

		/// <summary>
		/// When the interpreter knows the mnemonic, displayedValue is converted to a raw value.
		/// When it does not, the attribute's current string is returned as is and displayedValue is
		/// ignored. A null parameter gives empty; a known mnemonic without info, or an exception,
		/// gives null.
		/// </summary>
		public string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayedValue)
		{
			long? iOut = null;
			if (deviceParameter != null)
			{
				try
				{
					lock (accessLock)
					{
						string sMnemo = deviceParameter.Id;
						if (deviceParameter is DeviceParameter deviceParam)
						{
							sMnemo = GetParameterId(deviceParam);
						}

						if (_baseHandlerManager.DtmInterpreter.ParameterMnemos.Contains(sMnemo))
						{
							if (_baseHandlerManager.DtmInterpreter.GetParameterInfo(sMnemo) != null)
							{
								iOut = _baseHandlerManager.DtmInterpreter.TransformDisplayedValueToRealValue(
									sMnemo, displayedValue);
							}
						}
						else
						{
							// Returning from inside the lock releases it.
							return deviceParameter.GetAttribute(attributeId).AsString();
						}
					}
				}
				catch (Exception)
				{
				}
			}

			return deviceParameter == null ? string.Empty : iOut?.ToString();
		}

		/// <summary>
		///  Transform a real value to a displayed value
		/// </summary>
		/// <param name="relatedAttribute">The attribute containing this value</param>
		/// <param name="realValue">The RealValue of the attribute to transform</param>
		public string TransformRealValueToDisplayValue(IAttribute relatedAttribute, string realValue)
		{
			string sOut = string.Empty;
			try
			{
				lock (accessLock)
				{
					sOut = TransFormValue(relatedAttribute, realValue, TransformValueType.RealValueToDisplayValue);
				}
			}
			catch (Exception)
			{
				// Not managed
			}

			return sOut;
		}

		/// <summary>
		/// Update the Attribute "DisplayFactoryValue" of a given DeviceParameter
		/// </summary>
		/// <param name="deviceParameter">The related device parameter</param>
		public void UpdateFactoryValue(DeviceParameter deviceParameter)
		{
			try
			{
				string factoryValue = GetFactoryValue(deviceParameter);

				var valueAttribute = deviceParameter.GetAttribute("Value");
				lock (accessLock)
				{
					string configurationMarketType = _baseHandlerManager.GetCurrentConfiguration().GetParameter("CGTY")?.GetAttribute("Value").AsString();
					if (configurationMarketType != null)
					{
						if (configurationMarketType.Equals("CUS"))
						{
							UpdateFactoryValueForZallanexFactory(deviceParameter, valueAttribute, factoryValue);
						}
						else
						{
							UpdateFactoryValueForOem(deviceParameter, valueAttribute);
						}
					}
				}
			}
			catch (Exception)
			{
				//Nothing
			}
		}

		/// <summary>
		/// Update the displayValue of the parameter value
		/// </summary>
		/// <param name="deviceParameter">the device parameter</param>
		public void UpdateValue(DeviceParameter deviceParameter)
		{
			try
			{
				string value = GetCurrentValue(deviceParameter);
				deviceParameter.DisplayedValue = GetValueWithUnit(deviceParameter, value);
			}
			catch (Exception)
			{
				//Not managed
			}
		}

		/// <summary>
		/// For an enumerable Value attribute, an integer factory value is mapped through the
		/// interpreter's name-to-code dictionary to a name whose display text is used. A mixed
		/// attribute with no matching code gets "value unit". In every other enumerable case
		/// DisplayedFactoryValue is left untouched. Non-enumerable attributes get the value and
		/// unit, trimmed.
		/// </summary>
		private void UpdateFactoryValueForZallanexFactory(DeviceParameter deviceParameter,
			IExtendedAttribute valueAttribute, string factoryValue)
		{
			if (valueAttribute is IEnumerableAttribute attribute)
			{
				if (int.TryParse(factoryValue, out int factoryValueInInt))
				{
					string sMnemo = GetParameterId(deviceParameter);
					Dictionary<string, int> valuesCodesList = _baseHandlerManager.DtmInterpreter.GetParameterPossibleValues(sMnemo);
					if (valuesCodesList != null && valuesCodesList.ContainsValue(factoryValueInInt))
					{
						// Only the first matching key in dictionary enumeration order is used; the
						// return ends the loop.
						foreach (KeyValuePair<string, int> possibleValue in valuesCodesList.Where(possibleValue => possibleValue.Value == factoryValueInInt))
						{
							deviceParameter.DisplayedFactoryValue = attribute.GetDisplayedValueFromCode(possibleValue.Key);
							return;
						}
					}
					else
					{
						if (valueAttribute is AbstractMixedAttribute)
						{
							// This path is not trimmed, so an empty unit label leaves a trailing
							// space.
							deviceParameter.DisplayedFactoryValue = factoryValue + " " + deviceParameter.UnitLabel;
							return;
						}
					}
				}

				return;
			}

			deviceParameter.DisplayedFactoryValue = (factoryValue + " " + deviceParameter.UnitLabel).Trim();
		}

		/// <summary>
		/// Reads the factory value from the "OemConf0Value" attribute and leaves
		/// DisplayedFactoryValue unchanged when it is missing. For enumerable attributes a numeric
		/// code is swapped for its name in the possible-values dictionary, and that name's display
		/// text is used when the attribute has one. Otherwise the parsed number is formatted by the
		/// interpreter and the unit is appended.
		/// </summary>
		private void UpdateFactoryValueForOem(DeviceParameter deviceParameter, IExtendedAttribute valueAttribute)
		{
			string sMnemo = GetParameterId(deviceParameter);
			string formattedValue = deviceParameter.GetAttributeValue("OemConf0Value");

			if (formattedValue is null)
			{
				return;
			}

			// NumberStyles.Any with the invariant culture accepts forms such as " 12 " or "1,000".
			bool canBeConvert = long.TryParse(formattedValue, NumberStyles.Any, CultureInfo.InvariantCulture, out long value);
			IEnumerableAttribute attribute = valueAttribute as IEnumerableAttribute;
			if (attribute != null)
			{
				Dictionary<string, int> valuesPossibles = _baseHandlerManager.DtmInterpreter.GetParameterPossibleValues(sMnemo);
				if (canBeConvert && valuesPossibles != null && valuesPossibles.ContainsValue((int)value))
				{
					foreach (KeyValuePair<string, int> possibleValue in valuesPossibles.Where(possibleValue => possibleValue.Value == value))
					{
						formattedValue = possibleValue.Key;
						break;
					}
				}
			}

			if (attribute != null && attribute.GetDisplayedValueFromCode(formattedValue) != null)
			{
				deviceParameter.DisplayedFactoryValue = attribute.GetDisplayedValueFromCode(formattedValue);
				return;
			}

			if (_baseHandlerManager.DtmInterpreter.ParameterMnemos.Contains(sMnemo))
			{
				string valueString = _baseHandlerManager.DtmInterpreter.TransformRealValueToDisplayedValue(sMnemo,
					value);
				deviceParameter.DisplayedFactoryValue = valueString + " " + deviceParameter.UnitLabel;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Parameters with linked attributes are addressed by Mnemo, which DtmParameterHandler's
		/// initialization sets from the interpreter; all others use Id.
		/// </summary>
		private string GetParameterId(DeviceParameter deviceParameter)
		{
			string sMnemo = deviceParameter.Id;
			if (deviceParameter.HasLinkedAttributes())
			{
				sMnemo = deviceParameter.Mnemo;
			}
			return sMnemo;
		}

		/// <summary>
		/// Types not listed in the switch leave ret empty.
		/// </summary>
		private string GetValue(DeviceParameter deviceParameter, DisplayValueType displayValueType, long paramValue)
		{
			string ret = string.Empty;
			string sMnemo = GetParameterId(deviceParameter);
			DtmParameter dtmParameter = _baseHandlerManager.DtmInterpreter.GetParameterInfo(sMnemo);
			if (dtmParameter != null)
			{
				switch (dtmParameter.Type)
				{
					case DtmParameter.EnumType.Simple:
					case DtmParameter.EnumType.Mixed:
						// Simple and Mixed types get interpreter-formatted text from paramValue.
						// The other types show paramValue as a raw number, or the stored factory
						// value for a factory display.
						ret = _baseHandlerManager.DtmInterpreter.TransformRealValueToDisplayedValue(dtmParameter.Mnemo,
							paramValue);
						break;
					case DtmParameter.EnumType.Decimal:
					case DtmParameter.EnumType.Enumerate:
					case DtmParameter.EnumType.Register:
					case DtmParameter.EnumType.SpecializedEnumerate:
						if (displayValueType == DisplayValueType.Default)
						{
							ret = _baseHandlerManager.DtmParameterValueHandler.GetFactoryValue(dtmParameter.Mnemo)
								.ToString(CultureInfo.InvariantCulture);
						}
						else if (displayValueType == DisplayValueType.Current || displayValueType == DisplayValueType.None)
						{
							ret = paramValue.ToString(CultureInfo.InvariantCulture);
						}
						break;
				}
			}

			return ret;
		}

		/// <summary>
		/// Only Int16, Int32, UInt16 and UInt32 attributes, or enumerable attributes whose text
		/// parses as a number, are converted; all others are returned unchanged. The attribute must
		/// be mapped in DicoParamMnemoByAttribute. If that mnemonic is unknown to the interpreter,
		/// the value stored in the current configuration is returned instead.
		/// </summary>
		private string TransFormValue(IAttribute relatedAttribute, string attributeValue,
			TransformValueType transformValueType)
		{
			string sOut = attributeValue;
			IParameter relatedParameter = ParametersHelper.GetRelatedParameterByAttribute(relatedAttribute);

			// Numeric case: transform the value of the attribute
			if (relatedAttribute is Int16Attribute
				|| relatedAttribute is Int32Attribute
				|| relatedAttribute is UInt16Attribute
				|| relatedAttribute is UInt32Attribute
				|| relatedAttribute is IEnumerableAttribute && IsNumeric(sOut, relatedParameter.Id))
			{
				if (_baseHandlerManager.DtmParameterValueHandler.DicoParamMnemoByAttribute.ContainsKey(relatedAttribute))
				{
					string sMnemo = _baseHandlerManager.DtmParameterValueHandler.DicoParamMnemoByAttribute[relatedAttribute];
					if (_baseHandlerManager.DtmInterpreter.ParameterMnemos.Contains(sMnemo))
					{
						if (transformValueType == TransformValueType.RealValueToDisplayValue)
						{
							// If the text does not parse as a long, sOut keeps the input text.
							if (long.TryParse(sOut, NumberStyles.Any, CultureInfo.InvariantCulture, out long iNumber))
							{
								sOut = _baseHandlerManager.DtmInterpreter.TransformRealValueToDisplayedValue(sMnemo, iNumber);
							}
						}
						else if (transformValueType == TransformValueType.DisplayValueToRealValue)
						{
							if (attributeValue != null)
							{
								sOut = Convert.ToString(
									_baseHandlerManager.DtmInterpreter.TransformDisplayedValueToRealValue(
										sMnemo, attributeValue), CultureInfo.InvariantCulture);
							}
						}
					}
					else
					{
						sOut = _baseHandlerManager.GetCurrentConfiguration().GetParameter(relatedParameter.Id)
					?.GetAttributeValue(relatedAttribute.Id);
					}
				}
			}
			return sOut;
		}

		/// <summary>
		/// For enumerable attributes the result comes from the attribute's own current code, not
		/// from value, and can be null when that code has no display text. Mixed attributes whose
		/// code has no display text fall back to value plus unit.
		/// </summary>
		private string GetValueWithUnit(DeviceParameter deviceParameter, string value)
		{
			string displayedValue;
			IExtendedAttribute valueAttribute = deviceParameter.GetAttribute("Value");

			if (valueAttribute is IEnumerableAttribute attribute)
			{
				if (valueAttribute is AbstractMixedAttribute && attribute.GetDisplayedValueFromCode(valueAttribute.AsString()) == null)
				{
					// TrimEnd keeps a leading space when value is empty, so "" with unit "mm"
					// gives " mm". Trim below gives "mm".
					displayedValue = (value + " " + deviceParameter.UnitLabel).TrimEnd();
				}
				else
				{
					displayedValue = attribute.GetDisplayedValueFromCode(valueAttribute.AsString());
				}
			}
			else
			{
				displayedValue = (value + " " + deviceParameter.UnitLabel).Trim();
			}

			return displayedValue;
		}

		/// <summary>
		/// Accepts invariant-culture numbers with sign, decimal point and thousands separators, so
		/// "-1,234.5" is numeric. Excluded ids always return false.
		/// </summary>
		private bool IsNumeric(string valueToTest, string sMnemo)
		{
			bool bRet = false;
			if (!EnumParamtersWithNumericDisplay.Contains(sMnemo))
			{
				bRet = double.TryParse(valueToTest, NumberStyles.Number, CultureInfo.InvariantCulture,
					out double dValueTestParsed);
			}
			return bRet;
		}

		#endregion

		/// <summary>
		/// Default makes the non-Simple/Mixed types use the stored factory value, while Current and
		/// None print the value passed in.
		/// </summary>
		private enum DisplayValueType
		{
			Default,
			Current,
			None
		}

		private enum TransformValueType
		{
			RealValueToDisplayValue,
			DisplayValueToRealValue
		}
	}
}
