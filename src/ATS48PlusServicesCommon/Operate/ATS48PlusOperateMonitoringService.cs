using ATS48PlusServicesCommon.Utilities;
using Operate.MonitoringServices;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Configurations;
using DriveTransportServices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ParametersManager.Valorizations.Attributes;

namespace ATS48PlusServicesCommon.Operate
{

	/// <summary>
	/// Monitoring service
	/// </summary>
	public class ATS48PlusOperateMonitoringService : OperateMonitoringService
	{
		#region Private Members

		/// <summary>
		/// Parent device brick
		/// </summary>
		private readonly IDeviceBrick systemDeviceBrick;

		/// <summary>
		/// Parameters manager of the device
		/// </summary>
		private readonly IParametersManagerPort devicePm;

		/// <summary>
		/// Default model where the parameters are slotted
		/// </summary>
		private readonly IModel deviceModel;

		/// <summary>
		/// Protocols manager of the device
		/// </summary>
		private readonly IProtocolsManagerPort protocolsManager;

		/// <summary>
		/// current device
		/// </summary>
		private readonly IDeviceBrick currentDevice;

		/// <summary>
		/// indicates if connection is needed for protocol managers used
		/// </summary>
		private bool needConnection;

		/// <summary>
		/// Update group used for reading the monitoring parameters
		/// </summary>
		private UpdateGroup updateGroup;

		/// <summary>
		/// Object to handle synchronous multithreading
		/// </summary>
		private readonly object mutex;

		/// <summary>
		/// Group of parameters to be uploaded
		/// </summary>
		private IGroup currentMonitoringGroup;

		/// <summary>
		/// Dictionary contains IO ids
		/// </summary>
		private IDictionary<string, int> ioMappingId = new Dictionary<string, int>();

		/// <summary>
		/// Mapping of all the parameters related the IO.
		/// </summary>
		private IDictionary<int, OperateIO> operateIoMapping = new Dictionary<int, OperateIO>();

		/// <summary>
		/// Dictionary that maps IO to their active level configuration (High/Low).
		/// </summary>
		private IDictionary<string, IOActiveLevel> ioActiveLevelMap = new Dictionary<string, IOActiveLevel>();

		/// <summary>
		/// MBU address of OL1R, used to determine DO actual relay state independent of LI mode.
		/// Resolved at BeforeRun. 0 means the parameter could not be found; falls back to LI-only path.
		/// </summary>
		private short ol1rAddress;
		#endregion

		/// <summary>
		/// Constant index for status
		/// </summary>
		private const ushort StatusIndex = 0;

		/// <summary>
		/// Constant index for result
		/// </summary>
		private const ushort ResultIndex = 1;

		/// <summary>
		/// Constant object response length
		/// </summary>
		private const ushort ObjectResLength = 2;

		/// <summary>
		/// Constant read object result length
		/// </summary>
		private const ushort ObjectReadObjectResLength = 1;

		/// <summary>
		/// Constants used to read the transport objects.
		/// </summary>
		private const short OidDoStatus = 561;
		/// <summary>
		/// Object ids passed to the ReadObjects service; UpdateDoStatusInModel is chosen only for
		/// these two ids, every other DIO id goes to UpdateDioRelayInModel.
		/// </summary>
		private const short OidRelayStatus = 577;
		private const string ReadObjectsActionId = "ReadObjects";

		/// <summary>
		/// Service used both for single reads by address and for batched reads of up to 7
		/// addresses.
		/// </summary>
		private const string ReadParamsNonConsService = "ReadParamsNonCons";

		/// <summary>
		/// All model lookups go through the RAM configuration of the DeviceParameters model.
		/// </summary>
		private const string RamConfigurationName = "RAM";

		//LI Status Look Up Constants
		private const string LiStatusHigh = "High";
		/// <summary>
		/// Low inverts the reported state in UpdateDioRelayInModel;
		/// GetAssociatedParameterBasedOnLiType returns null for any value other than these three.
		/// </summary>
		private const string LiStatusLow = "Low";
		private const string LiStatusDefault = "Default";

		#region Constructor
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="serviceOwner">The owner of the service.</param>
		public ATS48PlusOperateMonitoringService(IDeviceBrick serviceOwner) : base(serviceOwner)
		{
			// Any of these may end up null when the owner is null; the later methods dereference
			// deviceModel and systemDeviceBrick without a check in several places.
			currentDevice = serviceOwner;
			systemDeviceBrick = currentDevice?.ParentDevice;
			devicePm = currentDevice?.ParametersManager;
			protocolsManager = currentDevice?.ProtocolsManager;
			needConnection = false;
			mutex = new object();

			deviceModel = devicePm?.GetModel("DeviceParameters");

			// Period of one monitoring step, passed to the base service.
			ChangeWaitTime(1000);

			//Populate the mapping dictionary with the parameters related to Outputs
			PopulateIoMappingDictionary();

			//Populate the dictionary of IO's
			PopulateIoActiveLevelDict();
		}
		#endregion

