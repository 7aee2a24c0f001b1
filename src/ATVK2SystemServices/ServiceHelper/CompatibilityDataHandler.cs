/*
 * Checks whether a connected drive matches the project (DTM) model by comparing two word arrays
 * built in the same layout. One array is read from the drive as object 144. The other is built
 * from identification parameters of the current topology model. Several validators compare
 * selected positions and report whether the topology is supported or matched, and list power-type
 * and card-type mismatches as display rows. When the topology differs and the user accepts two
 * dialogs, the drive's slot A card type is pushed into the scheduler slot parameters. Every public
 * method swallows exceptions and falls back to null, false or 0.
 */
using static ATVK2SystemServices.ServiceHelper.CommonUtilities;
using ATVK2SystemServices.src.ServiceHelper;
using ATVK2SystemServices.IdentificationParameterHandler;
using ParametersManager.Architecture;
using System.Collections.Generic;
using System;
using System.Resources;
using ATVK2SystemServices.Properties;
using System.Runtime.CompilerServices;
using System.Linq;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using RENLAVO.FM;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations;

namespace ATVK2SystemServices.ServiceHelper
{
	public class CompatibilityDataHandler
	{
		/// <summary>
		/// Source of the protocols manager used for the drive read; it also feeds the
		/// identification and the device-type, firmware, reference and option-board helpers.
		/// </summary>
		private readonly IDeviceBrick _deviceBrickInstance;

		private readonly SystemDeviceBrick _systemDeviceInstance;

		private K2DtmUpdateSchedulerSlotCommandHandler _k2DtmUpdateSchedulerSlotCommandHandler;

		private const ushort statusIndex = 0;

		private const ushort resultIndex = 1;

		private const ushort compatibilityId = 144;

		private const ushort compatibilityIdIndex = 0;

		private const int expectedResultLength = 1;

		private const string modifyTopologySafetyDialogBoxPanelID = "ModifyTopologySafetyDialogBox";

		private readonly string modifyTopologyMismatchPanleID = "ModifyTopologyMismatch";

		/// <summary>
		/// Maps a compatibility word index to its short code and description;
		/// PrepareCompatibilityData only builds mismatch rows for the indexes listed here (14 and
		/// 9).
		/// </summary>
		private readonly IDictionary<ushort, List<string>> referenceInfo = new Dictionary<ushort, List<string>>
		{
			{
				14,
				new List<string>
				{
					"PWT",
					"Power Type of Product"
				}
			},
			{
				9,
				new List<string>
				{
					"C1CT",
					"Card 1 Card Type"
				}
			}
		};

		private const string synchronizedAttributeParametersManagerPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

		private readonly IdentificationParamHandler _identificationParamHandler;

		/// <summary>
		/// The identification handler is created only when a device brick is given, and it reads
		/// the CURRENT topology model; without it, model-side reads fail and return null or empty
		/// topology data.
		/// </summary>
		public CompatibilityDataHandler(IDeviceBrick deviceBrick, SystemDeviceBrick systemDeviceBrick)
		{
			_deviceBrickInstance = deviceBrick;
			_systemDeviceInstance = systemDeviceBrick;
			if (_deviceBrickInstance != null)
			{
				_identificationParamHandler = new IdentificationParamHandler(_deviceBrickInstance);
				_identificationParamHandler?.InitializeIdentificationParameters(_deviceBrickInstance.ParametersManager, TopologyModelEnum.CURRENT);
			}
		}

