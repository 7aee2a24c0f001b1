/*
 * Checks whether the address the connection is using matches the address stored in the drive's own
 * RAM parameters, for Modbus serial and Modbus TCP. DoExecute takes the system device from its
 * first argument and sets the protocols manager from it. CheckComSettings relies on both fields
 * and reads the drive values and connection settings. On a mismatch it shows a dialog. When the
 * user picks a drive-side address, that address is written back as XML connection info, an
 * OnParameterChanged event is raised, and the address is pushed into the AddressUsedByDTM
 * attribute. The result is returned as a single boolean in an object array.
 */
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using CommonDtmShared.Common;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

using Tools.Xml;

using System;

using System.Globalization;
using System.Text;


namespace ValriZo.src.Common
{
	// -----------------------------------------------------------------------
	// CheckAddressMismatchDrive : SERVICE THAT CHECKS ADD & IP Configuration mismatch between Fdt & Drive
	// -----------------------------------------------------------------------
	[DefaultService(true)]
	public class CheckAddressMismatchDrive : SynchronousService, IAsynchronousServiceLauncher
	{
		/// <summary>
		/// Service identifier handed to the base service.
		/// </summary>
		private const string ServiceId = "CheckAddressMismatchDrive";

		#region CONSTANT OBJECTS
		private const string Value = "Value";
		private const string constMBAddress = "MBAddress";
		private const string constProtocolId = "protocolId";
		private const string constIpaddress = "ipaddress";
		private const string constTcpport = "tcpport";
		private const string constUnitid = "unitid";
		private const string constAddress = "address";

		#endregion CONSTANT OBJECTS

		/// <summary>
		/// Set on each DoExecute run with a non-null argument and read by GetDeviceName and
		/// UpdateAddressInfoToFdt, so those helpers depend on DoExecute having run first.
		/// </summary>
		private SystemDeviceBrick _systemDevice;
		private IProtocolsManagerPort _protocolsManager;

		/// <summary>
		/// Null when the owner is not a DeviceBrick. CheckComSettings then finds no RAM
		/// configuration and returns false.
		/// </summary>
		private readonly IDeviceBrick _deviceBrick;