		/// <summary>
		/// Prepares the IO mapping and the addresses before running the service
		/// </summary>
		/// <param name="arguments">Additional parameters</param>
		/// <returns>true if the preparation succeeded</returns>
		public override bool BeforeRun(params object[] arguments)
		{
			// Stays false if any step throws, so a failed group lookup or address read reports the
			// preparation as failed.
			bool result = false;
			try
			{
				//Map the IO parameters of the assignment group
				PopulateIoParametersDictionary("MyDashboard_IOAssignment");

				// Must run before the first step: ReadIoActiveLevelValues only reads entries whose
				// address is non-zero, and addresses are set only here.
				ReadIoActiveLevelParamAddress();

				// Zero when OL1R is missing or its mbAddress is not a UInt16 attribute; the DO
				// path then keeps the state from the object bytes.
				ol1rAddress = ReadParamMbuAddress("OL1R");

				// Forces UploadParameters to call Connect on the next step.
				needConnection = true;
				result = true;
			}
			catch(Exception)
			{
			}

			return result;
		}

		/// <summary>
		/// Releases the update group and the IO mapping after running the service
		/// </summary>
		/// <param name="interrupted">Indicates if the service was interrupted</param>
		/// <param name="arguments">Additional parameters</param>
		/// <returns>An empty result</returns>
		public override object[] AfterRun(bool interrupted, params object[] arguments)
		{
			// updateGroup is null when no step ran; the exception is swallowed and the mapping is
			// then not cleared.
			try
			{
				lock(mutex)
				{
					updateGroup.ClearAllParams();
					updateGroup.Disconnect();
				}

				// Cleared so the next BeforeRun rebuilds it; PopulateIoParametersDictionary skips
				// ids already present.
				operateIoMapping.Clear();
			}
			catch(Exception)
			{
			}

			return new object[0];
		}

		/// <summary>
		/// DoOneStep Operate view Monitoring
		/// </summary>
		protected override void DoOneStep()
		{
			try
			{
				// Order matters: active levels must be read before the DO and relay objects so
				// UpdateDoStatusInModel applies this step's levels.
				UploadParameters();

				// Read IO active levels (High/Low) for DIO parameters
				ReadIoActiveLevelValues();

				//Reading DIO_CSL_STATUS
				ReadDioRelayStatus(545, "CSL", LiStatusHigh);
				//Reading DIO_CSL_STATUS_LO
				ReadDioRelayStatus(553, "CSL", LiStatusLow);
				//Reading DIO_CSA_STATUS
				ReadAnalogIoStatus(513, "CSA");

				//Reading relay status
				ReadDioRelayStatus(OidRelayStatus, "PSL", LiStatusDefault);
				//Reading DO status
				ReadDioRelayStatus(OidDoStatus, "PSL", LiStatusDefault);
				//Reading DIO_PSA_STATUS
				ReadAnalogIoStatus(529, "PSA");

			}
			catch(Exception)
			{
			}

		}

		/// <summary>
		/// Return the list of parameters includes in the Monitoring group. 
		/// This method is used to populate the parameters list to upload.
		/// </summary>
		/// <returns>the list of parameters to upload.</returns>
		protected override IList<IParameter> GetUploadParameters()
		{
			// Null when the group is missing or the lookup throws; UploadParameters then skips the
			// upload.
			IList<IParameter> upParameters = null;
			try
			{
				currentMonitoringGroup = devicePm?.GetElement("MDL#DeviceParameters|GRP#OperateMonitoringCurrentParameters") as IGroup;
				upParameters = currentMonitoringGroup?.GetParameters();
			}
			catch(Exception)
			{
			}

			return upParameters;
		}

		/// <summary>
		/// Fill list of ID parameters to be mapped
		/// </summary>
		private void PopulateIoMappingDictionary()
		{
			// Key is the parameter id in the assignment group; value is the id byte the device
			// puts in front of each IO entry in the object data.
			ioMappingId.Add("L1A", 30);
			ioMappingId.Add("L2A", 31);
			ioMappingId.Add("L3A", 32);
			ioMappingId.Add("L4A", 33);
			ioMappingId.Add("AI1A", 0);
			ioMappingId.Add("AO1", 15);
			ioMappingId.Add("R1", 70);
			ioMappingId.Add("R2", 71);
			ioMappingId.Add("R3", 72);
			ioMappingId.Add("DO1", 20);
			ioMappingId.Add("DO2", 21);
		}

		/// <summary>
		/// Populates the dictionary of IO's. It is used for reading the activeLevel.
		/// </summary>
		private void PopulateIoActiveLevelDict()
		{
			// Each entry names the parameter holding the active level of the line; the level
			// starts as true until a successful read replaces it.
			ioActiveLevelMap.Add("R1", new IOActiveLevel("R1S", true));
			ioActiveLevelMap.Add("R2", new IOActiveLevel("R2S", true));
			ioActiveLevelMap.Add("R3", new IOActiveLevel("R3S", true));
			ioActiveLevelMap.Add("DO1", new IOActiveLevel("DO1S", true));
			ioActiveLevelMap.Add("DO2", new IOActiveLevel("DO2S", true));
		}