		/// <summary>
		/// Returns null unless the "ReadObjects" service answers with a bool status followed by
		/// exactly one result with a non-empty value; any exception also gives null.
		/// </summary>
		public ushort[] ReadCompatibilityDataFromDrive()
		{
			ushort[] compatibilityData = null;
			try
			{
				object[] args = new object[1]
				{
					(ushort)144
				};
				object[] response = _deviceBrickInstance?.ProtocolsManager?.ExecuteCommunicationService("ReadObjects", args);
				if (response != null && response.Length - 1 >= 1 && response[0] is bool && response[1] != null)
				{
					ReadObjectResult[] readObjectResult = response[1] as ReadObjectResult[];
					if (readObjectResult != null && readObjectResult != null && readObjectResult.Length == 1 && readObjectResult[0].value != null && readObjectResult[0].value.Length != 0)
					{
						compatibilityData = parseCompatData(readObjectResult[0].value);
					}
				}
			}
			catch (Exception)
			{
			}
			return compatibilityData;
		}

		/// <summary>
		/// Returns null if building or parsing the model bytes throws, for example when the
		/// identification handler was never created.
		/// </summary>
		public ushort[] ReadCompatibilityDataFromModel()
		{
			ushort[] compatibilityData = null;
			try
			{
				byte[] modelCompatibilityData = GetModelCompatibilityData();
				return parseCompatData(modelCompatibilityData);
			}
			catch (Exception)
			{
			}
			return compatibilityData;
		}