		public CheckAddressMismatchDrive(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
		{
			_deviceBrick = serviceOwner as DeviceBrick;
		}

		/// <summary>
		/// arguments[0] must be a SystemDeviceBrick, because the explicit cast throws otherwise. A
		/// null first argument skips the check and returns [true].
		/// </summary>
		protected override object[] DoExecute(params object[] arguments)
		{
			// By default update is ok
			object[] toreturn = new object[] { true };

			if (arguments[0] != null)
			{
				_systemDevice = (SystemDeviceBrick)arguments[0];
				if (_systemDevice != null)
				{
					_protocolsManager = _systemDevice.protocolsManager;
					Boolean update = CheckComSettings();
					// Constructs the output
					toreturn[0] = update;
				}
			}
			return toreturn;
		}

		private bool conditionCheck(string dtmAddress, bool isEthernetOptionCardPresent, string comDtmAddress)
		{
			if ("0.0.0.0".Equals(dtmAddress) == false 
				&& isEthernetOptionCardPresent == false 
				&& string.Equals(dtmAddress, comDtmAddress, StringComparison.InvariantCultureIgnoreCase) == false)
			{
				return true;
			}
			return false;
		}

		// Check Address & IPConfiguration mismatch between Fdt & Drive
		private bool CheckComSettings()
		{
			// Stays true unless the RAM configuration is missing, or a TCP dialog returns an empty
			// string. Other protocol ids, and a null protocols manager, leave it true.
			Boolean toreturn = true;
			if (_protocolsManager != null)
			{
				// Uppercased so the id matches the uppercase case labels.
				string protocolUID = _protocolsManager.GetWorkingPhysicalProtocol().ToUpper(CultureInfo.InvariantCulture);
				// The serial branch expects two items, a byte then an int. The TCP branch expects
				// three items with a string first. Any other shape skips the comparison.
				object[] com_settings = _protocolsManager.GetUserConnectionInfoAsObjects();
				var eprs = _deviceBrick?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM");

				if (eprs == null)
				{
					return false;
				}

				switch (protocolUID)
				{
					// Modbus Serial
					case "59629A40-285F-11DB-A98B-0800200C9A66": // Modbus
						// ADD must exist and hold a boxed UInt16. Without ?. before AsObject, a
						// missing attribute throws, and any other stored type makes the unboxing
						// cast fail.
						UInt16 driveAddress = (ushort)eprs?.GetParameter("ADD")?.GetAttribute(Value).AsObject();
						if (com_settings.Length == 2 && com_settings[0] is byte && com_settings[1] is int)
						{
							UInt16 comDriveAddress = Convert.ToUInt16(com_settings[0]);

							// A drive address of 0 or a connection address of 248 never raises the
							// dialog. For example, drive 5 and connection 7 show it, while drive 0
							// and connection 7 do not.
							if ((driveAddress != 0 && comDriveAddress != 248) && (driveAddress != comDriveAddress))
							{
								string comDeviceName, dtmDeviceName;
								GetDeviceName(out comDeviceName, out dtmDeviceName);
								AddressMismatchInfo info = new AddressMismatchInfo { ComAddress = comDriveAddress.ToString(), DtmAddress = driveAddress.ToString(), DtmDeviceName = dtmDeviceName, ComDeviceName = comDeviceName };

								// Kept as "COM" when the dialog returns nothing or a non-string
								// value, which leaves the connection unchanged.
								string result = "COM";
								object[] properties = _systemDevice.functionManager.DisplayComplexDialogBox("AddressMismatchWarningDialog", new object[] { info });
								if (properties != null
									&& properties.Length != 0
									&& properties[0] is String)
								{
									result = properties[0] as String;
								}

								// DTM
								if ("DTM".Equals(result))
								{
									// Builds an MBAddress element holding the protocol id and the
									// drive address, and applies it as the connection info. The
									// event is raised only if SetUserConnectionInfo succeeds, but
									// the FDT attribute update runs either way.
									var buffer = new StringBuilder();
									var writer = Writing.CreateXmlWriter(true, true, buffer);

									Writing.StartBuffer(writer, constMBAddress, null);
									writer.WriteAttributeString(constProtocolId, "59629a40-285f-11db-a98b-0800200c9a66");
									writer.WriteAttributeString(constAddress, driveAddress.ToString());
									Writing.CloseBuffer(writer);
									var connectionInformation = buffer.ToString();

									if (_protocolsManager.SetUserConnectionInfo(connectionInformation))
									{
										// notify parameter change
										kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
									}

									// append asynchronous update info to FDT
									UpdateAddressInfoToFdt(driveAddress.ToString());
								}
							}
						}
						break;
					// Modbus TCP
					case "59629A41-285F-11DB-A98B-0800200C9A66":
						// Read from a separately looked-up drive parameter model, not from eprs.
						bool isEthernetOptionCardPresent = IsEthernetOptionCardPresent();

						// create the drive IP address
						var driveIPAddress = new string[]
						{
						eprs?.GetParameter("IC01")?.GetAttribute(Value)?.AsObject()?.ToString(),
						".",
						eprs?.GetParameter("IC02")?.GetAttribute(Value)?.AsObject()?.ToString(),
						".",
						eprs?.GetParameter("IC03")?.GetAttribute(Value)?.AsObject()?.ToString(),
						".",
						eprs?.GetParameter("IC04")?.GetAttribute(Value)?.AsObject()?.ToString()
						};

						string driveAddressTCP = String.Concat(driveIPAddress);

						// keep only IP
						if (com_settings.Length == 3 && com_settings[0] is String)
						{
							// Only the IP is compared; the other two connection settings are
							// ignored.
							string comIPAddress = com_settings[0].ToString();

							// With the option card present, conditionCheck is always false, so
							// control goes to the secondary-address branch below.
							if (conditionCheck(driveAddressTCP, isEthernetOptionCardPresent, comIPAddress))
							{
								string comDeviceName, dtmDeviceName;
								GetDeviceName(out comDeviceName, out dtmDeviceName);
								AddressMismatchInfo info = new AddressMismatchInfo { ComAddress = comIPAddress, DtmAddress = driveAddressTCP, DtmDeviceName = dtmDeviceName, ComDeviceName = comDeviceName };

								// In the TCP branches an empty-string answer makes the service
								// return false. "COM" or any other answer keeps true without
								// changing the connection.
								string result = "COM";
								object[] properties = _systemDevice.functionManager.DisplayComplexDialogBox("AddressMismatchWarningDialog", new object[] { info });
								if (properties != null
									&& properties.Length != 0
									&& properties[0] is String)
								{
									result = properties[0] as String;
								}

								// DTM
								if ("DTM".Equals(result))
								{
									var buffer = new StringBuilder();
									var writer = Writing.CreateXmlWriter(true, true, buffer);

									Writing.StartBuffer(writer, constMBAddress, null);
									writer.WriteAttributeString(constProtocolId, "59629a41-285f-11db-a98b-0800200c9a66");
									writer.WriteAttributeString(constIpaddress, driveAddressTCP);
									writer.WriteAttributeString(constTcpport, "502");
									writer.WriteAttributeString(constUnitid, "248");
									Writing.CloseBuffer(writer);

									var connectionInformation = buffer.ToString();

									if (_protocolsManager.SetUserConnectionInfo(connectionInformation))
									{
										// notify parameter change
										kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
									}

									// append asynchronous update info to FDT
									UpdateAddressInfoToFdt(driveAddressTCP);
								}
								else if (String.Empty.Equals(result))
								{
									toreturn = false;
								}
							}
							else if (isEthernetOptionCardPresent)
							{
								// create the drive IP address secondary
								var driveIPAddress2 = new string[]
								{
								eprs?.GetParameter("IC11")?.GetAttribute(Value).AsObject()?.ToString(),
								".",
								eprs?.GetParameter("IC12")?.GetAttribute(Value).AsObject()?.ToString(),
								".",
								eprs?.GetParameter("IC13")?.GetAttribute(Value).AsObject()?.ToString(),
								".",
								eprs?.GetParameter("IC14")?.GetAttribute(Value).AsObject()?.ToString()
								};

								// Secondary drive address, built the same way from IC11 to IC14.
								string driveAddressTCP2 = String.Concat(driveIPAddress2);

								bool isFdtValueSaneAndDriveValueNot = false;

								if ("0.0.0.0".Equals(driveAddressTCP) && 
									"0.0.0.0".Equals(driveAddressTCP2) == false &&
									string.Equals(driveAddressTCP2, comIPAddress, StringComparison.InvariantCultureIgnoreCase) == false)
								{
									isFdtValueSaneAndDriveValueNot = true;
								}

								if ("0.0.0.0".Equals(driveAddressTCP2) &&
									"0.0.0.0".Equals(driveAddressTCP) == false &&
									string.Equals(driveAddressTCP, comIPAddress, StringComparison.InvariantCultureIgnoreCase) == false)
								{
									isFdtValueSaneAndDriveValueNot = true;
								}

								if (isFdtValueSaneAndDriveValueNot)
								{
									string comDeviceName, dtmDeviceName;
									GetDeviceName(out comDeviceName, out dtmDeviceName);
									// Both drive addresses are passed, with the same drive name
									// used for each.
									AddressMismatchInfo info = new AddressMismatchInfo { ComAddress = comIPAddress, DtmAddress = driveAddressTCP, DtmAddress2 = driveAddressTCP2, DtmDeviceName = dtmDeviceName, ComDeviceName = comDeviceName, DtmDeviceName2 = dtmDeviceName };

									string result = "COM";
									// Answer "DTM" applies the primary address and "DTM2" the
									// secondary. An empty string makes the service return false,
									// and anything else keeps the current connection.
									object[] properties = _systemDevice.functionManager.DisplayComplexDialogBox("AddressMismatchWarningDialog2", new object[] { info });
									if (properties != null
										&& properties.Length != 0
										&& properties[0] is String)
									{
										result = properties[0] as String;
									}

									// DTM
									if ("DTM".Equals(result))
									{
										var buffer = new StringBuilder();
										var writer = Writing.CreateXmlWriter(true, true, buffer);

										Writing.StartBuffer(writer, constMBAddress, null);
										writer.WriteAttributeString(constProtocolId, "59629a41-285f-11db-a98b-0800200c9a66");
										writer.WriteAttributeString(constIpaddress, driveAddressTCP);
										writer.WriteAttributeString(constTcpport, "502");
										writer.WriteAttributeString(constUnitid, "248");
										Writing.CloseBuffer(writer);

										var connectionInformation = buffer.ToString();

										if (_protocolsManager.SetUserConnectionInfo(connectionInformation))
										{
											// notify parameter change
											kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
										}

										// append asynchronous update info to FDT
										UpdateAddressInfoToFdt(driveAddressTCP);
									}

									else if("DTM2".Equals(result))
									{
										var buffer = new StringBuilder();
										var writer = Writing.CreateXmlWriter(true, true, buffer);

										Writing.StartBuffer(writer, constMBAddress, null);
										writer.WriteAttributeString(constProtocolId, "59629a41-285f-11db-a98b-0800200c9a66");
										writer.WriteAttributeString(constIpaddress, driveAddressTCP2);
										writer.WriteAttributeString(constTcpport, "502");
										writer.WriteAttributeString(constUnitid, "248");
										Writing.CloseBuffer(writer);

										var connectionInformation = buffer.ToString();

										if (_protocolsManager.SetUserConnectionInfo(connectionInformation))
										{
											// notify parameter change
											kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
										}

										// append asynchronous update info to FDT
										UpdateAddressInfoToFdt(driveAddressTCP2);
									}
									else if (String.Empty.Equals(result))
									{
										toreturn = false;
									}
								}
							}
						}
						break;
				}
			}
			return toreturn;
		}

		/// <summary>
		/// Both names stay empty when the system device or either attribute is unavailable.
		/// </summary>
		private void GetDeviceName(out string comDeviceName, out string dtmDeviceName)
		{
			comDeviceName = string.Empty;
			dtmDeviceName = string.Empty;

			if (_systemDevice != null)
			{
				// The drive name comes from the topology model's drive reference. The
				// connection-side name comes from DtmScanInfo in the extra data manager.
				IAttribute attribute = _systemDevice.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Reference");
				if (attribute != null)
				{
					dtmDeviceName = attribute.AsString();
				}
				attribute = _systemDevice.extraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmScanInfo");
				if (attribute != null)
				{
					comDeviceName = attribute.AsString();
				}
			}
		}

		// send asynchronous parameter update info to FDT
		private void UpdateAddressInfoToFdt(String dtmAddress)
		{
			// Without a system device nothing is published.
			if (_systemDevice != null)
			{
				IAttribute attribute = _systemDevice.extraDataParametersManager.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#AddressUsedByDTM");
				if (attribute != null)
				{
					// force value change
					attribute.ChangeFrom(this, String.Empty);
					// Because the empty string was written just before, this write differs from
					// the current value even when the same address is published twice in a row.
					attribute.ChangeFrom(this, dtmAddress, true);
				}
			}
		}

		/* @return 	true - DRIVE OPTION SLOT 1 is an Ethernet card
					false - Otherwise
		*/
		private bool IsEthernetOptionCardPresent()
		{
			// Looked up by an id built from kernel.DomainId. Only the configuration and later
			// results are null-checked here.
			var drive = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
			var eprs = drive.GetModel("DeviceParameters").GetConfiguration("RAM");

			bool ret = false;
			if (eprs != null)
			{
				var o1ct = eprs.GetParameter("O1CT");
				if (o1ct != null)
				{
					var inventoryVal = o1ct.GetAttribute(Value) as ParametersManager.Valorizations.Attributes.IExtendedAttribute;
					if (inventoryVal != null)
					{
						// The card counts as present only when O1CT's value is an extended
						// attribute reading exactly "ADV". A missing configuration, parameter or
						// attribute gives false.
						ret = inventoryVal.AsString() == "ADV";
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Empty: the service takes no action when launched asynchronous services finish.
		/// </summary>
		public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
		{ }
	}
}