		/// <summary>
		/// Call ReadParam service to upload monitoring group parameters
		/// </summary>
		private void UploadParameters()
		{
			// Shared with AfterRun so the group is not cleared or disconnected while a step is
			// using it.
			lock(mutex)
			{
				if(updateGroup == null)
				{
					updateGroup = new UpdateReadGroup(protocolsManager, currentDevice);
				}
				else
				{
					updateGroup.ClearAllParams();
				}

				var parameterList = GetUploadParameters();
				// The enumerator is handed to Fill, which presumably consumes several parameters
				// per pass; the loop ends when MoveNext returns false.
				var paramEnumerator = parameterList?.GetEnumerator();
				while(paramEnumerator != null && paramEnumerator.MoveNext())
				{
					// The ClearAllParams before the loop does not cover later passes, so each
					// batch starts empty.
					updateGroup.ClearAllParams();
					updateGroup.Fill(paramEnumerator);

					// For the first call, need to connect
					if(needConnection)
					{
						updateGroup.Connect();
						needConnection = false;
					}

					// Any other non-Ok result is dropped for this step; only NeedReConnect changes
					// state, making the next pass or step reconnect.
					RefreshResult res = updateGroup.PerformOnUpdateStep();
					if(res != RefreshResult.Ok)
					{
						if(res == RefreshResult.NeedReConnect)
						{
							needConnection = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Clear contents of value field present in the StringBuilder
		/// </summary>
		/// <param name="value">String builder variable</param>
		private void Clear(StringBuilder value)
		{
			// Capacity is also reset, releasing the buffer rather than keeping it for the next IO.
			value.Length = 0;
			value.Capacity = 0;
		}

		/// <summary>
		/// Retrieves and updates DIO (Digital Input/Output) relay status in panel.
		/// </summary>
		/// <param name="objectId">The identifier of the relay object to retrieve status for.</param>
		/// <param name="enumerationCode">The enumeration code associated with the relay status.</param>
		/// <param name="typeOfLi"> Type of LI</param>

		private void ReadDioRelayStatus(short objectId, string enumerationCode, string typeOfLi)
		{
			var res = ExecuteCommunicationService(objectId, ReadObjectsActionId);

			// Response is expected as [status bool, result array]; a null response from a timeout
			// fails the pattern and the step is skipped.
			if(res is { Length: ObjectResLength} && (bool)res[StatusIndex])
			{
				var results = (DriveTransportTypes.ReadObjectResult[])res[ResultIndex];
				if(results != null && results.Length == ObjectReadObjectResLength)
				{
					var transportData = results[0].value;

					if(objectId == OidDoStatus || objectId == OidRelayStatus)
					{
						//Handle DO and relay status
						UpdateDoStatusInModel(objectId, transportData, enumerationCode, typeOfLi);

					}
					else
					{
						UpdateDioRelayInModel(transportData, enumerationCode, typeOfLi);
					}
				}
			}
		}

		/// <summary>
		/// Retrieves and updates analog IO status in panel.
		/// </summary>
		/// <param name="objectId">The identifier of the analog object to retrieve status for.</param>
		/// <param name="enumerationCode">The enumeration code associated with the analog status.</param>

		private void ReadAnalogIoStatus(short objectId, string enumerationCode)
		{
			var res = ExecuteCommunicationService(objectId, ReadObjectsActionId);

			if(res is { Length: ObjectResLength } && (bool)res[StatusIndex])
			{
				var results = (DriveTransportTypes.ReadObjectResult[])res[ResultIndex];
				if(results != null && results.Length == ObjectReadObjectResLength)
				{
					var transportData = results[0].value;
					UpdateAnalogIoInModel(transportData, enumerationCode);
				}
			}
		}

		/// <summary>
		///Read a parameter value from device with the mbu address
		/// </summary>
		/// <param name="paramAddress">address of the parameter to read</param>
		/// <param name="value">parameter value</param>
		/// <returns>true if ReadParam is achieved</returns>
		private bool ReadParameter(short paramAddress, out uint value)
		{
			// On any failure value stays 0 and the caller must rely on the return value.
			bool ret = false;

			value = (uint)0;

			// The short address is sent as the service's only argument.
			var res = ExecuteCommunicationService(paramAddress, ReadParamsNonConsService);

			if((res?.Length == ObjectResLength) && (bool)res[StatusIndex])
			{
				DriveTransportTypes.ReadParamResult[] res1 = (DriveTransportTypes.ReadParamResult[])res[ResultIndex];
				if(res1 != null && res1.Length == 1)
				{
					value = res1[0].value;
					ret = true;
				}
			}

			return ret;
		}

		/// <summary>
		/// Call a communication service to read a transport data.
		/// Special treatment for the response is made in there.
		/// </summary>
		/// <param name="objectId">The identifier of service.</param>
		/// <param name="serviceId"> parameter to process</param>
		/// <returns>the read transport result.</returns>
		private object[] ExecuteCommunicationService(short objectId, string serviceId)
		{
			// Returns null while the protocols manager is missing or in timeout, so callers skip
			// their update for this step.
			if(systemDeviceBrick.ProtocolsManager == null ||
			   systemDeviceBrick.ProtocolsManager.IsInTimeout())
			{
				return null;
			}

			return systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(
				serviceId, new object[] { objectId });
		}

		/// <summary>
		/// Special treatment for the response is made in there.
		/// </summary>
		/// <param name="res">The response of the individual param</param>
		/// <returns>read transport result</returns>
		private byte[] ReadDriveTransportObject(object[] res)
		{

			// Assumes res is non-null and has a result slot; any invalid result count gives null.
			var results = (DriveTransportTypes.ReadObjectResult[])res[ResultIndex];
			if(results == null || results.Length != ObjectReadObjectResLength)
			{
				return null;
			}

			return results[0].value;
		}

		/// <summary>
		/// Handles the update of DI/DO status in the primary model
		/// </summary>
		/// <param name="dIOBytes">DO status</param>
		/// <param name="enumerationCode">The enumeration code associated with the relay status.</param>
		private void UpdateDioRelayInModel(byte[] dIOBytes, string enumerationCode, string typeOfLi)
		{
			// Byte layout per IO: id byte, count N, N big-endian 16-bit codes, then one state
			// byte. First byte of the array is the number of IOs.
			var numberOfOutputs = dIOBytes[0];

			var position = 0;
			var positionInByteArray = 0;
			var valueInt = 0;

			string enumValue = string.Empty;
			string codeValue = string.Empty;
			var outputSelection = new StringBuilder();

			position += 1;

			//Looping all the Outputs id
			for (var idx = 0; idx < numberOfOutputs; idx++)
			{
				var entryStart = position;
				// Find the associated parameter
				var ioParameter = GetAssociatedParameterBasedOnLiType(dIOBytes[position], typeOfLi);

				// An unmapped id is stepped over below, using its assignment count.
				if ((ioParameter != null) && (!string.IsNullOrEmpty(ioParameter.ID)))
				{
					var param = deviceModel.GetConfiguration(RamConfigurationName).GetParameter(ioParameter.ID);

					if (param != null)
					{
						// Get all the attributes we need to update
						var enumProperty = param.GetAttribute("Value") as IEnumerableAttribute;
						var outputProperty = param.GetAttribute("AssignedValues");
						var activatedProperty = param.GetAttribute("Activated");

						// Skip to next position after the object id
						position++;

						// Get the number of selections
						var numberOfOccurrences = dIOBytes[position];
						position++;

						//Loop through all the occurrences of the selections
						for (var ioCount = 0; ioCount < numberOfOccurrences; ioCount++)
						{
							//Get the value from the byte array
							var buffer = new byte[] { dIOBytes[position + positionInByteArray + 1], dIOBytes[position + positionInByteArray + 0] };
							// Bytes are swapped before ToInt16 so the big-endian value is read on
							// a little-endian host: bytes 0x01 0x2C give 300.
							valueInt = BitConverter.ToInt16(buffer, 0);

							switch (enumerationCode)
							{
								case "CSL":
									//Get the corresponding code for CSL
									codeValue = GetCSLCode(valueInt).ToString();
									break;

								case "PSL":
									//Get the corresponding code for PSL
									codeValue = GetPSLCode(valueInt).ToString();
									break;
							}

							if (enumProperty != null)
							{
								enumValue = enumProperty.GetDisplayedValueFromCode(codeValue);
							}

							// With several codes each one ends with " | ", including the last,
							// e.g. "A(1) | B(2) | ".
							if (numberOfOccurrences > 1)
							{
								outputSelection.Append(enumValue + "(" + codeValue + ") | ");
							}
							else
							{
								outputSelection.Append(enumValue + "(" + codeValue + ")");
							}

							positionInByteArray += 2;
						}

						positionInByteArray = 0;

						//Sets AssignedValues attribute of Parameter Model
						outputProperty?.ChangeFrom(this, outputSelection);
						Clear(outputSelection);

						//Update the IO selection
						position = position + (2 * numberOfOccurrences);

						//Getting IO Status
						bool status = Convert.ToBoolean(dIOBytes[position]);
						// Any non-zero state byte is active; the Low variant reports the inverted
						// level.
						if (string.Equals(typeOfLi, LiStatusLow))
						{
							//Low type: the status is inverted
							status = !status;
						}

						//Sets the Activated attribute of the parameter model
						activatedProperty?.ChangeFrom(this, status);

						// skip the status
						position++;

					}
				}

				if (position == entryStart)
				{
					position = entryStart + 3 + 2 * dIOBytes[entryStart + 1];
				}
			}
		}

		/// <summary>
		/// Handles the update of AI/AO status in the primary model
		/// </summary>
		/// <param name="analogBytes">Analog status</param>
		/// <param name="enumerationCode">The enumeration code associated with the analog status.</param>
		private void UpdateAnalogIoInModel(byte[] analogBytes, string enumerationCode)
		{
			// Same layout as the digital objects up to the codes, followed by the value block only
			// when the parameter has an AnalogValue attribute.
			var numberOfOutputs = analogBytes[0];
			var position = 0;
			var positionInByteArray = 0;
			var valueInt = 0;

			string enumValue = string.Empty;
			string codeValue = string.Empty;
			var outputSelection = new StringBuilder();
			var analogValue = new StringBuilder();

			position += 1;

			//Looping all the Outputs id
			for (var idx = 0; idx < numberOfOutputs; idx++)
			{
				var entryStart = position;
				// Find the associated parameter
				if (operateIoMapping.TryGetValue((int)analogBytes[position], out var operateIo))
				{

					var ioParameter = operateIo;
					if ((ioParameter != null) && (!string.IsNullOrEmpty(ioParameter.ID)))
					{
						var param = deviceModel?.GetConfiguration(RamConfigurationName).GetParameter(ioParameter.ID);

						if (param != null)
						{
							// Get all the attributes we need to update
							var enumProperty = param.GetAttribute("Value") as IEnumerableAttribute;
							var outputProperty = param.GetAttribute("AssignedValues");
							var analogValueProperty = param.GetAttribute("AnalogValue");

							// Skip to next position after the object id
							position++;

							// Get the number of selections
							var numberOfOccurrences = analogBytes[position];
							position++;

							//Loop through all the occurrences of the selections
							for (var ioCount = 0; ioCount < numberOfOccurrences; ioCount++)
							{
								//Get the value from the byte array
								var buffer = new byte[] { analogBytes[position + positionInByteArray + 1], analogBytes[position + positionInByteArray + 0] };
								valueInt = BitConverter.ToInt16(buffer, 0);

								switch (enumerationCode)
								{
									case "CSA":
										//Get the corresponding code for CSA
										codeValue = GetCSACode(valueInt).ToString();
										break;

									case "PSA":
										//Get the corresponding code for PSA
										codeValue = GetPSACode(valueInt).ToString();
										break;
								}


								if (enumProperty != null)
								{
									enumValue = enumProperty.GetDisplayedValueFromCode(codeValue);
								}

								if (numberOfOccurrences > 1)
								{
									outputSelection.Append(enumValue + "(" + codeValue + ") | ");
								}
								else
								{
									outputSelection.Append(enumValue + "(" + codeValue + ")");
								}

								positionInByteArray += 2;
							}

							positionInByteArray = 0;

							//Sets the AssignedValues attribute of the Parameter Model
							outputProperty?.ChangeFrom(this, outputSelection);
							Clear(outputSelection);

							//Update the IO selection
							position = position + (2 * numberOfOccurrences);

							//Getting analog value
							if (analogValueProperty != null)
							{
								// Analog block: 2-byte big-endian raw value, sign flag byte,
								// decimal count byte, unit length byte, then that many ASCII unit
								// characters.
								var analogBuffer = new byte[] { analogBytes[position + 1], analogBytes[position + 0] };
								var analogValueInt = BitConverter.ToUInt16(analogBuffer, 0);
								//Skipping the two bytes
								position += 2;

								bool isSigned = Convert.ToBoolean(analogBytes[position]);
								//Skipping the byte for Sign mask
								position++;

								var integerOffset = analogBytes[position];
								double analogIOValue;

								if (isSigned)
								{
									// Reinterprets the 16 bits as signed: raw 0xFFF6 with the flag
									// set gives -10, not 65526.
									int signedAnalogValue = (short)analogValueInt;
									analogIOValue = ConvertToDouble(signedAnalogValue, integerOffset);
								}
								else
								{
									analogIOValue = ConvertToDouble(analogValueInt, integerOffset);
								}

								//Skipping the byte for integer offset
								position++;
								var numberOfSubBytes = analogBytes[position];
								//Skipping the byte for unit length
								position++;
								for (var charCount = 0; charCount < numberOfSubBytes; charCount++)
								{
									var ascii = Convert.ToChar(analogBytes[position + charCount]);
									analogValue.Append(ascii);
								}

								// Invariant culture keeps a dot decimal: raw 1234 with 2 decimals
								// and unit "A" gives "12.34A".
								var analogIoWithUnits = analogIOValue.ToString(CultureInfo.InvariantCulture) + analogValue;

								Clear(analogValue);

								//Sets the AnalogValue attribute of the Parameter Model
								analogValueProperty.ChangeFrom(this, analogIoWithUnits);

								// If AnalogValue is absent the block is not skipped, so later IOs
								// in the same object are read from the wrong offset.
								position += numberOfSubBytes;
							}
						}
					}
				}

				if (position == entryStart)
				{
					var codesEnd = entryStart + 2 + 2 * analogBytes[entryStart + 1];
					position = codesEnd + 5 + analogBytes[codesEnd + 4];
				}
			}
		}

		/// <summary>
		/// Updates the model with the assignments and the actual state of the DO and relay lines.
		/// The actual DO state is taken from OL1R when it could be read, and the active level
		/// of the line is applied.
		/// </summary>
		/// <param name="objectId">objectId to determine if we read DO Status or Relay Status.</param>
		/// <param name="dIoBytes">dIoBytes that contains the DO or Relay status</param>
		/// <param name="enumerationCode">The enumeration code associated with the relay status.</param>
		/// <param name="typeOfLi"> Type of LI (Default, Low, High)</param>
		private void UpdateDoStatusInModel(short objectId, byte[] dIoBytes, string enumerationCode, string typeOfLi)
		{
			var numberOfOutputs = dIoBytes[0];

			var position = 0;
			var positionInByteArray = 0;
			var valueInt = 0;

			string enumValue = string.Empty;
			string pslCodeValue = "";
			var actualState = false;
			bool actualStateResolved = false;
			uint resolvedLogicStates = 0;

			// OL1R is read once per call and only for the DO object; relay objects always use the
			// state byte.
			if (objectId == OidDoStatus && ol1rAddress != 0)
			{
				actualStateResolved = ReadParameter(ol1rAddress, out resolvedLogicStates);
			}

			var outputSelection = new StringBuilder();

			position += 1;

			//Looping all the Outputs id
			for(var idx = 0; idx < numberOfOutputs; idx++)
			{
				var entryStart = position;
				// Find the associated parameter
				var ioParameter = GetAssociatedParameterBasedOnLiType(dIoBytes[position], typeOfLi);

				if((ioParameter != null) && (!string.IsNullOrEmpty(ioParameter.ID)))
				{
					var param = deviceModel.GetConfiguration(RamConfigurationName).GetParameter(ioParameter.ID);

					if(param != null)
					{
						// Get all the attributes we need to update
						var enumProperty = param.GetAttribute("Value") as IEnumerableAttribute;
						var outputProperty = param.GetAttribute("AssignedValues");
						var activatedProperty = param.GetAttribute("Activated");

						// Skip to next position after the object id
						position++;

						// Get the number of selections
						var numberOfOccurrences = dIoBytes[position];
						position++;

						//Loop through all the occurrences of the selections
						for(var ioCount = 0; ioCount < numberOfOccurrences; ioCount++)
						{
							//Get the value from the byte array
							var buffer = new byte[] {dIoBytes[position + positionInByteArray + 1], dIoBytes[position + positionInByteArray + 0]};
							valueInt = BitConverter.ToInt16(buffer, 0);

							//Get the corresponding code for PSL
							pslCodeValue = GetPSLCode(valueInt).ToString();

							if(enumProperty != null)
							{
								enumValue = enumProperty.GetDisplayedValueFromCode(pslCodeValue);
							}

							if(numberOfOccurrences > 1)
							{
								outputSelection.Append(enumValue + "(" + pslCodeValue + ") | ");
							}
							else
							{
								outputSelection.Append(enumValue + "(" + pslCodeValue + ")");
							}

							positionInByteArray += 2;
						}

						positionInByteArray = 0;

						//Sets the AssignedValues attribute of the Parameter Model
						outputProperty?.ChangeFrom(this, outputSelection);
						Clear(outputSelection);

						//Update the IO selection
						position = position + (2 * numberOfOccurrences);

						// Default taken from the object data; overridden for DO1 and DO2 when OL1R
						// was read.
						actualState = Convert.ToBoolean(dIoBytes[position]);
						if(ioActiveLevelMap.ContainsKey(ioParameter.ID))
						{
							if(actualStateResolved)
							{
								switch(ioParameter.ID)
								{
									// DO1 is bit 8 and DO2 bit 9 of OL1R: the value 0x0300 sets
									// both lines.
									case "DO1": actualState = ((resolvedLogicStates >> 8) & 1u) == 1u; break;
									case "DO2": actualState = ((resolvedLogicStates >> 9) & 1u) == 1u; break;
								}
							}
							// The state is compared with the active level read this step, so a
							// true level keeps the raw state and false inverts it.
							actualState = ioActiveLevelMap[ioParameter.ID].ActiveLevel == actualState;
						}

						//Sets the Activated attribute of the parameter model
						activatedProperty?.ChangeFrom(this, actualState);
						position++;

					}
				}

				if (position == entryStart)
				{
					position = entryStart + 3 + 2 * dIoBytes[entryStart + 1];
				}
			}
		}

		/// <summary>
		/// Convert the Integer to double
		/// </summary>
		/// <param name="value">value to be converted</param>
		/// <param name="position">position where the decimal should be placed</param>
		/// <returns>converted value</returns>
		private double ConvertToDouble(int value, byte position)
		{
			double ret;
			switch(position)
			{
				case 1:
					// The byte is the number of decimal places: 1234 with 1 gives 123.4; values
					// other than 1 to 3 leave the value unscaled.
					ret = value / 10.0;
					break;
				case 2:
					ret = value / 100.0;
					break;
				case 3:
					ret = value / 1000.0;
					break;
				default:
					ret = value;
					break;
			}
			return ret;
		}

		/// <summary>
		/// Convert the Integer to double
		/// </summary>
		/// <param name="value">value to be converted</param>
		/// <param name="position">position where the decimal should be placed</param>
		/// <returns>converted value</returns>
		private double ConvertToDouble(ushort value, byte position)
		{
			double ret;
			switch(position)
			{
				case 1:
					ret = value / 10.0;
					break;
				case 2:
					ret = value / 100.0;
					break;
				case 3:
					ret = value / 1000.0;
					break;
				default:
					ret = value;
					break;
			}
			return ret;
		}

		/// <summary>
		/// Read address of IO's IOLevel parameters and saves the address in its dictionary entry 
		/// </summary>
		private void ReadIoActiveLevelParamAddress()
		{
			var configuration = deviceModel.GetConfiguration(RamConfigurationName);
			if(configuration != null)
			{
				foreach(var ioActiveLevel in ioActiveLevelMap)
				{
					var parameterMBAddress = configuration.GetParameter(ioActiveLevel.Value.ID)?.GetAttribute("mbAddress");

					// Address is kept at 0 when the attribute is missing or not a valid Int16;
					// such entries are left out of later reads.
					if((parameterMBAddress != null) && (Int16.TryParse(parameterMBAddress.AsDisplayedValue(), out var address)))
					{
						ioActiveLevel.Value.Address = address;
					}
				}
			}
		}

		/// <summary>
		/// Read the active level of IO's from device using ReadParams service.
		/// </summary>
		/// <returns>True if the API call was successful</returns>
		private bool ReadIoActiveLevelValues()
		{
			var addresses = new List<short>();
			var success = false;

			foreach(var ioActiveLevel in ioActiveLevelMap)
			{
				// Addresses are collected in dictionary order; the second loop walks the same
				// order so index lines up with each result.
				if(ioActiveLevel.Value.Address != 0)
				{
					addresses.Add(ioActiveLevel.Value.Address);
				}
			}

			var readParamResult = ReadNonConsParameters(addresses);

			if((readParamResult != null) && (readParamResult.Length > 0))
			{
				var index = 0;
				foreach(var ioActiveLevel in ioActiveLevelMap)
				{
					if(ioActiveLevel.Value.Address != 0)
					{
						// A batch that failed leaves its slots as default structs; only RW_OK
						// entries change the level.
						if(readParamResult[index].result == DriveTransportTypes.eReadWriteParam.RW_OK)
						{
							// 0 = low active (true), non-0 = high active (false)
							ioActiveLevel.Value.ActiveLevel = readParamResult[index].value == 0;
						}
						index++;
					}
				}
				success = true;
			}

			return success;
		}

		/// <summary>
		/// Read a param MBU Address.
		/// </summary>
		/// <param name="paramId">id of parameter to read </param>
		/// <returns>The mbAddress of the param. 0 if the parameter is not found</returns>
		private short ReadParamMbuAddress(string paramId)
		{
			short mbAddress = 0;
			if(deviceModel.GetConfiguration(RamConfigurationName)?.GetParameter(paramId)?.GetAttribute("mbAddress") is UInt16Attribute param)
			{
				// The unsigned address is cast to short; values above 32767 become negative.
				mbAddress = (short)param.Value;
			}
			return mbAddress;
		}

		#region Conversion Methods

		/// <summary>
		/// Casts a CSL code to a CslParameterValues enum value.
		/// </summary>
		/// <param name="cslCode">The integer code representing the CSL parameter.</param>
		/// <returns>The corresponding CslParameterValues enum value.</returns>
		private Ats48PlusParameterEnums.CslParameterValues GetCSLCode(int cslCode)
		{
			return (Ats48PlusParameterEnums.CslParameterValues)cslCode;
		}

		/// <summary>
		/// Casts a PSL code to a PslParameterValues enum value.
		/// </summary>
		/// <param name="pslCode">The integer code representing the PSL parameter.</param>
		/// <returns>The corresponding PslParameterValues enum value.</returns>
		private Ats48PlusParameterEnums.PslParameterValues GetPSLCode(int pslCode)
		{
			return (Ats48PlusParameterEnums.PslParameterValues)pslCode;
		}

		/// <summary>
		/// Casts a CSA code to a CsaParameterValues enum value.
		/// </summary>
		/// <param name="csaCode">The integer code representing the CSA parameter.</param>
		/// <returns>The corresponding CsaParameterValues enum value.</returns>
		private Ats48PlusParameterEnums.CsaParameterValues GetCSACode(int csaCode)
		{
			return (Ats48PlusParameterEnums.CsaParameterValues)csaCode;
		}

		/// <summary>
		/// Casts a PSA code to a PsaParameterValues enum value.
		/// </summary>
		/// <param name="psaCode">The integer code representing the PSA parameter.</param>
		/// <returns>The corresponding PsaParameterValues enum value.</returns>
		private Ats48PlusParameterEnums.PsaParameterValues GetPSACode(int psaCode)
		{
			return (Ats48PlusParameterEnums.PsaParameterValues)psaCode;
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Gets the associated operate IO parameter based on the provided byte value and LI (Local Input) type.
		/// </summary>
		/// <param name="byteValue">The byte value representing the parameter type.</param>
		/// <param name="typeOfLi">The LI type, can be high, low or default.</param>
		/// <returns>The associated operate IO parameter if found, otherwise null.</returns>
		private OperateIO GetAssociatedParameterBasedOnLiType(byte byteValue, string typeOfLi)
		{
			OperateIO operateIoParameter = null;

			// Only handle these LI types
			if (string.Equals(typeOfLi, LiStatusLow) || string.Equals(typeOfLi, LiStatusHigh) || string.Equals(typeOfLi, LiStatusDefault))
			{
				//Using the dictionary created for mapping outputs
				operateIoMapping.TryGetValue((int)byteValue, out operateIoParameter);
			}

			return operateIoParameter;
		}

		/// <summary>
		/// Reads non-consistent parameters from an external device.
		/// </summary>
		/// <param name="addresses">The list of parameter addresses to read.</param>
		/// <returns>An array of <see cref="DriveTransportTypes.ReadParamResult"/> containing the result of each parameter read operation.</returns>
		private DriveTransportTypes.ReadParamResult[] ReadNonConsParameters(List<short> addresses)
		{
			DriveTransportTypes.ReadParamResult[] readParamResult = null;

			if(addresses.Count > 0)
			{
				// have to limit to 7 params per request since the pm only handles that number
				object[] res = null;

				int i = 0;
				int previousIndex = 0;
				readParamResult = new DriveTransportTypes.ReadParamResult[addresses.Count];

				do
				{
					int count = 0;
					List<short> readParamAddress = new List<short>();

					// The inner loop takes at most 7 addresses per request; for 16 addresses that
					// is requests of 7, 7 and 2.
					do
					{
						readParamAddress.Add(addresses[i]);
						i++;
						count++;
					} while((count < 7) && (i < addresses.Count));

					object[] tmpArray;
					tmpArray = Array.ConvertAll(readParamAddress.ToArray(), (obj) => (object)obj);

					if(systemDeviceBrick.ProtocolsManager != null && !systemDeviceBrick.ProtocolsManager.IsInTimeout())
					{
						res = systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService(ReadParamsNonConsService, tmpArray);
					}

					if((res != null) && (res.Length == ObjectResLength))
					{
						bool status;
						if(res[StatusIndex] is bool)
						{
							status = (bool)res[StatusIndex];
							if(status)
							{
								DriveTransportTypes.ReadParamResult[] resultParam = res[ResultIndex] as DriveTransportTypes.ReadParamResult[];
								if(resultParam != null)
								{
									DriveTransportTypes.ReadParamResult[] data = resultParam;
									// A batch whose result count differs from the request is
									// dropped and its slots stay default.
									if(data is { Length: > 0} && (data.Length == readParamAddress.Count))
									{
										Array.Copy(data, 0, readParamResult, previousIndex, data.Length);
									}
								}
							}
						}
					}

					// Start index of the next batch within the combined result array.
					previousIndex = i;
				} while(i < addresses.Count);
			}
			return readParamResult;
		}

		/// <summary>
		/// Arranges the parameters based upon the general assignment group.
		/// </summary>
		/// <param name="groupName">Name of the group.</param>
		private void PopulateIoParametersDictionary(string groupName)
		{
			var tempGroup = deviceModel.GetGroup(groupName);

			if(tempGroup != null)
			{
				var param = tempGroup.GetParameters();
				foreach(var element in param)
				{
					// The first parameter found for an id byte wins; duplicates in later subgroups
					// are ignored.
					if(ioMappingId.ContainsKey(element.Id) && !operateIoMapping.ContainsKey(ioMappingId[element.Id]))
					{
						operateIoMapping.Add(ioMappingId[element.Id], new OperateIO(element.Id, element.Path));
					}
				}

				//recursive call to get the subgroup parameters as well
				var generalGroup = tempGroup.GetSubgroups();
				foreach(var subgroup in generalGroup)
				{
					// Subgroups are looked up by id in the whole model, not only under the parent
					// group.
					PopulateIoParametersDictionary(subgroup.Id);
				}
			}
		}
		#endregion
	}
}
