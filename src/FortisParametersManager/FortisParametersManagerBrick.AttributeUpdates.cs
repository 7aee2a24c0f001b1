/*
 * Reacts to an edited parameter attribute by pushing the new value into the interpreter held for
 * that parameter's configuration. It then refreshes the displayed data (value, range, limits,
 * unit, factory values) of every parameter the interpreter reports as changed.
 * ParameterValueHasChanged finds the struct_GP for the configuration in dicoGpByConfId and sets
 * the value through its interpreter. UpdateParameters and UpdateParameter then send each mnemonic
 * to a type-specific updater, and these share the value, factory-value, min/max and range helpers.
 * A flag set under LockAccess keeps attribute writes made during this pass from starting a second
 * pass. While that flag is set and a topology change runs, the handler copies the edited value
 * into other configuration slots of the RAM configuration instead.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Tools;
using ArchitectureLayer;
using ArchitectureLayer.Services;
using KernelInterfaces.Architecture;
using FortisInterpreter;
using CommonDtmInterfaces;
using CommonDtmInterfaces.CommonInterfaces;
using CommonDtmShared;
using CommonDtmComponent.CommonDtmParameterManager;
using CommonParametersManager;
using CommonParameterTemplates;

#endregion

namespace FortisParametersManager
{
	#region Brick

	public partial class FortisParametersManagerBrick : DtmParameterManagerBrick, IAsynchronousServiceLauncher
	{
		/// <summary>
		/// Does nothing while the model or translations are loading, or when systemDevice is null.
		/// Any exception raised anywhere below is caught and discarded at the end of this method.
		/// </summary>
		protected virtual void ParameterValueHasChanged(object sender, IAttribute attribute)
		{
		    try
		    {
				if (!ModelLoadingInProgress && systemDevice != null && !systemDevice.IsLoadingTranslations)
		        {
		            // Checking and setting the re-entry flag and the whole consistency pass run
		            // while holding LockAccess. A nested call on the same thread takes the lock
		            // again, because C# lock is re-entrant for its owner.
		            lock (LockAccess)
		            {
						if (!gpAccessInProgressNotifNotAllowed)
						{
							// Set before any attribute is written. If those writes raise this
							// handler again, the nested call sees the flag and takes one of the
							// topology branches below, not another consistency pass.
							gpAccessInProgressNotifNotAllowed = true;
							try
							{
								IParameter parameter = ParametersHelper.GetRelatedParameterByAttribute(attribute);
								if (parameter != null)
								{
									IConfiguration conf = parameter.Parent as IConfiguration;
									if (conf != null)
									{
										string sConfId = conf.Id;
										// The indexer throws when no struct_GP is registered for
										// this configuration id. The outer catch swallows that, so
										// such an edit is ignored.
										struct_GP gp = dicoGpByConfId[sConfId];
										// Only attributes listed in this configuration's
										// attribute-to-mnemonic map reach the interpreter. Others
										// go straight to the Persisted check below.
										if (gp.dicoParamMnemoByAttValue.ContainsKey(attribute))
										{

											IFortisInterpreter Ps3Interpreter = gp.ps3Interpreter;
											string paramMnemo = gp.dicoParamMnemoByAttValue[attribute];

											// For a mnemonic the interpreter does not hold, only
											// the value property is refreshed and the method
											// returns. That return also skips the dataset-state
											// update, the FDT notification and the synchronization
											// check.
											if (!Ps3Interpreter.ParameterMnemos.Contains(paramMnemo))
											{
												if (conf != null && attribute != null && !string.IsNullOrEmpty(paramMnemo))
												{
													// The as cast gives null when the parameter is not a
													// DeviceParameter, and that null is passed on as it
													// is.
													var deviceParameter = conf.GetParameter(paramMnemo) as DeviceParameter;
													UpdateParameterValueProperty(deviceParameter);
												}
												return;
											}


											// The RAM configuration is mirrored only for ordinary
											// edits. During a configuration change, an upload or
											// parameter initialisation it is left alone.
											if (!bConfigurationChangeInProgress && !uploadInProgress && !bParameterInitialisationInProgress)
											{
												UpdateRamConfigurationParameter(parameter, false);

											}
											// GetParameterValue turns the attribute's content into
											// the integer form the interpreter works with.
											long paramValue = GetParameterValue(paramMnemo, attribute, Ps3Interpreter);

	                                        // When SetParameterCurrentValue returns false, the
	                                        // else branch runs UpdateParameter for this mnemonic,
	                                        // so its attributes are rewritten from the
	                                        // interpreter's current state.
	                                        if (Ps3Interpreter.SetParameterCurrentValue(paramMnemo, paramValue))
											{
	                                            UpdateParameterValueProperty(gp.dicoParamByMnemo[paramMnemo]);

												// With consistency disabled, only the edited
												// parameter's value property is refreshed. No
												// dependent parameters, RAM mirror or visibility
												// updates run.
												if (bConsistencyEnabled)
												{
	                                                // update current configuration
	                                                var listParamsMnemoToUpdate = monitoredParameters.Contains(paramMnemo) && !(MonitoredSettingsParamList.Contains(paramMnemo)) ? new List<string>(){ paramMnemo} : Ps3Interpreter.GetParametersThatHaveBeenModified();
                               
													// The list holds only the edited mnemonic when it is
													// monitored and not a monitored setting. Otherwise
													// it holds every mnemonic
													// GetParametersThatHaveBeenModified returns after
													// the set.
													UpdateParameters(sender, listParamsMnemoToUpdate, gp);
                                                
	                                                if (!bConfigurationChangeInProgress && !uploadInProgress && !bParameterInitialisationInProgress)
													{
														// The same flags as before gate mirroring the whole
														// list into the RAM configuration.
														UpdateRamConfigurationParameter(listParamsMnemoToUpdate);
													}

	                                                // Visibility changes are read through the
	                                                // IDtmInterpreter view of the same interpreter and
	                                                // passed to the visibility handler. If the cast
	                                                // fails, the outer catch swallows the exception.
	                                                List<string> listsVisiParMnemoToUpd = ((IDtmInterpreter)Ps3Interpreter).GetParametersVisibilityThatHaveBeenModified();
	                                                _baseHandlerManager.DtmParameterVisibilityHandler.UpdateParametersVisibility(sender, listsVisiParMnemoToUpd);
											   	}
											}
											else
											{
												UpdateParameter(sender, paramMnemo, gp);
											}
										}

										// Runs for any related parameter of a registered
										// configuration, including attributes with no mnemonic.
										// The dataset state is changed only when it is not already
										// ValidModified.
										if (parameter.Persisted)
										{
											if (dataSetState.AsString() != ValidModified)
												dataSetState.ChangeFromString(this, ValidModified, true);

											// Only in standalone mode does this handler notify FDT
											// directly.
											if (kernel.DtmMode == DtmMode.Standalone)
											{
												this.NotifyToFDTOnParameterChanged();
											}
										}
									}
								}
							}
							finally
							{
								// Must be cleared on every path out of the guarded block, also when an exception
								// is thrown, so later edits still reach the consistency pass.
								gpAccessInProgressNotifNotAllowed = false;
							}

						}
						else if (modifyTopologyInProgress && MultiConf != "1")
					    {						 
							// Nested call during a topology change with MultiConf other than "1".
							// The value goes into each of the four customer-configuration
							// attributes except the one GetActiveConfiguration returns. Example:
							// if that is "CusConf2Value", slots 0, 1 and 3 are written and slot 2
							// is not.
							string cusConfIndex0 = "CusConf0Value";
							string cusConfIndex1 = "CusConf1Value";
							string cusConfIndex2 = "CusConf2Value";
							string cusConfIndex3 = "CusConf3Value";
                            var strConf = GetActiveConfiguration(ActiveConf);
                            //Need to copy Paramteres in to other Active Configurations
                               
                            IParameter relatedParam = ParametersHelper.GetRelatedParameterByAttribute(attribute);

                            if (relatedParam != null)
                            {
							    // The copy targets the RAM configuration's parameter with the same
							    // Id, not the edited parameter. If RAM has no such parameter or no
							    // Value attribute, nothing is copied.
							    IExtendedAttribute deviceConfMultiConfAttribute = ramConfiguration.GetParameter(relatedParam.Id)?.GetAttribute("Value");
                                // The value travels as its string form and is written back by
                                // attribute name through SetAttributeValue.
                                var UpdatedValue = relatedParam.GetAttribute("Value").AsString();
							    if (deviceConfMultiConfAttribute != null)
							    {
								    var param = deviceConfMultiConfAttribute.Parent as BaseDeviceParameter;
								    if (param != null)
								    {
										if (strConf != cusConfIndex0)	
									        param.SetAttributeValue(cusConfIndex0, UpdatedValue);

									    if (strConf != cusConfIndex1)
									          param.SetAttributeValue(cusConfIndex1, UpdatedValue);

									    if (strConf != cusConfIndex2)
									          param.SetAttributeValue(cusConfIndex2, UpdatedValue);

									    if (strConf != cusConfIndex3)
									          param.SetAttributeValue(cusConfIndex3, UpdatedValue);
								    }
							    }
                            }
					    }
					    else if (modifyTopologyInProgress)
                        {
					        // Nested call during a topology change with MultiConf equal to "1".
					        // Slot 0 is never written, and slots 1 to 3 each get the value only
					        // when ReadDeviceStateParamOffline reports true for that slot's name.
					        string cusConfIndex1 = "CusConf1Value";
					        string cusConfIndex2 = "CusConf2Value";
					        string cusConfIndex3 = "CusConf3Value";


					        var driveFunctionUtility = new DriveFunctionsUtility();
					        // The three states are read before the related parameter is resolved,
					        // so they are read even when the attribute maps to no parameter.
					        bool Conf1State = driveFunctionUtility.ReadDeviceStateParamOffline(this.dtmDeviceBrick, cusConfIndex1);
					        bool Conf2State = driveFunctionUtility.ReadDeviceStateParamOffline(this.dtmDeviceBrick, cusConfIndex2);
					        bool Conf3State = driveFunctionUtility.ReadDeviceStateParamOffline(this.dtmDeviceBrick, cusConfIndex3);

					        IParameter relatedParamm = ParametersHelper.GetRelatedParameterByAttribute(attribute);

					        if (relatedParamm != null)
					        {
					            IExtendedAttribute deviceConfMultiConfAttribute = ramConfiguration.GetParameter(relatedParamm.Id)?.GetAttribute("Value");
					            var UpdatedValue = relatedParamm.GetAttribute("Value").AsString();
					            if (deviceConfMultiConfAttribute != null)
					            {
                                    var param = deviceConfMultiConfAttribute.Parent as BaseDeviceParameter;
                                    if (param != null)
					                {
                                        if (Conf1State)
					                        param.SetAttributeValue(cusConfIndex1, UpdatedValue);

					                    if (Conf2State)
					                        param.SetAttributeValue(cusConfIndex2, UpdatedValue);

					                    if (Conf3State)
					                        param.SetAttributeValue(cusConfIndex3, UpdatedValue);
					                }
					            }
					        }

					    }
                    }

			        // Runs outside the lock for every call that passes the loading checks, nested
			        // ones included. When synchronizationAtt reads "NO", the device configuration
			        // counter is reset.
			        if (synchronizationAtt != null && synchronizationAtt.AsString().Equals("NO"))
			        {
			            ResetDeviceConfigurationCounter();
			        }
		        }
		    }
		    catch (Exception)
		    {
		    }
		}

        /// <summary>
        /// Empty mnemonics are skipped, and nothing runs when consistency is disabled, even on a
        /// direct call. UpdateParameter catches its own exceptions, so one failing mnemonic does
        /// not stop the loop. A null list throws here and is swallowed.
        /// </summary>
        internal virtual void UpdateParameters(object sender, List<string> listParamsMnemoToUpdate, struct_GP gp)
		{
			try
			{
				if (bConsistencyEnabled)
				{
					foreach (string sMnemo in listParamsMnemoToUpdate)
					{
						if (!sMnemo.Equals(string.Empty))
						{
							UpdateParameter(sender, sMnemo, gp);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Update attribure value of the given parameter
		/// </summary>
		/// <param name="sender">Sender of the request</param>
		/// <param name="sMnemo">Mnemo of the parameter</param>
        protected virtual void UpdateParameter(object sender, string sMnemo, struct_GP gp)
		{
			try
			{
				// Dispatch uses the interpreter's type for the mnemonic, not the attribute's
				// class. A type with no case gets no attribute update, but the factory-value step
				// below still runs.
				switch (gp.ps3Interpreter.GetParameterType(sMnemo))
				{


					case DtmParameter.EnumType.NUM:
						UpdateSimpleParameterAttributes(sender, sMnemo, gp);
						break;
					case DtmParameter.EnumType.ENUM:
					case DtmParameter.EnumType.ENUM_BIT:
						UpdateEnumerateParameterAttributes(sender, sMnemo, gp);
						break;
					case DtmParameter.EnumType.REGISTER:
						UpdateRegisterParameterAttribute(sender, sMnemo, gp);
						break;
					case DtmParameter.EnumType.MIXED:
						UpdateMixedParameterAttributes(sender, sMnemo, gp);
						break;
					case DtmParameter.EnumType.NONE:
						// No range to update for no importance parameters
						break;

				}

				// Only in pretreatments mode, outside model loading, and for mnemonics mapped in
				// this configuration.
				if (isInPretreatmentsMode && gp.dicoParamByMnemo.ContainsKey(sMnemo) && !ModelLoadingInProgress)
				{
					//update the parameters FactoryValue attribute
					UpdateParameterFactoryValueAttribute(sender, sMnemo, gp.dicoParamByMnemo[sMnemo], gp.ps3Interpreter);
					// Reset first so attribute pairs from earlier calls are not carried into this
					// copy, which goes from AttributeFactoryvalue to AttributeUserfsvalue.
					modelCopier.Reset();
					modelCopier.AddAttributeToCopy(AttributeFactoryvalue, AttributeUserfsvalue);
					// The copy runs only when the first entry of _DEVICE_CONFIG exists in the
					// device model. Source and target are the same parameter object.
					if (deviceModel.GetConfiguration(this._DEVICE_CONFIG[0]) != null)
					{
						// Copy the new values in the other configurations
						modelCopier.CopyParameter(gp.dicoParamByMnemo[sMnemo], gp.dicoParamByMnemo[sMnemo]);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Numeric parameters always get unit, min, max and factory values refreshed. Range and
		/// value are refreshed only for non-monitored parameters, monitored settings, IO-group
		/// members, or RPF.
		/// </summary>
		protected virtual void UpdateSimpleParameterAttributes(object sender, string sMnemo, struct_GP gp)
		{
			try
			{
                if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
				{
                    var parameter = gp.dicoParamByMnemo[sMnemo];
					UpdateParameterUnit(sender, sMnemo, parameter, gp.ps3Interpreter);
					UpdateSimpleParameterMinValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					UpdateSimpleParameterMaxValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					UpdateParameterFactoryValueAttributes(sender, sMnemo, parameter, gp.ps3Interpreter);

					// Monitored parameters that are not settings keep their current range and
					// value here, unless the IO-group list of the monitoring handler contains
					// them.
					if (!monitoredParameters.Contains(sMnemo) || MonitoredSettingsParamList.Contains(sMnemo))
					{
                    	UpdateSimpleParameterAttributeRange(sender, sMnemo, parameter, gp.ps3Interpreter);
                    	UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					}
					else if (_baseHandlerManager.DtmMonitoringParameterHandlerV2.ListOfIOGroupParameters.Contains(sMnemo))
					{
						UpdateSimpleParameterAttributeRange(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					}
					else if (sMnemo == "RPF") // Force a read of RPF :avoid issues with FDT while doing live monitoring
					{
						UpdateSimpleParameterAttributeRange(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterFactoryValueAttributes(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					}
				}

			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Enumerations use the same gate as numeric parameters but get no min or max. Their
		/// factory values are refreshed only inside the gated branches.
		/// </summary>
		protected virtual void UpdateEnumerateParameterAttributes(object sender, string sMnemo, struct_GP gp)
		{
			try
			{
                if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
				{
                    var parameter = gp.dicoParamByMnemo[sMnemo];
					UpdateParameterUnit(sender, sMnemo, parameter, gp.ps3Interpreter);

					if (!monitoredParameters.Contains(sMnemo) || MonitoredSettingsParamList.Contains(sMnemo))
					{
                    	UpdateEnumParameterAttributeRange(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterFactoryValueAttributes(sender, sMnemo, parameter, gp.ps3Interpreter);
                    	UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					}
					else if (_baseHandlerManager.DtmMonitoringParameterHandlerV2.ListOfIOGroupParameters.Contains(sMnemo))
					{
						UpdateEnumParameterAttributeRange(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterFactoryValueAttributes(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					}
				}

			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Refreshes only unit and value. Unlike the numeric and enum updaters, being in
		/// MonitoredSettingsParamList does not open the first branch.
		/// </summary>
		protected virtual void UpdateMultiListParameterAttribute(object sender, string sMnemo, struct_GP gp)
		{
			try
			{
                if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
				{
                    var parameter = gp.dicoParamByMnemo[sMnemo];
					UpdateParameterUnit(sender, sMnemo, parameter, gp.ps3Interpreter);

					if (!monitoredParameters.Contains(sMnemo))
					{
						UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					}
					else if (_baseHandlerManager.DtmMonitoringParameterHandlerV2.ListOfIOGroupParameters.Contains(sMnemo))
					{
						UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					}
				}

			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Mixed parameters get numeric limits plus a list of possible values. Both branches run
		/// the same five updates, so the gate only skips monitored parameters outside the IO-group
		/// list.
		/// </summary>
		protected virtual void UpdateMixedParameterAttributes(object sender, string sMnemo, struct_GP gp)
		{
			try
			{
                if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
				{
                    var parameter = gp.dicoParamByMnemo[sMnemo];
					UpdateParameterUnit(sender, sMnemo, parameter, gp.ps3Interpreter);

					if (!monitoredParameters.Contains(sMnemo))
					{
						UpdateSimpleParameterMinValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateSimpleParameterMaxValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateMixedParameterAttributeRange(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterFactoryValueAttributes(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					}
					else if (_baseHandlerManager.DtmMonitoringParameterHandlerV2.ListOfIOGroupParameters.Contains(sMnemo))
					{
						UpdateSimpleParameterMinValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateSimpleParameterMaxValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateMixedParameterAttributeRange(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterFactoryValueAttributes(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					}
				}

			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Registers get no range or limits, only unit, factory values and value, behind the same
		/// gate as mixed parameters.
		/// </summary>
		protected virtual void UpdateRegisterParameterAttribute(object sender, string sMnemo, struct_GP gp)
		{
			try
			{
                if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
				{
                    var parameter = gp.dicoParamByMnemo[sMnemo];
					UpdateParameterUnit(sender, sMnemo, parameter, gp.ps3Interpreter);

					if (!monitoredParameters.Contains(sMnemo))
					{
						UpdateParameterFactoryValueAttributes(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					}
					else if (_baseHandlerManager.DtmMonitoringParameterHandlerV2.ListOfIOGroupParameters.Contains(sMnemo))
					{
						UpdateParameterFactoryValueAttributes(sender, sMnemo, parameter, gp.ps3Interpreter);
						UpdateParameterValueAttribute(sender, sMnemo, parameter, gp.ps3Interpreter);
					}
				}

			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Updates the parameter value attribute.
		/// </summary>
		/// <param name="sender">Sender of the request.</param>
		/// <param name="sMnemo">Mnemo of the parameter.</param>
		/// <param name="parameter">Parameter's instance.</param>
        protected virtual void UpdateParameterValueAttribute(object sender, string sMnemo, IParameter parameter, IFortisInterpreter ps3Interpreter)
		{
		    try
		    {
				// Both "Value" and "Conf0Value" take the interpreter's current value, so the
				// configuration-0 copy follows every refresh.
				IExtendedAttribute attributeValue = parameter.GetAttribute("Value");
                IExtendedAttribute factoryValueAttribute = parameter.GetAttribute("Conf0Value");
                if (attributeValue != null)
				{
				    // VGP and CNFS are not touched at all. RPF is not read back from the
				    // interpreter; only its displayed strings are rebuilt from the attribute's own
				    // text.
				    if (sMnemo != "VGP" && sMnemo != "CNFS" && sMnemo != "RPF")
				    {
                        long paramValue = ps3Interpreter.GetParameterCurrentValue(sMnemo);
                        // The value property and the displayed strings are rebuilt only when
                        // ChangeFrom on "Value" returns true. The Conf0Value write does not affect
                        // that decision.
                        var valueChanged = attributeValue.ChangeFrom(sender, paramValue);
                        if (factoryValueAttribute != null)
                        {
                            factoryValueAttribute.ChangeFrom(sender, paramValue);
                        }
						if (valueChanged)
						{
							UpdateParameterValueProperty(parameter);

							var devParam = parameter as DeviceParameter;

							if (devParam != null)
                        	{
								string sDisplayedAttributeValue = ps3Interpreter.GetParameterDisplayedValue(sMnemo, paramValue);

                                // Enumerable attributes show their own label. A mixed attribute
                                // whose label is numeric shows the interpreter's formatted text
                                // plus " " and UnitLabel instead, while a named code keeps its
                                // label with no unit.
                                if (attributeValue is IEnumerableAttribute)
							    {
							        var displayedValue = attributeValue.AsDisplayedValue();
							        if (attributeValue is AbstractMixedAttribute && IsNumeric(displayedValue, sMnemo))
							        {
							            displayedValue = sDisplayedAttributeValue + " " + devParam.UnitLabel;
							        }

							        devParam.DisplayedValue = displayedValue;
							        devParam.DisplayedConf0Value = displayedValue;
							    }
							    else
                                    {
                                        // Plain attributes always show the interpreter text, a
                                        // space and UnitLabel, so an empty unit leaves a trailing
                                        // space.
                                        devParam.DisplayedValue = sDisplayedAttributeValue + " " + devParam.UnitLabel;
                                        devParam.DisplayedConf0Value = sDisplayedAttributeValue + " " + devParam.UnitLabel;
							}
						}
						else if (parameter is BaseDeviceParameter)
						{
							// A base parameter that is not a DeviceParameter gets only the
							// configuration-0 text, without a unit.
							var baseDevParam = parameter as BaseDeviceParameter;
								string DisplayedConfigValue = ps3Interpreter.GetParameterDisplayedValue(sMnemo, paramValue);
								baseDevParam.DisplayedConf0Value = DisplayedConfigValue;
						}
                     }
                    }
				    else if  (sMnemo == "RPF")
				    {
				        var param = parameter as DeviceParameter;
                        if (param != null)
				        {
                            param.DisplayedValue = attributeValue.AsDisplayedValue() + " " + param.UnitLabel;
						    param.DisplayedConf0Value = attributeValue.AsDisplayedValue() + " " + param.UnitLabel;
				        }
                    }
				}

			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The displayed factory value has two sources. When cgtyAttribute reads "CUS", it is the
		/// interpreter's displayed default; otherwise, including when cgtyAttribute is null, it is
		/// the OemConf0Value attribute.
		/// </summary>
		protected virtual void UpdateParameterFactoryValueAttribute(object sender, string sMnemo, IParameter parameter, IFortisInterpreter ps3Interpreter)
		{
			try
            {
                var devParam = parameter as DeviceParameter;
                if (devParam != null)
				{
					string factoryValue = ps3Interpreter.GetParameterDisplayedDefaultValue(sMnemo);
					uint nbDecimal = ps3Interpreter.GetParameterNumberOfDecimal(sMnemo);
                    if (cgtyAttribute?.AsString() == "CUS"){

						IExtendedAttribute parameterValueAttribute = parameter.GetAttribute("Value");
						if (parameterValueAttribute != null)
						{
							if (parameterValueAttribute is IEnumerableAttribute)
							{
								var enumAttribute = parameterValueAttribute as IEnumerableAttribute;

								int Val;

								// For enumerable attributes the default text should parse as an
								// integer code. If it does not, a mixed attribute with decimals is
								// still accepted when the text parses as a decimal, and the code
								// to look up becomes the constant 65535.
								bool Success = int.TryParse(factoryValue, out Val);

								decimal DVal;
								if (!Success && (nbDecimal > 0) && parameterValueAttribute is AbstractMixedAttribute)
								{
									Success = decimal.TryParse(factoryValue, out DVal);
									Val = 65535;
								}

								if (Success)
								{
									Dictionary<string, int> PossibleValues = ps3Interpreter.GetParameterPossibleValues(parameter.Id);

									// The first key whose code matches, in dictionary enumeration
									// order, supplies the label. An unmatched code on a mixed
									// attribute falls back to the raw text plus unit.
									if (PossibleValues != null && PossibleValues.ContainsValue(Val))
									{
										foreach (KeyValuePair<string, int> Item in PossibleValues)
										{
											if (Item.Value == Val)
											{
												devParam.DisplayedFactoryValue = enumAttribute.GetDisplayedValueFromCode(Item.Key);
												break;
											}
										}

									}
									else if ((parameterValueAttribute != null) && (parameterValueAttribute is AbstractMixedAttribute))
									{
										devParam.DisplayedFactoryValue = factoryValue + " " + devParam.UnitLabel;
									}
								}

							}
                            else if (sMnemo == BrhParam)
                            {
                                // For the BRH parameter with a non-enumerable attribute, no
                                // displayed factory value is set. BRH defaults are applied only
                                // when isZallanexFactory is true, and Convert.ToInt32 throws on
                                // non-numeric text, which the catch below swallows.
                                if (isZallanexFactory)
                                {
                                        SetBrhParametersDefaultValues(Convert.ToInt32(factoryValue));
                                }
                            }
							else if (parameterValueAttribute.GetType() != typeof(BooleanAttribute))
							{
								// Boolean attributes get no displayed factory value in this
								// branch.
								devParam.DisplayedFactoryValue = factoryValue + " " + devParam.UnitLabel;
							}
						}
                    }
					else
					{
						// When OemConf0Value is null, no displayed factory value is set in this
						// branch.
						string valConf0 = parameter.GetAttributeValue("OemConf0Value");

                        ps3Interpreter.GetParameterDefaultValue(sMnemo);

						if (valConf0 != null)
						{
							string FactoryValue = valConf0;
							long IntFactoryValue = 0;
							// Parsed with the invariant culture and NumberStyles.Any. On failure
							// IntFactoryValue stays 0, and the non-enumerable branch below still
							// formats that 0.
							bool ParseSucess = long.TryParse(FactoryValue, NumberStyles.Any, CultureInfo.InvariantCulture, out IntFactoryValue);

							var valueAttribute = parameter.GetAttribute("Value");

							var enumAttribute = valueAttribute as IEnumerableAttribute;
							if (enumAttribute != null)
							{
								// For enumerations, a numeric OEM value is replaced by the key
								// whose code matches, so FactoryValue becomes a key string.
								// Unmatched or unparsed text stays as it is.
								Dictionary<string, int> PossibleValues = ps3Interpreter.GetParameterPossibleValues(parameter.Id);
								if (ParseSucess)
								{
									if (PossibleValues != null)
									{
										if (PossibleValues.ContainsValue((int)IntFactoryValue))
										{
											foreach (KeyValuePair<string, int> Item in PossibleValues)
											{
												if (Item.Value == IntFactoryValue)
												{
													FactoryValue = Item.Key;
													break;
												}
											}

										}
									}
								}
							}

                            if (enumAttribute != null)
							{
								// A mixed attribute whose current value has no label is shown as a
								// number scaled by 10 to the power nbDecimal. Example: "1234" with
								// nbDecimal 2 gives 1234 / 100 = 12.34, shown as "12.34 Hz" for
								// unit "Hz", or "12.34" after TrimEnd with an empty unit.
								if (valueAttribute is AbstractMixedAttribute && enumAttribute.GetDisplayedValueFromCode(valueAttribute?.AsString()) == null)
								{
									decimal decFactoryValue = 0;

                                    // decimal.TryParse here uses the current culture, unlike the
                                    // invariant-culture long parse above.
                                    if (decimal.TryParse(FactoryValue, out decFactoryValue))
									{
										if (nbDecimal > 0)
										{
											var strConvFactoryValue = Convert.ToString(decFactoryValue / (decimal)Math.Pow(10, nbDecimal), CultureInfo.InvariantCulture);
											devParam.DisplayedFactoryValue = (strConvFactoryValue + " " + devParam.UnitLabel).TrimEnd();
										}
										else
										{
											devParam.DisplayedFactoryValue = (FactoryValue + " " + devParam.UnitLabel).TrimEnd();
										}
									}
									else
									{
										// Text that is not a decimal, such as a key produced by
										// the lookup above, is shown through the attribute's label
										// for that code.
										devParam.DisplayedFactoryValue = enumAttribute.GetDisplayedValueFromCode(FactoryValue);
									}
								}
								else
								{
                                    // GetDisplayedValueFromCode may return null, and then the
                                    // displayed factory value becomes null.
                                    devParam.DisplayedFactoryValue = enumAttribute.GetDisplayedValueFromCode(FactoryValue)?.TrimEnd();
								}
							}
							else
							{
                                // Non-enumerable attributes are converted only for mnemonics the
                                // interpreter holds; others keep their previous displayed factory
                                // value.
                                if (ps3Interpreter.ParameterMnemos.Contains(sMnemo))
								{
                                    string DisplayedValue = ps3Interpreter.TransformRealValueToDisplayedValue(sMnemo, IntFactoryValue);

									devParam.DisplayedFactoryValue = DisplayedValue + " " + devParam.UnitLabel;
								}
							}
						}
                    }

                }
            }
			catch (Exception)
			{
			}
		}

        /// <summary>
        /// Sets the displayed user factory value. For the BRH parameter it first applies BRH
        /// defaults or only sets the spanner icon.
        /// </summary>
        protected virtual void UpdateParameterUserFactoryValueAttribute(object sender, string sMnemo, IParameter parameter, IFortisInterpreter ps3Interpreter)
        {
            try
            {
                var devParam = parameter as DeviceParameter;

                if (devParam != null)
                {
                    var sDefaultValue = ps3Interpreter.GetParameterDefaultValue(sMnemo);
                    string sDispDefValue = ps3Interpreter.GetParameterDisplayedDefaultValue(sMnemo);

                    if (sMnemo == BrhParam)
                    {
                        if (cgtyAttribute.AsString().Equals(OEMValue))
                        {
                            // BRH defaults are taken from OemConf0Value only in the OEM category
                            // while consistency enabling or factory setting is in progress. Every
                            // other case only sets the spanner icon.
                            if (isEnableConsistencyInProgress || factorySettingisInProgress)
                            {
                                SetBrhParametersDefaultValues(Convert.ToInt32(devParam.OemConf0Value));
                            }
                            else
                            {
                                SetSpannerIconForBrhParameters();
                            }
                        }
                        else
                        {
                            SetSpannerIconForBrhParameters();
                        }
                    }

                    // With "CUS", the interpreter's displayed default plus unit is shown.
                    // Otherwise Conf1Value is shown only when its text differs from the default
                    // formatted with the invariant culture; for example "50" against default 50
                    // leaves the previous text in place.
                    if (cgtyAttribute?.AsString() == "CUS")
                    {
                        devParam.DisplayedUserFactoryValue = sDispDefValue + " " + devParam.UnitLabel;
                    }
                    else
                    {
                        var userFactoryValueAttribute = parameter.GetAttribute("Conf1Value");
                        if (userFactoryValueAttribute != null)
                        {
                            string userFactoryValueStr = userFactoryValueAttribute.AsObject().ToString();
                            if (userFactoryValueStr != sDefaultValue.ToString(CultureInfo.InvariantCulture))
                            {
                                // This TransformRealValueToDisplayedValue is the brick's own
                                // method taking the attribute, not the interpreter's method of the
                                // same name.
                                string sDisplayedAttributeValue = TransformRealValueToDisplayedValue(userFactoryValueAttribute, userFactoryValueStr);

                                devParam.DisplayedUserFactoryValue = sDisplayedAttributeValue + " " + devParam.UnitLabel;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Factory value first, then user factory value. Each catches its own exceptions, so a
        /// failure in the first does not stop the second.
        /// </summary>
        protected virtual void UpdateParameterFactoryValueAttributes(object sender, string sMnemo, IParameter parameter, IFortisInterpreter ps3Interpreter)
        {
            UpdateParameterFactoryValueAttribute(sender, sMnemo, parameter, ps3Interpreter);
            UpdateParameterUserFactoryValueAttribute(sender, sMnemo, parameter, ps3Interpreter);
        }


        /// <summary>
        /// Parameters that are not a DeviceParameter are ignored. With no try block, interpreter
        /// exceptions go up to the calling updater, which catches them.
        /// </summary>
        protected virtual void UpdateSimpleParameterMinValueAttribute(object sender, string sMnemo, IParameter parameter, IFortisInterpreter ps3Interpreter)
		{
            var devParam = parameter as DeviceParameter;
            if (devParam != null)
				devParam.DisplayedMinValue = ps3Interpreter.GetParameterDisplayedMinValue(sMnemo) + " " + devParam.UnitLabel;
		}

        /// <summary>
        /// Same pattern as the minimum: the interpreter's displayed maximum, a space, then
        /// UnitLabel.
        /// </summary>
        protected virtual void UpdateSimpleParameterMaxValueAttribute(object sender, string sMnemo, IParameter parameter, IFortisInterpreter ps3Interpreter)
		{
            var devParam = parameter as DeviceParameter;
            if (devParam != null)
				devParam.DisplayedMaxValue = ps3Interpreter.GetParameterDisplayedMaxValue(sMnemo) + " " + devParam.UnitLabel;
		}

		/// <summary>
		/// Updates the simple parameter attribute range.
		/// </summary>
		/// <param name="sender">Sender of the request.</param>
		/// <param name="sMnemo">Mnemo of the parameter.</param>
		/// <param name="parameter">Parameter's instance.</param>
        internal virtual void UpdateSimpleParameterAttributeRange(object sender, string sMnemo, IParameter parameter, IFortisInterpreter ps3Interpreter)
		{
			try
			{

                // The range text is "+[min;max]" built from the interpreter's numeric limits with
                // the invariant culture; for example min 0 and max 500 give "+[0;500]".
                string sMaxValue = ps3Interpreter.GetNumericalParameterMaxValue(sMnemo).ToString(CultureInfo.InvariantCulture);
                string sMinValue = ps3Interpreter.GetNumericalParameterMinValue(sMnemo).ToString(CultureInfo.InvariantCulture);
				var parameterValueAttribute = parameter.GetAttribute("Value");
				if (parameterValueAttribute != null)
				{
					StringBuilder strRange = new StringBuilder();
					strRange.Append("+[");
					strRange.Append(sMinValue);
					strRange.Append(";");
					strRange.Append(sMaxValue);
					strRange.Append("]");
					parameterValueAttribute.UpdateRange(strRange.ToString());
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Updates the mixed parameter attribute range.
		/// </summary>
		/// <param name="sender">Sender of the request.</param>
		/// <param name="sMnemo">Mnemo of the parameter.</param>
		/// <param name="parameter">Parameter's instance.</param>
        internal virtual void UpdateMixedParameterAttributeRange(object sender, string sMnemo, IParameter parameter, IFortisInterpreter ps3Interpreter)
		{
			try
			{
                string sMaxValue = ps3Interpreter.GetNumericalParameterMaxValue(sMnemo).ToString(CultureInfo.InvariantCulture);
                string sMinValue = ps3Interpreter.GetNumericalParameterMinValue(sMnemo).ToString(CultureInfo.InvariantCulture);
				var parameterValueAttribute = parameter.GetAttribute("Value");
				string parameterValueAttributeRange = "+[0;255]";
				// Possible values are appended after the numeric range inside "+{...}".
				StringBuilder possibleValuesBuilder = new StringBuilder();
				possibleValuesBuilder.Append("+{");
				if (parameterValueAttribute != null)
				{
					StringBuilder strRange = new StringBuilder();
					strRange.Append("+[");
					strRange.Append(sMinValue);
					strRange.Append(";");
					strRange.Append(sMaxValue);
					strRange.Append("]");
					parameterValueAttributeRange = strRange.ToString();
				}

                foreach (string value in ps3Interpreter.GetParameterPossibleValues(sMnemo).Keys)
				{
					// A length above 2 means "+{" already holds an item, so "§" is placed between
					// keys. Example: keys "Off" and "On" with limits 0 and 1 give
					// "+[0;1]+{Off§On}", and no keys give "+{}".
					if (possibleValuesBuilder.Length > 2)
					{
						possibleValuesBuilder.Append("§");
					}
					possibleValuesBuilder.Append(value);
				}
				possibleValuesBuilder.Append("}");

				// The combined text is applied only when the parameter has a Value attribute;
				// otherwise this method changes nothing.
				if (parameterValueAttribute != null)
					parameterValueAttribute.UpdateRange(parameterValueAttributeRange + possibleValuesBuilder);
			}
			catch (Exception)
			{
			}
		}

	}

	#endregion
}
