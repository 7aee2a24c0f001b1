/*
 * Keeps the drive's device name in step in three places: the drive object 6 read through
 * "ReadObjects", the eight PAN0–PAN7 words in the drive model's RAM configuration, and the project
 * DeviceName attribute in the extra-data model. The constructor looks up the DeviceName attribute
 * and subscribes to its changes, so every later value is copied to the SNMP system-name
 * parameters. It also copies the current value right away. Uploading a name from the drive writes
 * both the PAN words and the project name, and raises OnParameterChanged when either changed.
 */
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using RENLAVO.ProtMgr.Architecture;
using System.Collections.Generic;
using System;
using System.Text;
using System.Resources;
using System.Linq;
using System.Globalization;
using ParametersManager.Valorizations.Attributes;
using DriveTransportServices.DriveTransportTypes;

namespace ATVK2SystemServices.ServiceHelper
{
	public class DeviceNameDataHandler
	{
		private const string DeviceNameAtbPath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";

		private const string ParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

		private readonly SystemDeviceBrick _systemDeviceBrickInstance;

		private readonly IProtocolsManagerPort _protocolsManager;

		private ParametersManagerBrick _pmBrick;

		private IAttribute _deviceName;

		private IAttribute _currentOperationAttribute;

		/// <summary>
		/// Looked up lazily and cached once found; the lookup is retried on each access while it
		/// stays null.
		/// </summary>
		private ParametersManagerBrick ParametersManagerBrick
		{
			get
			{
				if (_pmBrick == null)
				{
					_pmBrick = _systemDeviceBrickInstance?.Kernel?.ElementsProvider?.GetElement(_systemDeviceBrickInstance?.Kernel?.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel") as ParametersManagerBrick;
				}
				return _pmBrick;
			}
		}

		public DeviceNameDataHandler(SystemDeviceBrick systemDeviceBrick)
		{
			_systemDeviceBrickInstance = systemDeviceBrick;
			_protocolsManager = ((DeviceBrick)_systemDeviceBrickInstance)?.ProtocolsManager;
			Initialize();
		}

		/// <summary>
		/// When the read fails, the default result has a null value and decoding throws, so an
		/// empty string is returned.
		/// </summary>
		public string GetDeviceNameFromDevice()
		{
			string result = string.Empty;
			try
			{
				ReadObjectResult readObjectResult = ReadDeviceNameFromDrive();
				result = Encoding.ASCII.GetString(readObjectResult.value);
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the name from eight two-byte PAN values, reversing each value's bytes before
		/// appending. Trim with a one-element default char array strips leading and trailing NUL
		/// characters from the padded name.
		/// </summary>
		public string GetDeviceNameFromModel()
		{
			string result = string.Empty;
			try
			{
				ParametersManager.Valorizations.Configurations.IConfiguration ramConfiguration = GetRamConfiguration();
				if (ramConfiguration != null)
				{
					List<byte> nameBytes = new List<byte>();
					for (int i = 0; i < 8; i++)
					{
						string paramId = $"PAN{i}";
						byte[] valueBytes = ramConfiguration.GetParameter(paramId).GetAttribute("Value").AsBytes();
						Array.Reverse(valueBytes);
						nameBytes.AddRange(valueBytes);
					}
					result = Encoding.ASCII.GetString(nameBytes.ToArray()).Trim(new char[1]);
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Does nothing and returns true while the current DTM operation is "Download", and also
		/// when the drive returns no value. PAN words are updated before the project name, so both
		/// updates always run. False means neither changed.
		/// </summary>
		public bool UpdateDeviceNameToModel()
		{
			bool result = true;
			try
			{
				if (!string.Equals(_currentOperationAttribute?.AsString(), "Download"))
				{
					ReadObjectResult readObjectResult = ReadDeviceNameFromDrive();
					if (readObjectResult.value != null)
					{
						bool panUpdated = UpdateDeviceToPanParameters(readObjectResult);
						string deviceName = Encoding.ASCII.GetString(readObjectResult.value);
						if (UpdateDeviceNameToEnvModel(deviceName) || panUpdated)
						{
							_systemDeviceBrickInstance?.Kernel?.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
						}
						else
						{
							result = false;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		public bool UpdateDeviceNameToEnvModel(string deviceName)
		{
			bool result = false;
			try
			{
				return _deviceName?.ChangeFrom(this, deviceName, true) ?? false;
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Only runs once the topology is initialized. The name is zero-padded to 16 bytes and
		/// split into eight words. The first byte of each pair becomes the high byte on a
		/// little-endian host, so "AB" gives 0x4142. True if any PAN parameter changed.
		/// </summary>
		private bool UpdateDeviceToPanParameters(ReadObjectResult deviceNameResult)
		{
			bool updated = false;
			if (_systemDeviceBrickInstance.IsTopologyInitialized)
			{
				ushort[] panValues = new ushort[8];
				byte[] nameBytes = new byte[16];
				Array.Copy(deviceNameResult.value, nameBytes, deviceNameResult.length);
				int byteIndex = 0;
				for (int i = 0; i < 8; i++)
				{
					byte[] wordBytes = new byte[2];
					for (int j = 1; j >= 0; j--)
					{
						wordBytes[j] = nameBytes[byteIndex];
						byteIndex++;
					}
					ushort panValue = BitConverter.ToUInt16(wordBytes, 0);
					panValues[i] = panValue;
					bool panChanged = UpdatePanIdToModel("PAN" + i.ToString(CultureInfo.InvariantCulture), panValue);
					updated |= panChanged;
				}
			}
			return updated;
		}

		/// <summary>
		/// Returns a default result (null value) unless exactly one result comes back.
		/// </summary>
		private ReadObjectResult ReadDeviceNameFromDrive()
		{
			ReadObjectResult result = default(ReadObjectResult);
			try
			{
				object[] args = new object[1]
				{
					(ushort)6
				};
				object[] response = _protocolsManager?.ExecuteCommunicationService("ReadObjects", args);
				if (response != null && response.Length >= 2 && response[0] is bool && response[1] is ReadObjectResult[])
				{
					ReadObjectResult[] results = (ReadObjectResult[])response[1];
					if (results != null && results.Length == 1)
					{
						return results[0];
					}
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		private bool UpdatePanIdToModel(string paramId, ushort paramValue)
		{
			ParametersManager.Valorizations.Configurations.IConfiguration ramConfiguration = GetRamConfiguration();
			bool result = false;
			ParametersManager.Valorizations.Parameters.IParameter parameter = ramConfiguration?.GetParameter(paramId);
			if (parameter?.GetAttribute("Value") != null)
			{
				result = parameter.GetAttribute("Value").ChangeFrom(this, paramValue, true);
			}
			return result;
		}

		/// <summary>
		/// Checks ContainsElement first so a missing drive parameter model yields null instead of a
		/// failed lookup.
		/// </summary>
		private ParametersManager.Valorizations.Configurations.IConfiguration GetRamConfiguration()
		{
			ParametersManager.Valorizations.Configurations.IConfiguration result = null;
			string elementId = _systemDeviceBrickInstance.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel";
			if (_systemDeviceBrickInstance.Kernel.ElementsProvider.ContainsElement(elementId))
			{
				result = _systemDeviceBrickInstance.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(elementId)?.GetModel("DeviceParameters").GetConfiguration("RAM");
			}
			return result;
		}

		/// <summary>
		/// Writes both SNMP and SNMPAdvanced system names, but the result reflects only the SNMP
		/// one.
		/// </summary>
		private bool UpdateSystemName(string deviceName)
		{
			IAttribute snmpAdvancedSystemName = ParametersManagerBrick?.GetElement("MDL#DeviceParameters|CFG#SNMPAdvanced|PRM#SystemName|ATB#Value") as IAttribute;
			IAttribute snmpSystemName = ParametersManagerBrick?.GetElement("MDL#DeviceParameters|CFG#SNMP|PRM#SystemName|ATB#Value") as IAttribute;
			snmpAdvancedSystemName?.ChangeFrom(this, deviceName, true);
			if (snmpSystemName == null)
			{
				return false;
			}
			return snmpSystemName.ChangeFrom(this, deviceName, true);
		}

		private void _deviceName_ValueChanged(object sender, IAttribute attribute)
		{
			UpdateSystemName(attribute?.AsString());
		}

		private void Initialize()
		{
			_deviceName = ((DeviceBrick)_systemDeviceBrickInstance)?.extraDataParametersManager?.GetElement("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName") as IAttribute;
			_currentOperationAttribute = ((DeviceBrick)_systemDeviceBrickInstance)?.extraDataParametersManager?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation") as IAttribute;
			if (_deviceName != null)
			{
				_deviceName.ValueChanged += _deviceName_ValueChanged;
				UpdateSystemName(_deviceName.AsString());
			}
		}
	}
}