		/// <summary>
		/// The return value is true only if both arrays were read and every checked index agrees. A
		/// mismatch at 14 or 9 (PWT or C1CT) marks the topology unsupported and stops the loop. Any
		/// other mismatch keeps it supported but unmatched. Example: with only index 11 differing,
		/// the result is false, supported is true and matched is false; if 14 also differs,
		/// supported becomes false.
		/// </summary>
		public bool ValidateDeviceAndDtmCompatibility(ref bool isTopologySupported, ref bool isTopologyMatched)
		{
			bool result = true;
			try
			{
				isTopologyMatched = true;
				ushort[] driveData = ReadCompatibilityDataFromDrive();
				ushort[] modelData = ReadCompatibilityDataFromModel();
				ushort[] checkedIndexes = new ushort[7]
				{
					11,
					12,
					15,
					16,
					7,
					14,
					9
				};
				// When either read fails, the result is false but isTopologySupported is left as
				// the caller passed it.
				if (driveData != null && modelData != null)
				{
					byte i = 0;
					while (i < checkedIndexes.Length)
					{
						int index = checkedIndexes[i];
						if (driveData[index] != modelData[index])
						{
							result = false;
							if (index == 14 || index == 9)
							{
								isTopologySupported = false;
								isTopologyMatched = false;
								break;
							}
							isTopologySupported = true;
							isTopologyMatched = false;
						}
						i = (byte)(i + 1);
					}
				}
				else
				{
					result = false;
				}
				if (result)
				{
					isTopologySupported = true;
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		public bool ValidateDeviceAndDtmVgp()
		{
			bool result = false;
			try
			{
				ushort[] driveData = ReadCompatibilityDataFromDrive();
				ushort[] modelData = ReadCompatibilityDataFromModel();
				if (driveData != null && modelData != null)
				{
					// The position comes from CompatibilityEnum.VGP, so it must stay aligned with
					// the order of parameter IDs in GetModelCompatibilityData.
					int index = Convert.ToInt16(CompatibilityEnum.VGP);
					result = driveData[index].Equals(modelData[index]);
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Appends one row to each list per differing field, C1CT first and then PWT. Both lists
		/// must be non-null, or the exception is swallowed and nothing is added.
		/// </summary>
		public void GetInCompatibilityData(ref List<string[]> projectMismatchData, ref List<string[]> driveMismatchData)
		{
			try
			{
				ushort[] driveData = ReadCompatibilityDataFromDrive();
				ushort[] modelData = ReadCompatibilityDataFromModel();
				if (driveData != null && modelData != null)
				{
					ushort pwtIndex = Convert.ToUInt16(CompatibilityEnum.PWT);
					ushort c1ctIndex = Convert.ToUInt16(CompatibilityEnum.C1CT);
					if (modelData[c1ctIndex] != driveData[c1ctIndex])
					{
						PrepareCompatibilityData(c1ctIndex, modelData[c1ctIndex], driveData[c1ctIndex], ref projectMismatchData, ref driveMismatchData);
					}
					if (modelData[pwtIndex] != driveData[pwtIndex])
					{
						PrepareCompatibilityData(pwtIndex, modelData[pwtIndex], driveData[pwtIndex], ref projectMismatchData, ref driveMismatchData);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Only an unmatched topology opens the mismatch dialog, with the DTM topology first and
		/// the drive topology second. A result of true means the scheduler slot parameters were
		/// updated from the drive.
		/// </summary>
		public bool IsDynamicTopologyRequired(bool topologyMatched)
		{
			bool result = false;
			try
			{
				if (!topologyMatched && _systemDeviceInstance != null)
				{
					TopologyInformation driveTopology = GetDriveTopology();
					TopologyInformation dtmTopology = GetDtmTopology();
					object[] dialogResult = _systemDeviceInstance.functionManager?.DisplayComplexDialogBox("ModifyTopologyMismatch", new object[2]
					{
						dtmTopology,
						driveTopology
					});
					// The first dialog counts as accepted only when its first result is the int 1
					// and at least two results came back.
					if (dialogResult != null && dialogResult.Length > 1 && dialogResult[0] is int && (int)dialogResult[0] == 1)
					{
						// Scheduler slot parameters are updated from the drive's slot A only after
						// the safety confirmation has been accepted.
						if (ShowModifyTopologySafetyDialogBox(dtmTopology, driveTopology))
						{
							UpdateSchedulerCommandGroupParameters(driveTopology.SlotA);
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
		/// The drive array may be null here; DeviceTypeDataHandler decides what that means.
		/// </summary>
		public bool ValidateDeviceType()
		{
			bool result = false;
			try
			{
				ushort[] driveData = ReadCompatibilityDataFromDrive();
				DeviceTypeDataHandler deviceTypeDataHandler = new DeviceTypeDataHandler(_deviceBrickInstance);
				result = deviceTypeDataHandler.ValidateDeviceType(driveData);
			}
			catch (Exception)
			{
			}
			return result;
		}

		public bool ValidateDeviceFirmware()
		{
			bool result = false;
			try
			{
				FirmwareVersionDataHandler firmwareVersionDataHandler = new FirmwareVersionDataHandler(_deviceBrickInstance, _systemDeviceInstance);
				return firmwareVersionDataHandler.ValidateDeviceFirmware();
			}
			catch (Exception)
			{
			}
			return result;
		}

		public bool ValidateDeviceReference()
		{
			bool result = false;
			try
			{
				ReferenceDataHandler referenceDataHandler = new ReferenceDataHandler(_deviceBrickInstance);
				return referenceDataHandler.ValidateDeviceReference();
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Word 8 lines up with "VFDC" in the model layout. A return of 0 cannot be told apart from
		/// a failed read.
		/// </summary>
		public ushort ReadVfdcParameterValueFromDevice()
		{
			ushort result = 0;
			try
			{
				ushort[] driveData = ReadCompatibilityDataFromDrive();
				if (driveData != null)
				{
					return driveData[8];
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Fields whose attribute is missing stay null or default. IsStandardMode is true only for
		/// a case-insensitive "YES", and MlfaValue is set only when the attribute's string is
		/// non-empty.
		/// </summary>
		public TopologyInformation GetDtmTopology()
		{
			TopologyInformation result = new TopologyInformation();
			try
			{
				if (_identificationParamHandler != null)
				{
					ParametersManager.Valorizations.Attributes.IAttribute referenceAttribute = _identificationParamHandler.GetAttribute("Drive_Reference");
					result.Reference = referenceAttribute?.AsString();
					ParametersManager.Valorizations.Attributes.IAttribute firmwareAttribute = _identificationParamHandler.GetAttribute("Drive_Firmware Version");
					result.FirmwareVersion = firmwareAttribute?.AsString();
					ParametersManager.Valorizations.Attributes.IAttribute slotAttribute = _identificationParamHandler.GetAttribute("Drive_O1CT");
					result.SlotA = slotAttribute?.AsString();
					ParametersManager.Valorizations.Attributes.IAttribute standardModeAttribute = _identificationParamHandler.GetAttribute("Drive_IsStandardMode");
					result.IsStandardMode = ((standardModeAttribute == null) ? false : standardModeAttribute.AsString().Equals("YES", StringComparison.InvariantCultureIgnoreCase));
					ParametersManager.Valorizations.Attributes.IAttribute mlfaAttribute = _identificationParamHandler.GetAttribute("Drive_MLFA1");
					if (mlfaAttribute != null && !string.IsNullOrEmpty(mlfaAttribute.AsString()))
					{
						result.MlfaValue = Convert.ToUInt16(mlfaAttribute.AsObject());
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		private TopologyInformation GetDriveTopology()
		{
			TopologyInformation topologyInformation = new TopologyInformation();
			ReferenceDataHandler referenceDataHandler = new ReferenceDataHandler(_deviceBrickInstance);
			topologyInformation.Reference = referenceDataHandler.ReadDeviceReference();
			FirmwareVersionDataHandler firmwareVersionDataHandler = new FirmwareVersionDataHandler(_deviceBrickInstance, _systemDeviceInstance);
			// FwToUpdate keeps the drive's actual firmware. FirmwareVersion falls back to the last
			// supported version when the drive's version is not in the supported list.
			topologyInformation.FwToUpdate = firmwareVersionDataHandler.ReadDeviceFirmware();
			List<string> supportedFirmwareVersions = firmwareVersionDataHandler.GetSupportedFirmwareVersions();
			topologyInformation.FirmwareVersion = ((supportedFirmwareVersions != null && !supportedFirmwareVersions.Contains(topologyInformation.FwToUpdate)) ? supportedFirmwareVersions[supportedFirmwareVersions.Count - 1] : topologyInformation.FwToUpdate);
			OptionBoardDataHandler optionBoardDataHandler = new OptionBoardDataHandler(_deviceBrickInstance, _identificationParamHandler);
			topologyInformation.SlotA = optionBoardDataHandler.ReadOptionBoardCardType();
			topologyInformation.MlfaValue = optionBoardDataHandler.ReadMLFValueFromDrive();
			return topologyInformation;
		}

		/// <summary>
		/// Each row is [code, description, value], with the DTM value in the project list and the
		/// device value in the drive list; indexes missing from referenceInfo add nothing.
		/// </summary>
		private void PrepareCompatibilityData(ushort itemIndex, ushort valueDTM, ushort valueDevice, ref List<string[]> projectMismatchData, ref List<string[]> driveMismatchData)
		{
			List<string> value = null;
			referenceInfo.TryGetValue(itemIndex, out value);
			if (value != null && value.Count >= 2 && value[0] != null && value[1] != null)
			{
				projectMismatchData.Add(new string[3]
				{
					value[0],
					value[1],
					valueDTM.ToString()
				});
				driveMismatchData.Add(new string[3]
				{
					value[0],
					value[1],
					valueDevice.ToString()
				});
			}
		}

		/// <summary>
		/// Reads consecutive byte pairs as words, taking the first byte of each pair as the high
		/// byte on a little-endian host (0x01, 0x02 becomes 0x0102). At most 24 words are filled,
		/// so index 24 and any index past the data length stay 0; the 17-parameter model data fills
		/// indexes 0–16.
		/// </summary>
		private ushort[] parseCompatData(byte[] compatData)
		{
			ushort[] result = new ushort[25];
			byte[] wordBytes = new byte[2];
			int wordCount = compatData.Length / 2;
			for (int i = 0; i < wordCount; i++)
			{
				if (i == 24)
				{
					break;
				}
				wordBytes[0] = compatData[i * 2 + 1];
				wordBytes[1] = compatData[i * 2];
				result[i] = BitConverter.ToUInt16(wordBytes, 0);
			}
			return result;
		}

		/// <summary>
		/// Packs 17 parameter values into 34 bytes in the order the drive's compatibility object
		/// uses, so indexes such as VGP (7), VFDC (8), C1CT (9) and PWT (14) line up with the drive
		/// array.
		/// </summary>
		private byte[] GetModelCompatibilityData()
		{
			IList<string> parameterIds = new string[17]
			{
				"PN0",
				"PN1",
				"SPN",
				"SFE1",
				"SFE2",
				"SFE3",
				"SFE4",
				"VGP",
				"VFDC",
				"C1CT",
				"CTVU",
				"NCV",
				"VCAL",
				"PWVU",
				"PWT",
				"O1CT",
				"O1CG"
			};
			byte[] result = new byte[((ICollection<string>)parameterIds).Count * 2];
			int offset = 0;
			foreach (string item in parameterIds)
			{
				ParametersManager.Valorizations.Attributes.IAttribute valueAttributeFromParameterModel = _identificationParamHandler.GetValueAttributeFromParameterModel(item);
				if (valueAttributeFromParameterModel != null)
				{
					// Each value's first two bytes are swapped into the pair so that
					// parseCompatData's swap restores them; a missing parameter leaves the word as
					// 0.
					byte[] valueBytes = valueAttributeFromParameterModel.AsBytes();
					result[offset + 1] = valueBytes[0];
					result[offset] = valueBytes[1];
				}
				else
				{
					result[offset + 1] = 0;
					result[offset] = 0;
				}
				offset += 2;
			}
			return result;
		}

		/// <summary>
		/// Acceptance means the first dialog result is anything but "0". Even then, the change is
		/// refused with a warning while the project's Synchronized state is "YES". When it is
		/// allowed and the firmware versions differ, the system device is flagged as changing
		/// between standard and expert mode.
		/// </summary>
		private bool ShowModifyTopologySafetyDialogBox(TopologyInformation projectTopologyInfo, TopologyInformation driveTopologyInfo)
		{
			bool result = false;
			object[] dialogResult = _systemDeviceInstance?.functionManager?.DisplayComplexDialogBoxNoBorder("ModifyTopologySafetyDialogBox", new object[2]
			{
				false,
				MsgStyle.DefaultStyle
			});
			if (dialogResult != null && dialogResult[0].ToString() != "0")
			{
				ParametersManager.Architecture.ParametersManagerBrick parametersManagerBrick = _systemDeviceInstance?.Kernel?.ElementsProvider?.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(_systemDeviceInstance.Kernel?.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
				if (parametersManagerBrick?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value") is ParametersManager.Valorizations.Attributes.IAttribute attribute && attribute.AsString().Equals("YES", StringComparison.InvariantCultureIgnoreCase))
				{
					_systemDeviceInstance.Kernel?.ServicesManager?.NotifyError(ErrorLevel.Warning, Resources.Error_UpdateTopology);
				}
				else
				{
					result = true;
					if (projectTopologyInfo.FirmwareVersion != driveTopologyInfo.FirmwareVersion && _systemDeviceInstance != null)
					{
						_systemDeviceInstance.ModeChangingBetweenStandardAndExpert = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the drive parameter model rather than the system device's extra-data model, and
		/// replaces the cached handler on each call.
		/// </summary>
		private void UpdateSchedulerCommandGroupParameters(string o1ctValue)
		{
			ParametersManager.Architecture.ParametersManagerBrick element = _systemDeviceInstance.Kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(_systemDeviceInstance.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
			_k2DtmUpdateSchedulerSlotCommandHandler = new K2DtmUpdateSchedulerSlotCommandHandler(element);
			_k2DtmUpdateSchedulerSlotCommandHandler.UpdateSchedulerCommandGroupParameters(o1ctValue);
		}
	}
}
