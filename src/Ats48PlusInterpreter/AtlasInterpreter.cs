/*
 * Wraps a native parameter-management library that is loaded at runtime, and exposes per-parameter
 * metadata and value conversion for a list of parameter mnemonics. InitializePam must run first.
 * It loads the wrapper library and creates a native instance from a data library. Both files may
 * first be extracted to isolated storage when the kernel reports a zipped data folder. It then
 * loads the device description and reads the mnemonic list. Every native call goes through the
 * lazily created WrapperFunctionExecutor while accessLock is held. GetParameterInfo caches one
 * parameter at a time. Writes refresh two lists: the mnemonics modified by the last write and
 * those whose visibility it changed. FinalizePam destroys the instance, unloads the library and
 * deletes any extracted file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.InteropServices;
using ArchitectureLayer.Architecture;
using ATS48PlusDtmModel;
using CommonDtmShared.Common;

namespace Ats48PlusInterpreter
{
	/// <summary>
	/// Holds one native instance and one loaded wrapper library at a time. Many public members
	/// catch every exception and return a default instead, such as false, 0, null, an empty string
	/// or TypeUndefined.
	/// </summary>
	public class AtlasInterpreter : IAtlasInterpreter
	{
		#region Attributes

		/// <summary>
		/// May be null, in which case isolated-storage extraction and cleanup are skipped and files
		/// are used from the assembly folder.
		/// </summary>
		private readonly IKernel kernel;

		/// <summary>
		/// Used both relative to the executing assembly's folder and as the name passed to
		/// isolated-storage extraction.
		/// </summary>
		private const string WrapperPath = @"data\AtlasWrapper.dll";

		/// <summary>
		/// Null until ReadParametersList runs, either from InitializePam or on first access to
		/// ParameterMnemos.
		/// </summary>
		private List<string> listOfMnemos;

		/// <summary>
		/// Monitor locks are reentrant, so the nested locking here does not deadlock on the same
		/// thread. An example is a locked method calling GetParameterInfo or IsParameterSigned.
		/// </summary>
		private readonly object accessLock = new object();

		/// <summary>
		/// On refresh the current list is cleared in place and then replaced, so a list handed out
		/// earlier by a getter ends up empty.
		/// </summary>
		private List<string> _listParamModifiedLastWriting = new List<string>();
		private List<string> _listParamVisibilityLastWriting = new List<string>();

		/// <summary>
		/// Zero while no wrapper library is loaded, and the executor property returns null in that
		/// state.
		/// </summary>
		private nint wrapperDllHandle = IntPtr.Zero;

		/// <summary>
		/// Native instance handle. Some methods check for zero before calling into the wrapper,
		/// while others pass it through as is.
		/// </summary>
		private nint mParamterManagement = IntPtr.Zero;

		/// <summary>
		/// Single-entry cache used by GetParameterInfo. It is set to null to force the next lookup
		/// to re-read from the native side.
		/// </summary>
		private AtlasParameter _currentParameter;

		/// <summary>
		/// Maps a native instance handle to the extracted file name (the second extraction result),
		/// so FinalizePam can delete that file.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "Items of this collection are disposed separately")]
		private readonly Dictionary<nint, string> gpDllIDictionary = new Dictionary<nint, string>();

		/// <summary>
		/// Stores the caller's list reference, not a copy, and GetMonitoredParameters returns that
		/// same reference.
		/// </summary>
		private List<string> _monitoredParameters;
		/// <summary>
		/// Monitored parameters that also appear in this list are still allowed to be written.
		/// </summary>
		private List<string> _monitoredSettingsParameters = new List<string>();

		private WrapperFunctionExecutor _wrapperFuncExecutor;

		#endregion Attributes

		#region Constructors

		/// <summary>
		/// Does no loading. InitializePam has to succeed before native-backed members return real
		/// data.
		/// </summary>
		public AtlasInterpreter(IKernel kernel)
		{
			this.kernel = kernel;
		}

		#endregion Constructors

		#region Properties

		public bool ConsistencyDisabled { get; private set; }

		/// <summary>
		/// Lazily reads the list from the native instance on first access.
		/// </summary>
		public List<string> ParameterMnemos
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
			get
			{
				if (listOfMnemos == null)
				{
					ReadParametersList();
				}

				return listOfMnemos;
			}
		}

		#endregion

		#region IAtlasInterpreter Members

		/// <summary>
		/// Returns false without a native call when no instance exists. ConsistencyDisabled then
		/// mirrors that result.
		/// </summary>
		public bool DisableConsistency()
		{
			bool bResult = false;

			try
			{
				lock (accessLock)
				{
					if (mParamterManagement != IntPtr.Zero)
					{
						bResult = WrapperFunctionExecutor.DisableConsistency(mParamterManagement);
					}
				}

				ConsistencyDisabled = bResult;
				// Drops the cache so later lookups read values fresh while consistency is off.
				_currentParameter = null;
			}
			catch (Exception)
			{
			}

			return bResult;
		}

		/// <summary>
		/// The change lists are refreshed and ConsistencyDisabled is cleared even if the native
		/// enable call reports false. This lets writes made while disabled surface here.
		/// </summary>
		public bool EnableConsistency()
		{
			bool bResult = false;

			try
			{
				lock (accessLock)
				{
					if (mParamterManagement != IntPtr.Zero)
					{
						bResult = WrapperFunctionExecutor.EnableConsistency(mParamterManagement);
					}
				}

				UpdateParametersModifiedDuringTheLastWritingParameter();
				UpdateParameterVisibilityDuringTheLastWritingParameter();

				ConsistencyDisabled = false;
			}
			catch (Exception)
			{
			}

			return bResult;
		}

		/// <summary>
		/// Deletes the extracted data file while the handle is still usable as the dictionary key.
		/// It then destroys the instance, unloads the library and drops the executor so a later
		/// load builds a new one.
		/// </summary>
		public void FinalizePam()
		{
			try
			{
				lock (accessLock)
				{
					if (kernel != null && kernel.FilesManager.DataFolderZipped)
					{
						// an entry in the dictionary exists only if a file has been extracted
						if (gpDllIDictionary.ContainsKey(mParamterManagement))
						{
							// the file is deleted from the Isolated Storage
							string fileName = gpDllIDictionary[mParamterManagement];
							kernel.FilesManager.DeleteIsolatedStorageFile(fileName);
						}
					}

					// mParamterManagement still holds the old handle here; it is zeroed only in
					// the finally block.
					WrapperFunctionExecutor.DestroyPamInstance(mParamterManagement);

					if (wrapperDllHandle != IntPtr.Zero)
					{
						LibraryManager.LibraryUnLoader(wrapperDllHandle);
						wrapperDllHandle = IntPtr.Zero;
						_wrapperFuncExecutor = null;
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// Runs even if cleanup threw, so the handle always ends as zero and its dictionary
				// entry is gone.
				gpDllIDictionary.Remove(mParamterManagement);
				mParamterManagement = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Returns 0 when the parameter cannot be resolved.
		/// </summary>
		public uint GetParameterNumberOfDecimal(string sMnemo)
		{
			uint nbDecimal = 0;

			try
			{
				lock (accessLock)
				{
					AtlasParameter param = GetParameterInfo(sMnemo);
					if (param != null)
					{
						nbDecimal = param.NbDecimal;
					}
				}
			}
			catch (Exception)
			{
			}

			return nbDecimal;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		public Dictionary<string, int> GetParameterPossibleValues(string parameterId)
		{
			Dictionary<string, int> possibleValues = null;
			try
			{
				lock (accessLock)
				{
					AtlasParameter param = GetParameterInfo(parameterId);
					if (param != null)
					{
						possibleValues = param.PossibleValues;
					}
				}
			}
			catch (Exception)
			{
			}

			return possibleValues;
		}

		public List<string> GetParametersMnemo()
		{
			return ParameterMnemos;
		}
		/// <summary>
		/// Returns the live list, which the next write, enable or reset clears and replaces.
		/// </summary>
		public List<string> GetParametersThatHaveBeenModified()
		{
			return _listParamModifiedLastWriting;
		}

		/// <summary>
		/// No try block is needed for lookups, because GetParameterInfo catches its own exceptions.
		/// A null result yields an empty unit.
		/// </summary>
		public string GetParameterUnitId(string sMnemo)
		{
			string unitId = string.Empty;
			lock (accessLock)
			{
				AtlasParameter param = GetParameterInfo(sMnemo);
				if (param != null)
				{
					unitId = param.Unit;
				}
			}

			return unitId;
		}

		/// <summary>
		/// Resolves both library paths from the executing assembly's folder. When the data folder
		/// is zipped, each path is replaced by the first entry of its extraction result. The second
		/// entry of the data extraction is the name kept for deletion. Returns true only when the
		/// library loads, an instance is created and the device description is accepted.
		/// </summary>
		public bool InitializePam(string gpDllPath, ushort ncdValue, ushort scalValue, ushort spnValue, ushort sfe1Value, ushort sfe2Value, ushort sfe3Value, ushort sfe4Value, ushort pwvuValue, ushort c1CtValue, ushort pn0Value, ushort pn1Value, ushort pn2Value, ushort prtValue, ushort pwtValue, ushort ctvuValue, ushort o1CtValue, ushort o1CgValue)
		{
			bool result = false;

			try
			{
				lock (accessLock)
				{
					// Determine the path of the assembly whose file system location shall be returned
					UriBuilder uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);

					// Path of the Atlas wrapper
					string uriPath = Uri.UnescapeDataString(uriBuilder.Path);
					string fullDllPath = Path.GetDirectoryName(uriPath) + @"\" + WrapperPath;

					// Path of the Gp Dll containing the data
					string fileGpDllToUse = Path.GetDirectoryName(uriPath) + @"\" + gpDllPath;

					string[] data = null;

					// Extraction results without entries leave the assembly-folder paths in place.
					if (kernel != null && kernel.FilesManager.DataFolderZipped)
					{
						data = kernel.FilesManager.ExtractFileToIsoLatedStorage(gpDllPath);
						if (data != null && data.Length > 0)
						{
							fileGpDllToUse = data[0];
						}

						string[] dataForWrapper = kernel.FilesManager.ExtractFileToIsoLatedStorage(WrapperPath);
						if (dataForWrapper != null && dataForWrapper.Length > 0)
						{
							fullDllPath = dataForWrapper[0];
						}
					}

					// A zero handle ends here with false; no instance is created.
					wrapperDllHandle = LibraryManager.LibraryLoader(fullDllPath);

					if (wrapperDllHandle != IntPtr.Zero)
					{
						// Any previous instance is destroyed before the new one replaces the
						// handle. This is also the first executor access after loading, so it
						// creates the executor.
						WrapperFunctionExecutor.DestroyPamInstance(mParamterManagement);
						mParamterManagement = WrapperFunctionExecutor.CreatePamInstance(fileGpDllToUse);

						if (mParamterManagement != IntPtr.Zero)
						{
							// The file name is recorded only when extraction returned at least two
							// entries.
							if(data != null && data.Length > 1)
								gpDllIDictionary.Add(mParamterManagement, data[1]);

							// The seventeen values are passed through unchanged. On rejection
							// FinalizePam unloads the library and deletes the extracted file.
							if (LoadDeviceDescription(ncdValue, scalValue, spnValue, sfe1Value, sfe2Value, sfe3Value, sfe4Value, pwvuValue, c1CtValue, pn0Value, pn1Value, pn2Value, prtValue, pwtValue, ctvuValue, o1CtValue, o1CgValue))
							{
								ReadParametersList();

								result = true;
							}
							else
							{
								FinalizePam();
								result = false;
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
		/// Returns false if the native query fails. Format and Unformat call this on every
		/// conversion, so each conversion costs one native call.
		/// </summary>
		public bool IsParameterSigned(string sMnemo)
		{
			bool scaled = false;

			try
			{
				lock (accessLock)
				{
					WrapperFunctionExecutor.IsSigned(mParamterManagement, ref scaled, sMnemo);
				}
			}
			catch (Exception)
			{
			}

			return scaled;
		}

		/// <summary>
		/// When the factory reset fails, consistency is disabled and re-enabled. A throw then
		/// follows on every path, so the method returns false.
		/// </summary>
		public bool ResetToFactorySettings()
		{
			try
			{
				lock (accessLock)
				{
					if (!WrapperFunctionExecutor.BackToFactorySettings(mParamterManagement))
					{
						// putting the factory settings fail, we need to blind the consistency
						if (WrapperFunctionExecutor.DisableConsistency(mParamterManagement))
						{
							if (!WrapperFunctionExecutor.EnableConsistency(mParamterManagement))
							{
								throw new ArgumentException("The consistency has not been enable correctly");
							}
						}
						else
						{
							throw new ArgumentException("The consistency has not been disbale correctly");
						}

						throw new ArgumentException("The factory settings has failed");
					}

					if (_currentParameter != null)
					{
						// Emptying the cached mnemonic makes the next GetParameterInfo for a real
						// mnemonic reload every value after the reset.
						_currentParameter.Mnemo = string.Empty;
					}

					UpdateParametersModifiedDuringTheLastWritingParameter();
					UpdateParameterVisibilityDuringTheLastWritingParameter();
				}
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		public void SetMonitoredParameters(List<string> monitoredParams)
		{
			_monitoredParameters = monitoredParams;
		}

		/// <summary>
		/// Both change lists are emptied first, so a skipped or failed write leaves them empty. The
		/// new value and the cached current value are encoded the same way before comparing.
		/// Example: signed parameter, value -5 and cached -5. Both encode to 0xFFFFFFFB, so nothing
		/// is written and true is returned.
		/// </summary>
		public bool SetParameterCurrentValue(string sMnemo, long value)
		{
			bool bResult = false;

			try
			{
				lock (accessLock)
				{
					_listParamModifiedLastWriting.Clear();
					_listParamVisibilityLastWriting.Clear();

					AtlasParameter param = GetParameterInfo(sMnemo);

					if (param != null)
					{
						// Transform the long value of the AtlasDtmParameter to an uint type value
						// Change the sign of the value if the current value of the parameter has a sign different of the value.
						uint UInt32Value = Format(value, param);

						// An unknown parameter returns false. A known one stays true unless the
						// native write fails.
						bResult = true;

						// Read current value
						uint newUint32 =
							IsParameterSigned(param.Mnemo)
								? Format((int)param.CurrentValue, param)
								: Format(param.CurrentValue, param);

						// Equal encodings skip the native write entirely.
						if (UInt32Value != newUint32)
						{
							// Monitored parameters are only written when they are also in the
							// monitored settings list. Otherwise the call returns true without
							// writing. Before _monitoredParameters is set, no parameter counts as
							// monitored.
							if (_monitoredParameters == null || !_monitoredParameters.Contains(param.Mnemo) ||
								_monitoredSettingsParameters.Contains(param.Mnemo))
							{
								if (WrapperFunctionExecutor.WriteValue(mParamterManagement, UInt32Value, param.Mnemo))
								{
									// While consistency is disabled the lists are not refreshed
									// here; EnableConsistency refreshes them later.
									if (!ConsistencyDisabled)
									{
										UpdateParametersModifiedDuringTheLastWritingParameter();
										UpdateParameterVisibilityDuringTheLastWritingParameter();
									}
									// Only the cached value is updated locally; the other cached
									// fields keep their earlier values.
									param.CurrentValue = Unformat(UInt32Value, param);
								}
								else
								{
									// Restore previous value if set value fail!
									WrapperFunctionExecutor.WriteValue(mParamterManagement, newUint32, param.Mnemo);

									// Restore current value to the AtlasDtmParameter value from the dll
									GetParameterInfo(param.Mnemo);

									// Reports failure after attempting to write back the previous
									// encoding.
									bResult = false;
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}


			return bResult;
		}

		/// <summary>
		/// Scales the displayed decimal by 10^decimals and converts with Convert.ToInt64, which
		/// rounds to the nearest integer with ties to even. Example: "12.5" with 1 decimal gives
		/// 125, and "12.55" with 1 decimal gives 125.5, rounded to 126. Parsing uses the invariant
		/// culture, and there is no try block, so malformed text throws to the caller.
		/// </summary>
		public long TransformDisplayedValueToRealValue(string sMnemo, string sDispValue)
		{
			uint iNumberOfDecimals;

			AtlasParameter param = GetParameterInfo(sMnemo);
			// When no parameter object is available, the decimal count is asked from the native
			// side directly.
			if (param == null)
			{
				lock (accessLock)
				{
					int nb = 0;
					WrapperFunctionExecutor.GetNumberOfDecimals(mParamterManagement, ref nb, sMnemo);
					iNumberOfDecimals = (uint)nb;
				}
			}
			else
			{
				lock (accessLock)
				{
					iNumberOfDecimals = param.NbDecimal;
				}
			}

			return Convert.ToInt64((Convert.ToDecimal(sDispValue, CultureInfo.InvariantCulture) * (decimal)Math.Pow(10, iNumberOfDecimals)),
								   CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Divides by 10^decimals and formats with the invariant culture. Example: 125 with 1
		/// decimal gives "12.5". Returns an empty string for a mnemonic not in the list or on any
		/// exception.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public string TransformRealValueToDisplayedValue(string sMnemo, long iRealValue)
		{
			string result = string.Empty;

			try
			{
				if (listOfMnemos.Contains(sMnemo))
				{
					uint val;

					AtlasParameter param = GetParameterInfo(sMnemo);
					if (param == null)
					{
						lock (accessLock)
						{
							int count = 0;
							WrapperFunctionExecutor.GetNumberOfDecimals(mParamterManagement, ref count, sMnemo);
							val = (uint)count;
						}
					}
					else
					{
						lock (accessLock)
						{
							val = param.NbDecimal;
						}
					}

					result = Convert.ToString(Convert.ToDecimal(iRealValue, CultureInfo.InvariantCulture) / (decimal)Math.Pow(10, val), CultureInfo.InvariantCulture);
				}
			}
			catch (Exception)
			{
			}

			return result;
		}

		public List<string> GetMonitoredParameters()
		{
			return _monitoredParameters;
		}

		public void SetMonitoredSettingsParameters(List<string> parameterList)
		{
			_monitoredSettingsParameters = parameterList;
		}


		public AtlasParameter.EnumType GetParameterType(string sMnemo)
		{
			AtlasParameter.EnumType typeResult = AtlasParameter.EnumType.TypeUndefined;
			try
			{
				lock (accessLock)
				{
					AtlasParameter param = GetParameterInfo(sMnemo);
					if (param != null)
					{
						typeResult = param.Type;
					}
				}
			}
			catch (Exception)
			{
			}

			return typeResult;
		}

		public List<string> GetParametersVisibilityThatHaveBeenModified()
		{
			return _listParamVisibilityLastWriting;
		}

		/// <summary>
		/// Returns false without a native call when no instance exists.
		/// </summary>
		public bool GetParameterVisibility(string hmiId)
		{
			bool bResult = false;
			try
			{
				lock (accessLock)
				{
					if (mParamterManagement != IntPtr.Zero)
					{
						bResult = WrapperFunctionExecutor.GetParameterVisibility(mParamterManagement, hmiId);
					}
				}
			}
			catch (Exception)
			{
			}

			return bResult;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the cached object when the mnemonic matches. Otherwise it builds and caches a
		/// new one. Callers share that object, and a later lookup replaces it. An exception
		/// part-way through still leaves the new object cached and returned with the fields filled
		/// so far.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public AtlasParameter GetParameterInfo(string sMnemo)
		{
			lock (accessLock)
			{
				try
				{
					if (_currentParameter?.Mnemo != sMnemo)
					{
						// Reading ParameterMnemos loads the mnemonic list on first use.
						if (ParameterMnemos != null)
						{
							ParameterMnemos.Contains(sMnemo);
						}

						// The order matters. The range step sets Type and IsSigned, which the
						// later steps rely on. The unit is read before the decimal count, so the
						// decimal suffix is applied to it.
						_currentParameter = new AtlasParameter { Mnemo = sMnemo };

						UpdateMinAndMaxValueParameter(_currentParameter);
						UpdateUnitNameParameter(_currentParameter);
						UpdateNbDecimalParameter(_currentParameter);
						UpdateCurrentValue(_currentParameter);
						UpdateDefaultValueParameter(_currentParameter);

						// Only list, mixed and void parameters have possible values.
						if (_currentParameter.Type == AtlasParameter.EnumType.TypeList ||
							_currentParameter.Type == AtlasParameter.EnumType.TypeMixed ||
							_currentParameter.Type == AtlasParameter.EnumType.TypeVoid)
						{
							UpdatePossibleValues(_currentParameter);
						}
						else
						{
							if (_currentParameter.PossibleValues != null)
							{
								_currentParameter.PossibleValues.Clear();
								_currentParameter.PossibleValuesDicoName = string.Empty;
							}
						}
					}
				}
				catch (Exception)
				{
				}

				return _currentParameter;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns true once the compatibility data is accepted. The results of the following write
		/// and factory reset are not checked.
		/// </summary>
		private bool LoadDeviceDescription(ushort ncdValue, ushort scalValue, ushort spnValue, ushort sfe1Value, ushort sfe2Value, ushort sfe3Value, ushort sfe4Value, ushort pwvuValue, ushort c1CtValue, ushort pn0Value, ushort pn1Value, ushort pn2Value, ushort prtValue, ushort pwtValue, ushort ctvuValue, ushort o1CtValue, ushort o1CgValue)
		{
			bool bResult = false;

			// Loading device description for the branching compatibility
			if (WrapperFunctionExecutor.LoadDeviceDescription(mParamterManagement))
			{
				// The values are widened to uint, and their order here is the order the native
				// side receives them.
				uint[] datas = { ncdValue, scalValue, spnValue, sfe1Value, sfe2Value, sfe3Value, sfe4Value,
					pwvuValue, c1CtValue, pn0Value, pn1Value, pn2Value, prtValue, pwtValue, ctvuValue, o1CtValue, o1CgValue };
				if (WrapperFunctionExecutor.SetCompatibleData(mParamterManagement, datas, datas.Length))
				{
					WrapperFunctionExecutor.WriteValue(mParamterManagement, 1, "FRY");

					WrapperFunctionExecutor.BackToFactorySettings(mParamterManagement);

					bResult = true;
				}
			}

			return bResult;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "ats48plusdtminterpreter.AtlasInterpreter.RetrieveMnemoListFromString(System.String)", Justification = "r is the first item")]
		private void ReadParametersList()
		{
			string sMnemoList = string.Empty;

			var pMnemo = WrapperFunctionExecutor.GetAllParametersMnemos(mParamterManagement);

			if (pMnemo != IntPtr.Zero)
			{
				sMnemoList = Marshal.PtrToStringAnsi(pMnemo);
			}

			listOfMnemos = RetrieveMnemoListFromString(sMnemoList);
		}

		/// <summary>
		/// Splits on '|' and removes only the first "XXX" entry. Example: "A|B|XXX" gives [A, B].
		/// </summary>
		private List<string> RetrieveMnemoListFromString(string pBuffer)
		{
			List<string> mnemoList = new List<string>(pBuffer.Split('|'));

			mnemoList.Remove("XXX");

			return mnemoList;
		}

		/// <summary>
		/// Depends on Type already being set, since only float and mixed parameters read a unit
		/// name.
		/// </summary>
		private void UpdateUnitNameParameter(AtlasParameter parameter)
		{
			if (parameter.Type == AtlasParameter.EnumType.TypeFloat ||
				parameter.Type == AtlasParameter.EnumType.TypeMixed)
			{
				IntPtr pUnit = IntPtr.Zero;
				WrapperFunctionExecutor.GetUnitMnemonic(mParamterManagement, parameter.Mnemo, ref pUnit);
				if (pUnit != IntPtr.Zero)
				{
					parameter.Unit = Marshal.PtrToStringAnsi(pUnit);
				}
			}
			else
			{
				parameter.Unit = "";
			}
		}

		private void UpdateParameterVisibilityDuringTheLastWritingParameter()
		{
			string sMnemoList = string.Empty;

			try
			{
				lock (accessLock)
				{
					var pMnemo = WrapperFunctionExecutor.GetVisibilityModifiedDuringLastWritingOfParameter(mParamterManagement);
					if (pMnemo != IntPtr.Zero)
					{
						sMnemoList = Marshal.PtrToStringAnsi(pMnemo);
					}

					// Clears the old list in place before the new one replaces it.
					_listParamVisibilityLastWriting.Clear();
					_listParamVisibilityLastWriting = RetrieveMnemoListFromString(sMnemoList);
				}
			}
			catch (Exception)
			{
				_listParamVisibilityLastWriting.Clear();
			}
		}

		private void UpdateParametersModifiedDuringTheLastWritingParameter()
		{
			string sMnemoList = string.Empty;

			try
			{
				lock (accessLock)
				{
					var pMnemo = WrapperFunctionExecutor.GetParametersModifiedDuringTheLastWritingOfParameterValue(mParamterManagement);
					if (pMnemo != IntPtr.Zero)
					{
						sMnemoList = Marshal.PtrToStringAnsi(pMnemo);
					}

					_listParamModifiedLastWriting.Clear();
					_listParamModifiedLastWriting = RetrieveMnemoListFromString(sMnemoList);
				}
			}
			catch (Exception)
			{
				_listParamModifiedLastWriting.Clear();
			}
		}

		/// <summary>
		/// On read failure the new object keeps its initial current value.
		/// </summary>
		private void UpdateCurrentValue(AtlasParameter parameter)
		{
			uint currentValue = 0;

			if (WrapperFunctionExecutor.ReadValue(mParamterManagement, ref currentValue, parameter.Mnemo))
			{
				parameter.CurrentValue = Unformat(currentValue, parameter);
			}
		}

		private void UpdateDefaultValueParameter(AtlasParameter parameter)
		{
			uint defaultValue = 0;

			if (WrapperFunctionExecutor.GetDefaultValue(mParamterManagement, ref defaultValue, parameter.Mnemo))
			{
				parameter.DefaultValue = Unformat(defaultValue, parameter);
			}
		}

		/// <summary>
		/// Appends a decimal-scale suffix to a non-empty unit after cutting any suffix already
		/// present after the first '_' (a '_' at index 0 keeps the whole unit). Examples: "V" with
		/// 0 decimals gives "V_1", with 1 gives "V_0_1", and with 2 gives "V_0_01".
		/// </summary>
		private void UpdateNbDecimalParameter(AtlasParameter parameter)
		{
			int nbDecimal = 0;

			WrapperFunctionExecutor.GetNumberOfDecimals(mParamterManagement, ref nbDecimal, parameter.Mnemo);

			parameter.NbDecimal = (uint)nbDecimal;

			if (!string.IsNullOrEmpty(parameter.Unit))
			{
				int separatorPosition = parameter.Unit.IndexOf('_');
				string unit = separatorPosition > 0 ? parameter.Unit.Substring(0, separatorPosition) : parameter.Unit;
				unit += "_";
				if (nbDecimal > 0)
				{
					unit += "0_";
					for (int i = 1; i < parameter.NbDecimal; i++)
					{
						unit += "0";
					}
				}
				unit += "1";
				parameter.Unit = unit;
			}
		}

		/// <summary>
		/// Type and signedness are set only when the range read succeeds. The bounds are converted
		/// after that.
		/// </summary>
		private void UpdateMinAndMaxValueParameter(AtlasParameter parameter)
		{
			uint MinValue = 0;
			uint MaxValue = 0;

			// To know if the parameter is signed
			if (WrapperFunctionExecutor.GetRange(mParamterManagement, ref MinValue, ref MaxValue, parameter.Mnemo))
			{
				UpdateType(parameter);

				parameter.MinimumValue = Unformat(MinValue, parameter);
				parameter.MaximumValue = Unformat(MaxValue, parameter);
			}
		}

		private void UpdateType(AtlasParameter parameter)
		{
			int Type = 0;
			int SubType = 0;
			int IsMotor = 0;
			if (WrapperFunctionExecutor.GetTypes(mParamterManagement, ref Type, ref SubType, ref IsMotor, parameter.Mnemo))
			{
				// Maps native type codes 1 to 5 onto the enum, and any other code becomes
				// TypeUndefined.
				switch (Type)
				{
					case 1:
						parameter.Type = AtlasParameter.EnumType.TypeFloat;
						break;
					case 2:
						parameter.Type = AtlasParameter.EnumType.TypeList;
						break;
					case 3:
						parameter.Type = AtlasParameter.EnumType.TypeMixed;
						break;
					case 4:
						parameter.Type = AtlasParameter.EnumType.TypeMixedText;
						break;
					case 5:
						parameter.Type = AtlasParameter.EnumType.TypeVoid;
						break;
					default:
						parameter.Type = AtlasParameter.EnumType.TypeUndefined;
						break;
				}

				bool result = false;
				WrapperFunctionExecutor.IsSigned(mParamterManagement, ref result, parameter.Mnemo);
				parameter.IsSigned = result;
				parameter.ValueType = parameter.IsSigned ? AtlasParameter.EnumValueType.TypeSigned : AtlasParameter.EnumValueType.TypeUnsigned;
			}
		}

		/// <summary>
		/// The dictionary is replaced unless the mixed-value check judged it unchanged. For list
		/// and void types idem stays false, so any successful read replaces it.
		/// </summary>
		private void UpdatePossibleValues(AtlasParameter param)
		{
			Dictionary<string, int> dicoValues = new Dictionary<string, int>(StringComparer.Ordinal);
			int nValues = 0;
			string sDicoName = "";
			bool idem = false;

			if (GetParameterAuthorizedValues(param, ref dicoValues, ref nValues, ref sDicoName, ref idem))
			{
				if (!idem)
				{
					param.PossibleValues = dicoValues;
					param.PossibleValuesDicoName = sDicoName;
				}
			}
		}

		/// <summary>
		/// List and void types fetch an array of Int16 indices and resolve each one to a mnemonic.
		/// The mixed type fetches a count of values and reads each one. Any other type returns
		/// false.
		/// </summary>
		private bool GetParameterAuthorizedValues(AtlasParameter param, ref Dictionary<string, int> dicoValues, ref int nValues, ref string sDicoName, ref bool idem)
		{
			bool bResult = false;

			switch (param.Type)
			{
				case AtlasParameter.EnumType.TypeList:
				case AtlasParameter.EnumType.TypeVoid:
					IntPtr pArray = IntPtr.Zero;
					if (WrapperFunctionExecutor.GetPossibleListValues(mParamterManagement, ref nValues, ref pArray, param.Mnemo))
					{
						if (nValues > 0)
						{
							// Copies nValues 16-bit entries from native memory; each entry is
							// widened to int below.
							Int16[] data = new Int16[nValues];
							Marshal.Copy(pArray, data, 0, nValues);

							foreach (int dt in data)
							{
								SetOneListMnemonic(dt, param, ref sDicoName, ref dicoValues);
							}
						}
						bResult = true;
					}
					break;
				case AtlasParameter.EnumType.TypeMixed:
					if (WrapperFunctionExecutor.GetNumberOfMixedMnemonics(mParamterManagement, ref nValues, param.Mnemo))
					{
						// idem starts true only when a dictionary already exists with the same
						// count. A missing key in the loop below then clears it.
						idem = ((param.PossibleValues != null) && (nValues == param.PossibleValues.Count));
						for (int i = 0; i < nValues; ++i)
						{
							ushort pValue = 0;
							string szMnemo = string.Empty;
							var pMnemo = WrapperFunctionExecutor.GetOneMixedSpecificValue(mParamterManagement, ref pValue, i, param.Mnemo);
							if (pMnemo != IntPtr.Zero)
							{
								szMnemo = Marshal.PtrToStringAnsi(pMnemo);
							}
							if (szMnemo != null)
							{
								// Entries have the form "name#key": the text before '#' becomes
								// the dictionary name and the text after it becomes the key.
								// Without '#' the index is -1, so the whole string is the key.
								// Adding a duplicate key throws, and GetParameterInfo catches it.
								int separatorPosition = szMnemo.IndexOf('#');
								if (separatorPosition > 0)
								{
									sDicoName = szMnemo.Substring(0, separatorPosition);
								}
								if (idem && (param.PossibleValues != null) && (!param.PossibleValues.ContainsKey(szMnemo)))
								{
									idem = false;
								}
								dicoValues.Add(szMnemo.Substring(separatorPosition + 1), (int)Unformat(pValue, param));
							}
						}
						// Falls back to the parameter's own mnemonic when no entry carried a name.
						if (string.IsNullOrEmpty(sDicoName))
						{
							sDicoName = param.Mnemo;
						}
						bResult = true;
					}
					break;
				default:
					break;
			}

			return bResult;
		}

		/// <summary>
		/// Entries with '#' are added under the text after it, with the list index as their value,
		/// and duplicates throw. Entries without '#' are skipped when they equal the parameter
		/// mnemonic or are already present.
		/// </summary>
		private void SetOneListMnemonic(int iIndex, AtlasParameter param, ref string sDicoName, ref Dictionary<string, int> dicoValues)
		{
			lock (accessLock)
			{
				IntPtr pMnemo = IntPtr.Zero;
				WrapperFunctionExecutor.GetOneListMnemonic(mParamterManagement, iIndex, param.Mnemo, ref pMnemo);
				if (pMnemo != IntPtr.Zero)
				{
					string szTemp = Marshal.PtrToStringAnsi(pMnemo);
					if (szTemp != null)
					{
						int iPos = szTemp.IndexOf('#');

						if (iPos > 0)
						{
							sDicoName = szTemp.Substring(0, iPos);

							dicoValues.Add(szTemp.Substring(iPos + 1), iIndex);
						}
						else
						{
							if ((!szTemp.Equals(param.Mnemo)) && (!dicoValues.ContainsKey(szTemp)))
							{
								dicoValues.Add(szTemp, iIndex);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// This method transform the unsigned int value to the signed or unsigned r long int value
		/// </summary>
		/// <param name="value">The unsigned int value</param>
		/// <returns>The signed(long) or unsigned(long) r long int value</returns>
		private long Unformat(uint value, AtlasParameter parameter)
		{
			// Reinterprets the 32 bits for signed parameters. Example: 0xFFFFFFFB gives -5 when
			// the parameter is signed and 4294967291 when it is unsigned.
			long result;
			if (IsParameterSigned(parameter.Mnemo))
			{
				result = (int)value;
			}
			else
			{
				result = value;
			}
			return result;
		}

		/// <summary>
		/// This method transform an int value to an uint value 
		/// and changes the sign of the uint value if the current value of the parameter has a sign different of the value
		/// </summary>
		/// <param name="value">The value to be transformed</param>
		/// <param name="param">The parameter that will be changed</param>
		private uint Format(int value, AtlasParameter param)
		{
			// Negative values for signed parameters keep their two's-complement bits, so -5
			// becomes 4294967291. Unsigned parameters use a plain cast.
			uint result = 0;

			if (IsParameterSigned(param.Mnemo))
			{
				if (value < int.MinValue)
				{
					// Target parameter is signed
					// int will be saturated to minimum possible value
					result = 0;
				}
				else if (value < 0 && value >= int.MinValue)
				{
					// Target parameter is signed
					result = (uint)value;
				}
				else if (value >= 0 && value <= int.MaxValue)
				{
					// Target parameter is signed
					result = (uint)value;
				}
				else if (value > int.MaxValue)
				{
					// Target parameter is signed
					// int will be saturated to maximum possible value
					result = int.MaxValue;
				}
			}
			else
			{
				if (value > UInt32.MaxValue)
				{
					// Target parameter is unsigned
					// int will be saturated to maximum possible value
					result = UInt32.MaxValue;
				}
				else
				{
					result = (uint)value;
				}
			}

			return result;
		}

		/// <summary>
		/// This method transform an long value to an uint value 
		/// and changes the sign of the uint value if the current value of the parameter has a sign different of the value
		/// </summary>
		/// <param name="value">The value to be transformed</param>
		/// <param name="param">The parameter that will be changed</param>
		private uint Format(long value, AtlasParameter param)
		{
			// Signed parameters keep only the low 32 bits as an int, so 4294967291L becomes -5 and
			// is stored as 0xFFFFFFFB. For unsigned parameters, values above UInt32.MaxValue
			// saturate. A negative value wraps in the default unchecked context, so -1 becomes
			// 4294967295.
			uint result = 0;

			if (IsParameterSigned(param.Mnemo))
			{
				int temp = (int)value;
				if (temp < 0 && temp >= int.MinValue)
				{
					// Target parameter is signed
					result = (uint)temp;
				}
				else if (temp >= 0 && temp <= int.MaxValue)
				{
					// Target parameter is signed
					result = (uint)temp;
				}
				else if (temp > int.MaxValue)
				{
					// Target parameter is signed
					// int will be saturated to maximum possible value
					result = int.MaxValue;
				}

			}
			else
			{
				if (value > UInt32.MaxValue)
				{
					// Target parameter is unsigned
					// int will be saturated to maximum possible value
					result = UInt32.MaxValue;
				}
				else
				{
					result = (uint)value;
				}
			}

			return result;
		}

		private WrapperFunctionExecutor WrapperFunctionExecutor
		{
			get
			{
				// The executor is created from the first non-zero handle and then kept. The setter
				// also assigns it only once, and FinalizePam clears it when the library is unloaded.
				if (_wrapperFuncExecutor == null && wrapperDllHandle != IntPtr.Zero)
				{
					_wrapperFuncExecutor = new WrapperFunctionExecutor(wrapperDllHandle);
				}

				return _wrapperFuncExecutor;
			}
			set
			{
				if (_wrapperFuncExecutor == null)
				{
					_wrapperFuncExecutor = value;
				}
			}
		}

		#endregion
	}
}
