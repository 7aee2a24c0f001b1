/*
 * Translates parameter values between raw device numbers and displayed text, and switches
 * interpreter consistency and attribute range checking on and off around bulk changes. Most
 * lookups follow one path: attribute or parameter, then its parent configuration id, then the
 * struct_GP entry in dicoGpByConfId, then that entry's interpreter and mnemonic map. When the
 * interpreter does not know the mnemonic, they fall back to the attribute's own value. The
 * gatingOffActivated field is shared by UpdateGattingOffStatus and
 * UpdateReadOnlyPropertyOfParameters and holds the last combined motor-running or
 * current-injection state. DisableConsistency and EnableConsistency bracket writes, as
 * CopyConfiguration shows, and both skip their work while loadingIsInProgress is set. Many public
 * methods catch and discard every exception and return their default result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Text.RegularExpressions;

using CommonDtmComponent.CommonDtmParameterManager;
using CommonDtmInterfaces;
using CommonDtmInterfaces.CommonInterfaces;
using CommonParameterTemplates;

using RENLAVO.SysDev.Architecture;

using FortisInterpreter;

using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Tools;

using ArchitectureLayer.Services;

namespace FortisParametersManager
{
	public partial class FortisParametersManagerBrick : DtmParameterManagerBrick, IAsynchronousServiceLauncher
	{
		/// <summary>
		/// Pushes a change of the gating-off state into every attribute in m_MutableParameterList,
		/// and does so only when the combined state differs from the stored gatingOffActivated.
		/// </summary>
		public void UpdateGattingOffStatus()
		{
			try
			{
				// The handler is detached while mutable parameters are rewritten so these writes
				// do not re-enter the edit-mode logic. It is re-attached only on the normal path,
				// so an exception before it is re-attached leaves it detached.
				editingMode.ValueChanged -= editingMode_ValueChanged;
				bool isMotorRunning = motorRunningStatus.AsBoolean();
				bool isDcInjectionActive = currentDCInjection.AsBoolean();
				// Gating off counts as active when either the motor runs or DC injection is
				// active. If the result equals the stored flag, nothing is written, so repeated
				// calls with an unchanged state cost only two reads.
				if (gatingOffActivated != (isMotorRunning || isDcInjectionActive))
				{
					// The flag is stored even when provider is null. A later call with the same
					// state therefore writes nothing, even if a provider has appeared since.
					gatingOffActivated = (isMotorRunning || isDcInjectionActive);
					if (provider != null)
					{
						if (currentOperationLabelAttribute != null)
						{
							currentOperationLabelAttribute.ChangeFrom(this, Properties.Resources.UPDATE_GATTINGOFF);
						}
						if (rollingAttrib != null)
						{
							rollingAttrib.ChangeFrom(this, true);
						}
						// LockUI is held true for the whole rewrite and set back to false
						// afterwards. An exception part way through leaves it true, because the
						// empty catch does not restore it.
						IAttribute lockUiAttribute = deviceModel.GetConfiguration("UIManagement").GetParameter("LockUI").GetAttribute("Value");
						lockUiAttribute.ChangeFrom(this, true);
						foreach (IAttribute mutableAttribute in this.m_MutableParameterList)
						{
							// bool.ToString produces "True" or "False", so each mutable attribute
							// receives the same text form of the new state.
							mutableAttribute.ChangeFromString(this, gatingOffActivated.ToString());
						}
						lockUiAttribute.ChangeFrom(this, false);
						if (currentOperationLabelAttribute != null)
						{
							currentOperationLabelAttribute.ChangeFrom(this, string.Empty);
						}
						if (rollingAttrib != null)
						{
							rollingAttrib.ChangeFrom(this, false);
						}
					}
				}
				editingMode.ValueChanged += editingMode_ValueChanged;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Copies one attribute of every parameter from sourceConf to targetConf, skipping the
		/// parameters of the group named excludeGroup.
		/// </summary>
		public void CopyConfiguration(string sourceAttribute, string targetAttribute, IConfiguration sourceConf, IConfiguration targetConf, string excludeGroup)
		{
			// Consistency is turned off first so the interpreter does not react to each copied
			// value. EnableConsistency runs only if the copy returns normally; an exception from
			// the copier leaves consistency disabled.
			DisableConsistency();
			// Reset clears the previous copy's attribute pairs and exclusions, since modelCopier
			// is a shared field.
			this.modelCopier.Reset();
			this.modelCopier.AddAttributeToCopy(sourceAttribute, targetAttribute);
			IGroup group = this.deviceModel.GetGroup(excludeGroup);
			this.modelCopier.groupToExclude = group;
			this.modelCopier.CopyConfiguration(sourceConf, targetConf, true);
			EnableConsistency();
		}

		/// <summary>
		/// Rebuilds the device name from the eight RAM parameters PAN0 to PAN7 and writes it into
		/// the device-name attribute of systExtraPMPort.
		/// </summary>
		public void UpdateDeviceNameToEnvModel()
		{
			try
			{
				// In control-interface mode the method returns before reading anything.
				if (kernel != null && kernel.IsControlInterface)
				{
					return;
				}
				// Any word whose parameter or attribute is missing keeps the default 0.
				ushort[] deviceNameWords = new ushort[8];
				for (int i = 0; i < 8; i++)
				{
					if (ramConfiguration != null)
					{
						IAttribute attribute = ramConfiguration.GetParameter("PAN" + i.ToString()).GetAttribute("Value");
						if (attribute != null)
						{
							// The unboxing cast succeeds only when AsObject returns a boxed
							// ushort. Any other boxed type throws InvalidCastException, and the
							// catch then ends the whole method with nothing written.
							deviceNameWords[i] = (ushort)attribute.AsObject();
						}
					}
				}
				string uintToString = GetUintToString(deviceNameWords);
				if (systExtraPMPort != null)
				{
					IAttribute deviceNameAttribute = systExtraPMPort.GetAttribute(DeviceNameAttributePath);
					if (deviceNameAttribute != null)
					{
						deviceNameAttribute.ChangeFrom(this, uintToString, true);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Converts a raw numeric text into its displayed form. On any mismatch, parse failure or
		/// exception it returns realValue unchanged.
		/// </summary>
		public string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue)
		{
			string result = realValue;
			try
			{
				if (relatedAttribute.Parent != null)
				{
					IParameter relatedParameterByAttribute = ParametersHelper.GetRelatedParameterByAttribute(relatedAttribute);
					// Only integer attributes, or enumerable attributes whose value IsNumeric
					// reports as numeric, whose parameter sits directly under a configuration, are
					// converted.
					if (((relatedAttribute is Int16Attribute || relatedAttribute is Int16Attribute || relatedAttribute is Int32Attribute || relatedAttribute is UInt16Attribute || relatedAttribute is UInt32Attribute) || (relatedAttribute is IEnumerableAttribute && this.IsNumeric(result, relatedParameterByAttribute.Id))) && relatedParameterByAttribute.Parent is IConfiguration)
					{
						IConfiguration configuration = relatedParameterByAttribute.Parent as IConfiguration;
						string key = string.Empty;
						if (configuration != null)
						{
							key = configuration.Id;
							if (this.dicoGpByConfId.ContainsKey(key))
							{
								FortisParametersManagerBrick.struct_GP struct_GP = this.dicoGpByConfId[key];
								// Mapped attributes take their mnemonic from the entry's
								// dictionary. Unmapped attributes are handled only when their id
								// is "Conf0Value", and then the parent parameter's id serves as
								// the mnemonic.
								if (struct_GP.dicoParamMnemoByAttValue.ContainsKey(relatedAttribute))
								{
									IFortisInterpreter ps3Interpreter = struct_GP.ps3Interpreter;
									string mnemonic = struct_GP.dicoParamMnemoByAttValue[relatedAttribute];
									if (ps3Interpreter.ParameterMnemos.Contains(mnemonic))
									{
										long value;
										// NumberStyles.Any with the invariant culture accepts
										// forms such as " 1,234 " (read as 1234). Text that still
										// fails to parse, such as "12abc", leaves result as
										// realValue.
										if (long.TryParse(realValue, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
										{
											result = ps3Interpreter.TransformRealValueToDisplayedValue(mnemonic, value);
										}
									}
									else
									{
										// When the interpreter does not know the mnemonic, the
										// value is read from the configuration parameter with that
										// mnemonic, using the same attribute id, and no
										// interpreter conversion is applied.
										result = configuration.GetParameter(mnemonic).GetAttributeValue(relatedAttribute.Id);
									}
								}
								else if (relatedAttribute.Id == "Conf0Value")
								{
									IFortisInterpreter ps3Interpreter = struct_GP.ps3Interpreter;
									string mnemonic = relatedAttribute.Parent.Id;
									if (ps3Interpreter.ParameterMnemos.Contains(mnemonic))
									{
										long value;
										if (long.TryParse(realValue, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
										{
											result = ps3Interpreter.TransformRealValueToDisplayedValue(mnemonic, value);
										}
									}
									else
									{
										result = configuration.GetParameter(mnemonic).GetAttributeValue(relatedAttribute.Id);
									}
								}
							}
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
		/// Inverse of the two-argument display conversion above, with the same selection rules.
		/// This overload has no outer catch, so a null relatedAttribute or a failed lookup throws
		/// to the caller.
		/// </summary>
		public string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue)
		{
			string result = displayedValue;
			if (relatedAttribute.Parent != null)
			{
				IParameter relatedParameterByAttribute = ParametersHelper.GetRelatedParameterByAttribute(relatedAttribute);
				if (((relatedAttribute is Int16Attribute || relatedAttribute is Int16Attribute || relatedAttribute is Int32Attribute || relatedAttribute is UInt16Attribute || relatedAttribute is UInt32Attribute) || (relatedAttribute is IEnumerableAttribute && this.IsNumeric(displayedValue, relatedParameterByAttribute.Id))) && relatedParameterByAttribute.Parent is IConfiguration)
				{
					IConfiguration configuration = relatedParameterByAttribute.Parent as IConfiguration;
					string key = string.Empty;
					if (configuration != null)
					{
						key = configuration.Id;
						if (this.dicoGpByConfId.ContainsKey(key))
						{
							FortisParametersManagerBrick.struct_GP struct_GP = this.dicoGpByConfId[key];
							if (struct_GP != null)
							{
								if (struct_GP.dicoParamMnemoByAttValue.ContainsKey(relatedAttribute))
								{
									IFortisInterpreter ps3Interpreter = struct_GP.ps3Interpreter;
									string mnemonic = struct_GP.dicoParamMnemoByAttValue[relatedAttribute];
									if (ps3Interpreter.ParameterMnemos.Contains(mnemonic))
									{
										try
										{
											// Inside the interpreter branch a null displayedValue,
											// or a value the interpreter rejects with an
											// exception, gives a null result rather than the input
											// text.
											result = null;
											if (displayedValue != null)
											{
												// The interpreter's return value is formatted with
												// the invariant culture, so a decimal separator, if
												// any, is always a dot.
												result = Convert.ToString(ps3Interpreter.TransformDisplayedValueToRealValue(mnemonic, displayedValue), CultureInfo.InvariantCulture);
											}
										}
										catch
										{
											result = null;
										}
									}
									else
									{
										result = configuration.GetParameter(mnemonic).GetAttributeValue(relatedAttribute.Id);
									}
								}
								else if (relatedAttribute.Id == "Conf0Value")
								{
									string mnemonic = relatedAttribute.Parent.Id;
									IFortisInterpreter ps3Interpreter = struct_GP.ps3Interpreter;
									if (ps3Interpreter.ParameterMnemos.Contains(mnemonic))
									{
										try
										{
											result = null;
											if (displayedValue != null)
											{
												result = Convert.ToString(ps3Interpreter.TransformDisplayedValueToRealValue(mnemonic, displayedValue), CultureInfo.InvariantCulture);
											}
										}
										catch
										{
											result = null;
										}
									}
									else
									{
										result = configuration.GetParameter(mnemonic).GetAttributeValue(relatedAttribute.Id);
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the interpreter's id-to-value table for an enumerable attribute that is mapped
		/// to a known mnemonic. Every other case returns null, including an exception.
		/// </summary>
		public Dictionary<string, int> GetEnumIdsAndPossibleValues(IAttribute attribute)
		{
			Dictionary<string, int> result = null;
			try
			{
				if (attribute.Parent != null)
				{
					IParameter parameter = attribute.Parent as IParameter;
					if (parameter != null && attribute is IEnumerableAttribute && parameter.Parent is IConfiguration)
					{
						IConfiguration configuration = parameter.Parent as IConfiguration;
						string key = string.Empty;
						if (configuration != null)
						{
							key = configuration.Id;
						}
						if (this.dicoGpByConfId.ContainsKey(key))
						{
							FortisParametersManagerBrick.struct_GP struct_GP = this.dicoGpByConfId[key];
							if (struct_GP != null && struct_GP.dicoParamMnemoByAttValue.ContainsKey(attribute))
							{
								IFortisInterpreter ps3Interpreter = struct_GP.ps3Interpreter;
								string mnemonic = struct_GP.dicoParamMnemoByAttValue[attribute];
								if (ps3Interpreter.ParameterMnemos.Contains(mnemonic))
								{
									result = ps3Interpreter.GetParameterPossibleValues(mnemonic);
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		public void UpdateSignValue()
		{
		}

		/// <summary>
		/// Reads the raw limits or values of a parameter from the interpreter's DtmParameter info.
		/// It returns null when the configuration has no struct_GP entry.
		/// </summary>
		public string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
		{
			string rawValue = null;
			try
			{
				if (deviceParameter != null && deviceParameter.Parent is IConfiguration)
				{
					string configurationId = deviceParameter.Parent.Id;
					if (this.dicoGpByConfId.ContainsKey(configurationId))
					{
						FortisParametersManagerBrick.struct_GP struct_GP = this.dicoGpByConfId[configurationId];
						if (struct_GP != null)
						{
							DtmParameter parameterInfo = struct_GP.ps3Interpreter.GetParameterInfo(deviceParameter.Id);
							if (parameterInfo != null)
							{
								// DisplayedValue, DisplayedMinValue, DisplayedMaxValue and
								// DisplayedFactoryValue map to CurrentValue, MinimumValue,
								// MaximumValue and DefaultValue, formatted with the invariant
								// culture. Any other attribute id gives an empty string.
								if (!(attributeId == "DisplayedValue"))
								{
									if (!(attributeId == "DisplayedMinValue"))
									{
										if (!(attributeId == "DisplayedMaxValue"))
										{
											if (!(attributeId == "DisplayedFactoryValue"))
											{
												rawValue = string.Empty;
											}
											else
											{
												rawValue = parameterInfo.DefaultValue.ToString(CultureInfo.InvariantCulture);
											}
										}
										else
										{
											rawValue = parameterInfo.MaximumValue.ToString(CultureInfo.InvariantCulture);
										}
									}
									else
									{
										rawValue = parameterInfo.MinimumValue.ToString(CultureInfo.InvariantCulture);
									}
								}
								else
								{
									rawValue = parameterInfo.CurrentValue.ToString(CultureInfo.InvariantCulture);
								}
							}
							else
							{
								// Parameters the interpreter has no info for return the stored
								// attribute value instead.
								rawValue = deviceParameter.GetAttributeValue(attributeId);
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return rawValue;
		}

		/// <summary>
		/// Produces the text shown in edit mode. Interpreter-known parameters are asked for their
		/// displayed values; all others return the attribute's own string.
		/// </summary>
		public string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId)
		{
			string editModeValue = null;
			try
			{
				if (deviceParameter != null)
				{
					DeviceParameter deviceParameter2 = deviceParameter as DeviceParameter;
					if (deviceParameter2 != null)
					{
						string configurationId = deviceParameter.Parent.Id;
						// Parameters of the "ParameterVisibility" configuration that have linked
						// attributes are resolved against the RAM entry, matched ignoring case.
						if (deviceParameter2.HasLinkedAttributes() && string.Equals(deviceParameter2.Parent.Id, "ParameterVisibility", StringComparison.InvariantCultureIgnoreCase))
						{
							configurationId = "RAM";
						}
						string parameterId = GetParameterId(deviceParameter2);
						if (this.dicoGpByConfId.ContainsKey(configurationId))
						{
							FortisParametersManagerBrick.struct_GP struct_GP = this.dicoGpByConfId[configurationId];
							if (struct_GP != null)
							{
								IFortisInterpreter ps3Interpreter = struct_GP.ps3Interpreter;
								if (ps3Interpreter.ParameterMnemos.Contains(parameterId))
								{
									// DisplayedValue and DisplayedConf0Value both return the
									// interpreter's displayed current value. Min, max and factory
									// use the interpreter's matching displayed getters.
									if (!(attributeId == "DisplayedValue"))
									{
										if (!(attributeId == "DisplayedConf0Value"))
										{
											if (!(attributeId == "DisplayedMinValue"))
											{
												if (!(attributeId == "DisplayedMaxValue"))
												{
													if (!(attributeId == "DisplayedFactoryValue"))
													{
														if (!(attributeId == "Value"))
														{
															if (!(attributeId == "Conf0Value"))
															{
																editModeValue = deviceParameter.GetAttribute(attributeId).AsString();
															}
															else
															{
																IExtendedAttribute attribute = deviceParameter.GetAttribute(attributeId);
																if (attribute != null && !(attribute is AbstractMixedAttribute) && attribute is IEnumerableAttribute)
																{
																	// Plain enumerable attributes already carry their
																	// display text. Mixed attributes are excluded here
																	// and take the numeric path below.
																	editModeValue = attribute.AsDisplayedValue();
																}
																else
																{
																	long value = 0L;
																	if (attribute != null)
																	{
																		editModeValue = attribute.AsObject().ToString();
																	}
																	// The TryParse result is ignored, so an unparsable
																	// or fractional value such as "12.5" or "abc"
																	// becomes 0 and is displayed as the interpreter's
																	// rendering of 0.
																	long.TryParse(editModeValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
																	editModeValue = ps3Interpreter.TransformRealValueToDisplayedValue(parameterId, value);
																}
															}
														}
														else
														{
															IExtendedAttribute attribute = deviceParameter.GetAttribute(attributeId);
															if (attribute != null && !(attribute is AbstractMixedAttribute) && attribute is IEnumerableAttribute)
															{
																editModeValue = attribute.AsDisplayedValue();
															}
															else
															{
																long value = 0L;
																if (attribute != null)
																{
																	editModeValue = attribute.AsObject().ToString();
																}
																long.TryParse(editModeValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
																editModeValue = ps3Interpreter.TransformRealValueToDisplayedValue(parameterId, value);
															}
														}
													}
													else
													{
														editModeValue = ps3Interpreter.GetParameterDisplayedDefaultValue(parameterId);
													}
												}
												else
												{
													editModeValue = ps3Interpreter.GetParameterDisplayedMaxValue(parameterId);
												}
											}
											else
											{
												editModeValue = ps3Interpreter.GetParameterDisplayedMinValue(parameterId);
											}
										}
										else
										{
											editModeValue = ps3Interpreter.GetParameterDisplayedCurrentValue(parameterId);
										}
									}
									else
									{
										editModeValue = ps3Interpreter.GetParameterDisplayedCurrentValue(parameterId);
									}
								}
								else
								{
									editModeValue = deviceParameter.GetAttribute(attributeId).AsString();
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return editModeValue;
		}

		/// <summary>
		/// Returns the interpreter's real value as text, using the current culture's ToString. When
		/// nothing applies it returns result.ToString() of a null long?, which is an empty string,
		/// not null.
		/// </summary>
		public string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayedValue)
		{
			long? result = null;
			try
			{
				if (deviceParameter != null && deviceParameter.Parent is IConfiguration)
				{
					string configurationId = deviceParameter.Parent.Id;
					if (this.dicoGpByConfId.ContainsKey(configurationId))
					{
						FortisParametersManagerBrick.struct_GP struct_GP = this.dicoGpByConfId[configurationId];
						if (struct_GP != null)
						{
							IDtmInterpreter ps3Interpreter = struct_GP.ps3Interpreter;
							if (ps3Interpreter.ParameterMnemos.Contains(deviceParameter.Id))
							{
								if (ps3Interpreter.GetParameterInfo(deviceParameter.Id) != null)
								{
									return ps3Interpreter.TransformDisplayedValueToRealValue(deviceParameter.Id, displayedValue).ToString();
								}
							}
							else
							{
								// For parameters the interpreter does not know, displayedValue is
								// ignored and the stored attribute value is returned.
								return deviceParameter.GetAttribute(attributeId).AsString();
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return result.ToString();
		}

		/// <summary>
		/// Expresses the parameter's current value as a percentage of its interpreter range,
		/// rounded to two decimals. It returns null when the value cannot be converted or the range
		/// has zero width.
		/// </summary>
		public string GetPercentageModeValueOfAttribute(ICustomParameter customParameter, string attributeId)
		{
			string percentageValue = null;
			try
			{
				DeviceParameter deviceParameter = customParameter as DeviceParameter;
				if (deviceParameter != null && deviceParameter.Parent is IConfiguration)
				{
					string key = deviceParameter.Parent.Id;
					if (this.dicoGpByConfId.ContainsKey(key))
					{
						FortisParametersManagerBrick.struct_GP struct_GP = this.dicoGpByConfId[key];
						if (struct_GP != null)
						{
							DtmParameter parameterInfo = struct_GP.ps3Interpreter.GetParameterInfo(deviceParameter.Id);
							if (parameterInfo != null)
							{
								long minimum = parameterInfo.MinimumValue;
								long maximum = parameterInfo.MaximumValue;
								string displayedValue = deviceParameter.DisplayedValue;
								if (!string.IsNullOrEmpty(deviceParameter.UnitLabel))
								{
									// The unit label is removed from the displayed text before
									// conversion; for example "50 Hz" becomes "50 " when the label
									// is "Hz".
									displayedValue = displayedValue.Replace(deviceParameter.UnitLabel, string.Empty);
								}
								long realValue;
								if (long.TryParse(this.TransformDisplayedValueToRealValue(deviceParameter, attributeId, displayedValue), out realValue))
								{
									// For FRH and RFR the scale runs from 0 to the absolute
									// maximum and negative values are mirrored. With min -500, max
									// 500 and a real value of -250, this gives 250 * 100 / 500 =
									// 50.
									if (deviceParameter.Id.Equals("FRH") || deviceParameter.Id.Equals("RFR"))
									{
										minimum = 0L;
										if (Math.Sign(maximum) == -1)
										{
											maximum = -1L * maximum;
										}
										if (Math.Sign(realValue) == -1)
										{
											realValue = -1L * realValue;
										}
									}
									long span = maximum - minimum;
									long offset = realValue - minimum;
									if (span != 0L)
									{
										// Example with min -100, max 100 and real 50: span 200,
										// offset 150, so 15000 / 200 = 75. The multiplication is
										// done in long before the division in double.
										double percentage = (double)(offset * 100L) / span;
										percentage = Math.Round(percentage, 2);
										percentageValue = percentage.ToString(CultureInfo.InvariantCulture);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return percentageValue;
		}

		/// <summary>
		/// Updates only the shared gatingOffActivated flag when the combined state changes.
		/// Whichever of this method and UpdateGattingOffStatus sees a change first stores it, so
		/// the other then finds no difference.
		/// </summary>
		public void UpdateReadOnlyPropertyOfParameters()
		{
			try
			{
				if (systemDevice != null)
				{
					bool isMotorRunning = motorRunStatusAttribute.AsBoolean();
					bool isCurrentInjectionActive = currentInjectionStatusAttribute.AsBoolean();
					if (gatingOffActivated != (isMotorRunning || isCurrentInjectionActive))
					{
						gatingOffActivated = (isMotorRunning || isCurrentInjectionActive);
						foreach (IParameter parameter in ramConfiguration.GetParameters())
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public string GetParameterUnitId(IParameter parameter)
		{
			// Returns null when there is no active entry or interpreter; a null parameter still
			// throws.
			return ActiveGP?.ps3Interpreter?.GetParameterUnitId(parameter.Id);
		}

		/// <summary>
		/// Maps a parameter to the short label of its unit parameter through dicoUnitParameterById.
		/// Any missing link or exception yields an empty string.
		/// </summary>
		public string GetParametersUnitId(IParameter parameter)
		{
			string result = string.Empty;
			try
			{
				string parameterUnitId = ActiveGP.ps3Interpreter.GetParameterUnitId(parameter.Id);
				if (this.dicoUnitParameterById != null && this.dicoUnitParameterById.ContainsKey(parameterUnitId))
				{
					IParameter unitParameter = this.dicoUnitParameterById[parameterUnitId];
					if (unitParameter != null)
					{
						IExtendedAttribute attribute = unitParameter.GetAttribute(FortisParametersManagerBrick.AttributeShortlabel);
						if (attribute != null)
						{
							result = attribute.AsString();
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
		/// Copies ten drive identification values into the same-named parameters of the given
		/// configuration, in the listed order.
		/// </summary>
		public void PretreatConfigurationIdentification(IConfiguration configuration)
		{
			this.UpdateIdentificationParameter(configuration, "NCV");
			this.UpdateIdentificationParameter(configuration, "VCAL");
			this.UpdateIdentificationParameter(configuration, "O1CT");
			this.UpdateIdentificationParameter(configuration, "O1CG");
			this.UpdateIdentificationParameter(configuration, "O2CT");
			this.UpdateIdentificationParameter(configuration, "O2CG");
			this.UpdateIdentificationParameter(configuration, "O3CT");
			this.UpdateIdentificationParameter(configuration, "O3CG");
			this.UpdateIdentificationParameter(configuration, "PWVU");
			this.UpdateIdentificationParameter(configuration, "VGP");
		}

		/// <summary>
		/// Overwrites a parameter's Value with the matching "Drive_" identification value and
		/// applies the side effects tied to specific ids.
		/// </summary>
		public void UpdateIdentificationParameter(IConfiguration configuration, string paramId)
		{
			IAttribute attribute = (configuration != null) ? configuration.GetParameter(paramId)?.GetAttribute("Value") : null;
			// For the three slot-type ids the interpreter's current value is compared with the
			// drive value before the overwrite, and any difference sets obSlotChanged. The flag is
			// only ever set here, never cleared.
			if (!(attribute == null) && (paramId == "O1CT" || paramId == "O2CT" || paramId == "O3CT") && this.ActiveGP.ps3Interpreter.GetParameterCurrentValue(paramId) != this.GetIdentificationParameter("Drive_" + paramId))
			{
				this.obSlotChanged = true;
			}
			if (attribute != null)
			{
				attribute.ChangeFrom(this, this.GetIdentificationParameter("Drive_" + paramId), true);
			}
			// EFW1 is forced to 0 unless the interpreter's current O1CT value prints as "135".
			if (paramId == "EFW1" && attribute != null && !this.ActiveGP.ps3Interpreter.GetParameterCurrentValue("O1CT").ToString().Equals("135"))
			{
				attribute.ChangeFrom(this, 0, true);
			}
			if (paramId == "O1CT" && attribute != null && this.dtmDeviceBrick != null)
			{
				// The frame-size reduction follows O1CT only: its string value "PNT" switches
				// reduced frames on, and any other value switches them off.
				if (attribute.AsString() == "PNT")
				{
					this.dtmDeviceBrick.ProtocolManager.SetCommunicationFrameSizeReduced(true);
					return;
				}
				this.dtmDeviceBrick.ProtocolManager.SetCommunicationFrameSizeReduced(false);
			}
		}

		/// <summary>
		/// Returns 0 when the attribute is missing or its text is not a ushort; for example "70000"
		/// or "-1" both give 0.
		/// </summary>
		public ushort GetIdentificationParameter(string code)
		{
			ushort result = 0;
			try
			{
				IAttribute attribute = this.driveIdentParam.GetAttribute(code);
				if (attribute != null)
				{
					ushort.TryParse(attribute.AsString(), out result);
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Turns interpreter consistency back on for every entry, refreshes the affected parameters
		/// and restores range checking. It returns the enabled state stored during the last entry
		/// processed.
		/// </summary>
		public bool EnableConsistency()
		{
			try
			{
				if (!loadingIsInProgress)
				{
					// The in-progress flag is reset only on the normal path, so an exception
					// leaves it true.
					isEnableConsistencyInProgress = true;
					foreach (FortisParametersManagerBrick.struct_GP struct_GP in this.dicoGpByConfId.Values)
					{
						// Each entry is processed only when the handler's DisableConsistency call
						// returns true.
						if (_baseHandlerManager.GpConsistencyHandler.DisableConsistency())
						{
							lock (this.LockAccess)
							{
								bool isConsistencyEnabled = struct_GP.ps3Interpreter.EnableConsistency();
								List<string> mnemonics = new List<string>(struct_GP.ps3Interpreter.GetParametersMnemo());
								// The interpreter's result is written both to the handler and to
								// bConsistencyEnabled, so with several entries the last one
								// decides the return value.
								this.bConsistencyEnabled = (_baseHandlerManager.GpConsistencyHandler.IsGpConsistencyEnable = isConsistencyEnabled);
								// The pattern is unanchored, so any mnemonic that contains P
								// followed by 0 or 1 and two more digits matches, such as "P042"
								// or "XP150".
								Regex regex = new Regex("[P][0-1][0-9][0-9]");
								List<string> excludedMnemonics = new List<string>();
								foreach (string mnemonic in mnemonics)
								{
									if (regex.IsMatch(mnemonic))
									{
										excludedMnemonics.Add(mnemonic);
									}
								}
								for (int i = mnemonics.Count - 1; i >= 0; i--)
								{
									if (excludedMnemonics.Contains(mnemonics[i]))
									{
										mnemonics.RemoveAt(i);
										// After each removal the index jumps back to the end of
										// the list, so the scan restarts, and every excluded
										// mnemonic is removed before UpdateParameters runs.
										i = mnemonics.Count - 1;
									}
								}
								this.UpdateParameters(this, mnemonics, struct_GP);
								foreach (KeyValuePair<string, IParameter> keyValuePair in struct_GP.dicoParamByMnemo)
								{
									// Range checking comes back only for parameters that are not
									// monitored, or that are in MonitoredSettingsParamList.
									if (!this.monitoredParameters.Contains(keyValuePair.Key) || this.MonitoredSettingsParamList.Contains(keyValuePair.Key))
									{
										IAttribute attribute = keyValuePair.Value.GetAttribute("Value");
										if (attribute != null && attribute.Range != null)
										{
											attribute.Range.CheckRangeEnabled = true;
										}
									}
								}
							}
						}
					}
					if (this.bParameterInitialisationInProgress)
					{
						this.bParameterInitialisationInProgress = false;
					}
				}
				isEnableConsistencyInProgress = false;
			}
			catch (Exception)
			{
			}
			return this.bConsistencyEnabled;
		}


		/// <summary>
		/// Turns interpreter consistency off for every entry and disables range checking on every
		/// Value attribute. It returns true only if every interpreter that was still enabled
		/// reported success.
		/// </summary>
		public bool DisableConsistency()
		{
			bool result = true;
			bool isLoading = false;
			try
			{
				if (loadingIsInProgress)
				{
					isLoading = true;
				}
				if (!isLoading)
				{
					foreach (FortisParametersManagerBrick.struct_GP struct_GP in this.dicoGpByConfId.Values)
					{
						lock (this.LockAccess)
						{
							if (!struct_GP.ps3Interpreter.ConsistencyDisabled)
							{
								// Interpreters that are already disabled are skipped and do not
								// affect the result.
								result &= struct_GP.ps3Interpreter.DisableConsistency();
							}
						}
						foreach (KeyValuePair<string, IParameter> keyValuePair in struct_GP.dicoParamByMnemo)
						{
							IAttribute attribute = keyValuePair.Value.GetAttribute("Value");
							if (attribute != null && attribute.Range != null)
							{
								attribute.Range.CheckRangeEnabled = false;
							}
						}
					}
					// With no entries, result stays true and bConsistencyEnabled becomes false.
					// While loading, the method returns true and leaves the flag untouched.
					this.bConsistencyEnabled = !result;
				}
			}
			catch (Exception)
			{
			}
			return result;
		}


		/// <summary>
		/// True only when the RAM parameter with the same id as the attribute's parent has a
		/// MutableValue attribute equal to "GatingOff", compared with case sensitivity.
		/// </summary>
		public bool IsMutableParameter(IAttribute attribute)
		{
			bool result = false;
			try
			{
				if (attribute != null && attribute.Parent.Id != null && deviceModel != null)
				{
					IParameter parameter = deviceModel.GetConfiguration("RAM").GetParameter(attribute.Parent.Id);
					if (parameter != null)
					{
						IExtendedAttribute mutableValueAttribute = parameter.GetAttribute("MutableValue");
						if (mutableValueAttribute != null && mutableValueAttribute.AsString().Equals("GatingOff"))
						{
							result = true;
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
		/// Empties the "MyMenu" group when it exists. A missing model or group, or any exception,
		/// leaves the menu unchanged.
		/// </summary>
		public void ClearMyMenuGroup()
		{
			try
			{
				if (deviceModel != null)
				{
					IGroup group = deviceModel.GetGroup("MyMenu");
					if (group != null)
					{
						group.Clear();
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
