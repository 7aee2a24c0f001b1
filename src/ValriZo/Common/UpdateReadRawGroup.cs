/*
 * Keeps a group of parameters whose raw 16-bit values are polled together. Parameters join and
 * leave through the base group's add and remove calls, and a value dictionary is kept in step
 * beside them. Each update step makes a single "ReadParamsNonCons" service call with all group
 * addresses. Each result is paired with the base's Parameters entry at the same index, and the raw
 * value is stored only when that read succeeded. The call is skipped when the group is empty.
 */
using System;
using System.Collections.Generic;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Parameters;
using CommonDtmServices.Update;

namespace ValriZo.Common
{
	// -----------------------------------------------------------------------
	// Update read raw group used to read comtool mode parameters
	// -----------------------------------------------------------------------
	internal class UpdateReadRawGroup : UpdateGroup
	{
		/// <summary>
		/// Held for the whole ReadParameters call in PerformOnUpdateStep, so other code that locks
		/// on it waits until a read cycle ends.
		/// </summary>
		protected object lockObject = new object();
		/// <summary>
		/// An entry is created with 0 when a parameter is added, so a value stays 0 until its first
		/// successful read. Reads update only keys already present here.
		/// </summary>
		private readonly Dictionary<IParameter, UInt16> rawParametersValuesDic = new Dictionary<IParameter, UInt16>();

		// ReSharper disable InconsistentNaming
		private const Byte SYSTEM_DEVICE_ADD = 1;
        private const Byte PORT_ID = 0;

		/// <summary>
		/// Passed to the base constructor as the group's parameter limit.
		/// </summary>
		private const int MAX_PARAM_IN_GROUP = 24;
		private const string ACTION_ID = "ParametersSynchro";

		public UpdateReadRawGroup(IProtocolsManagerPort protocolsManager, IDeviceBrick changeOwner) : base(MAX_PARAM_IN_GROUP, protocolsManager, changeOwner)
		{
		}
		#region Public Access methods

		/// <summary>
		/// Returns true both when the parameter is already in dicoAddresses, with no second entry
		/// made, and when the base accepts it. Returns false only when AddOneParameterIfPossible
		/// refuses it.
		/// </summary>
		public override bool AddOneParam(IParameter paramToAdd, Int16 address)
		{
			Boolean toreturn = false;
			// If parameters already exists, no need to add it again
			if (dicoAddresses.ContainsKey(paramToAdd) == false)
			{
				toreturn = AddOneParameterIfPossible(paramToAdd, address);
				if (toreturn)
				{
					// Done only after the base accepted the parameter, so this dictionary's keys
					// follow the base group. Dictionary.Add throws on a duplicate key, which the
					// dicoAddresses check above prevents while both collections hold the same
					// keys.
					rawParametersValuesDic.Add(paramToAdd, 0);
				}
			}
			else
			{
				toreturn = true;
			}
			return toreturn;
		}

		public override void ClearAllParams()
		{
			Clear();
			// Cleared together with the base so no stale raw values outlive their parameters.
			rawParametersValuesDic.Clear();
		}

		public override bool RemoveOneParam(IParameter paramToRemove)
		{
			// The raw entry is dropped only when the base removal succeeded.
			Boolean toreturn = RemoveOneParamIfPossible(paramToRemove);
			if (toreturn)
			{
				rawParametersValuesDic.Remove(paramToRemove);
			}
			return toreturn;
		}

		public override RefreshResult PerformOnUpdateStep()
		{
			// By default we assume everything goes well
			RefreshResult toreturn = RefreshResult.Success;
			// An empty group makes no call and reports Success.
			if (Addresses.Length != 0)
			{
				System.Threading.Monitor.Enter(lockObject);
				try
				{
					toreturn = ReadParameters();
				}
				finally
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			return toreturn;
		}

		public Dictionary<IParameter, UInt16> RawParametersValuesDic
		{
			get { return rawParametersValuesDic; }
		}

		public override Boolean Connect()
		{
			return true;
		}

		public override Boolean Disconnect()
		{
			return true;
		}

		#endregion

		private RefreshResult ReadParameters()
		{
			RefreshResult toreturn = RefreshResult.Success;
			// When the protocols manager is already in timeout, no read is attempted.
			if (protocolsManager.IsInTimeout() == true)
			{
				return RefreshResult.TimeOut;
			}

			// Each address is boxed into an object array, the argument form the communication
			// service takes.
			object[] readingAddresses = Array.ConvertAll(Addresses, obj => (object)obj);

			// The expected reply is [bool ok, ReadParamResult[]]. A null reply gives TimeOut, but
			// a reply with another shape or a false flag still returns Success and leaves all
			// values unchanged.
			object[] readingResult = (object[])protocolsManager.ExecuteCommunicationService("ReadParamsNonCons", readingAddresses);
			if (readingResult != null)
			{
				if ((readingResult.Length == 2)
					&& ((bool)readingResult[0] == true))
				{
					DriveTransportServices.DriveTransportTypes.ReadParamResult[] results = (DriveTransportServices.DriveTransportTypes.ReadParamResult[])readingResult[1];
					if (results != null)
					{
						for (int pos = 0; pos < results.Length; pos++)
						{
							// in case the number of results does not match the number of addresses (should never happen though)
							if (results.Length != readingAddresses.Length)
							{
								break;
							}

							// Result at pos belongs to the parameter at the same index in the
							// base's Parameters.
							IParameter readedParameter = Parameters[pos];

							// If read is ok, store the raw value
							if (results[pos].result == DriveTransportServices.DriveTransportTypes.eReadWriteParam.READWRITE_SUCCESSFULL
								&& rawParametersValuesDic.ContainsKey(readedParameter) == true)
							{
								// A failed read of one parameter keeps its previous value and does
								// not change the returned result.
								rawParametersValuesDic[readedParameter] = (ushort)results[pos].value;
							}
						}
					}
				}
			}
			else
			{
				toreturn = RefreshResult.TimeOut;
			}

			return toreturn;
		}
	}
}
