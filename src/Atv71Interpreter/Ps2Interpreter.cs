using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Runtime.InteropServices;
using ArchitectureLayer.Architecture;

namespace Atv71Interpreter
{
	/// <summary>
	/// ps2Interpreter class
	/// </summary>
	public class Ps2Interpreter : IPs2InterpreterAtv71
	{
		public const string DefaultEnumIdFormat = "{0}_{1}";

		public const int ArrayFirstIndex = 0;

		private readonly Dictionary<IntPtr, string> _gpDllEntryDictionary;
		private Dictionary<int, IntPtr> _mDicoFamiliesByIndex;
		private Dictionary<int, IntPtr> _mDicoBlocksByIndex;
		private Dictionary<int, IntPtr> _mDicoAppFctsByIndex;
		private readonly Dictionary<string, RsxParameter> _mDicoParameterByMnemo;
		private readonly Dictionary<int, List<string>> _mDicoFamiliesWithMnemo;

		private readonly IKernel _kernel;

		private bool _mBPamInitialized;
		private bool _mBUmasInitialized;

		/// <summary>
		/// Initializes a new instances of the <see cref="Ps2Interpreter"/> class.
		/// </summary>
		public Ps2Interpreter(IKernel kernel)
		{
			_kernel = kernel;
			_mDicoFamiliesByIndex = new Dictionary<int, IntPtr>();
			_mDicoBlocksByIndex = new Dictionary<int, IntPtr>();
			_mDicoAppFctsByIndex = new Dictionary<int, IntPtr>();
			_mDicoParameterByMnemo = new Dictionary<string, RsxParameter>();
			_mDicoFamiliesWithMnemo = new Dictionary<int, List<string>>();
			_gpDllEntryDictionary = new Dictionary<IntPtr, string>();
		}

		/// <summary>
		/// List of read-only parameters that can't be modified
		/// </summary>
		private readonly List<string> _readOnlyParameters = new List<string>
		                                                    {
		                                                    	"L1A",
		                                                    	"L2A",
		                                                    	"L3A",
		                                                    	"L4A",
		                                                    	"L5A",
		                                                    	"L6A",
		                                                    	"L7A",
		                                                    	"L8A",
		                                                    	"L9A",
		                                                    	"L10A",
		                                                    	"L11A",
		                                                    	"L12A",
		                                                    	"L13A",
		                                                    	"L14A",
		                                                    	"AI1A",
		                                                    	"AI1R",
		                                                    	"AI2A",
		                                                    	"AI2R",
		                                                    	"AI3A",
		                                                    	"AI3R",
		                                                    	"AI4A",
		                                                    	"AV1A",
		                                                    };

		private IntPtr _mPParameterManagement = IntPtr.Zero;

		private IntPtr _mPDictionary = IntPtr.Zero;

		private readonly object _ps2InterpreterLock = new object();

		private IntPtr _mPUmasMailBox = IntPtr.Zero;

		/// <summary>
		/// Public and mutable, and not filled anywhere in this class.
		/// </summary>
		public Dictionary<string, int> DefaultValueAtv71 = new Dictionary<string, int>();

		/// <summary>
		/// The pam has been initialised
		/// </summary>
		/// <returns>True if initialized, else false</returns>
		public bool InitializePam(string gpFilePath, string gpDllPath, Dictionary<string, ushort> valueByMnemo)
		{
			try
			{
				var bReturn = false;
				//si les path sont relatif, intanciation du bon path
				if (_kernel != null)
				{
					// Relative paths are made absolute before any file access. Without a kernel
					// the paths are used as given.
					gpDllPath = _kernel.GetFullAbsoluteDataPath(null, gpDllPath);
					gpFilePath = _kernel.GetFullAbsoluteDataPath(null, gpFilePath);
				}

				// Old DLL copies are removed before a new one is created; reversing these steps
				// would delete the copy about to be loaded.
				CleanInstanceGP();
				lock (_ps2InterpreterLock)
				{
					_mPParameterManagement = CreateGpInstance(gpDllPath);
				}
				if (_mPParameterManagement != IntPtr.Zero)
				{
					// The order matters: the file is loaded before parameters are enumerated,
					// their types are read before values and ranges are updated, and possible
					// values depend on the parameter type.
					if (LoadDeviceDescription(gpFilePath, valueByMnemo))
					{
						//On lit la liste des parametres une fois le fichier gp chargé
						ReadParametersList();

						//Initialize parameter type and storage type
						InitializeParametersProperties();

						//Initialisation des valeurs des parametres
						UpdateParametersProperties(true);
						bReturn = true;
					}
					else
					{
						throw new ArgumentException("The pam Has not be instantiated Correctly");
					}
				}
				else
				{
					throw new ArgumentException("The pam Has not be instantiated Correctly");
				}

				_mBPamInitialized = bReturn;

				if (!_mBPamInitialized)
				{
					FinalizePam();
				}
			}
			catch (Exception /*e*/)
			{
				_mBPamInitialized = false;
			}
			return _mBPamInitialized;
		}

		/// <summary>
		/// Update parameters properties.
		/// </summary>
		public void UpdateParametersProperties()
		{
			try
			{
				UpdateParametersProperties(false, _mDicoParameterByMnemo);
			}
			catch (Exception /*e*/) { }
		}


		/// <summary>
		/// Gets if the parameter exists in this variant
		/// </summary>
		/// <param name="sMnemo">Parameter mnemonic</param>
		/// <returns>True if exists, else false</returns>
		public bool IsParameterExists(string sMnemo)
		{
			// The key is looked up as given: case-sensitive, and a null mnemonic throws.
			return _mDicoParameterByMnemo.ContainsKey(sMnemo);
		}

		/// <summary>
		/// Gets the number of decimals
		/// </summary>
		/// <param name="sMnemo">Parameter mnemonic</param>
		/// <returns>The number of decimals, or 0 if an error occured</returns>
		public uint GetParameterNumberOfDecimal(string sMnemo)
		{
			var iReturn = (uint)0;
			try
			{
				if (_mDicoParameterByMnemo.ContainsKey(sMnemo))
				{
					iReturn = _mDicoParameterByMnemo[sMnemo].NbDecimal;
				}
			}
			catch (Exception /*e*/) { }
			return iReturn;
		}

		public bool GetParameterNumberOfDecimal(string sMnemo, out uint numberOfDecimal)
		{
			var ret = false;
			numberOfDecimal = 0;
			try
			{
				RsxParameter parameter;
				// Unlike the single-argument overload, this queries the manager again and updates
				// the cache. It returns true only when the number of decimals has changed.
				if (_mDicoParameterByMnemo.TryGetValue(sMnemo, out parameter))
				{
					var iNumberOfDecimal = 0;
					Atv71ImportedWrapperMethods.get_number_of_decimals(_mPParameterManagement, ref iNumberOfDecimal, parameter.LogicalAddress);
					numberOfDecimal = (uint)iNumberOfDecimal;
					if (numberOfDecimal != parameter.NbDecimal)
					{
						ret = true;
						parameter.NbDecimal = numberOfDecimal;
					}
				}
			}
			catch (Exception /*e*/) { }
			return ret;
		} 

		/// <summary>
		/// Sets the parameter current value
		/// </summary>
		/// <param name="sMnemo">Parameter mnemonic</param>
		/// <param name="value">The value</param>
		public bool SetParameterCurrentValue(string sMnemo, int value)
		{
			var ret = false;
			try
			{
				// Mnemonics in the read-only list are skipped silently, and the method returns
				// false.
				if (!_readOnlyParameters.Contains(sMnemo))
				{
					RsxParameter oRsxParam;
					lock (_ps2InterpreterLock)
					{
						if (_mDicoParameterByMnemo.TryGetValue(sMnemo, out oRsxParam))
						{
							// Format16 clamps or wraps the value before it is compared with the
							// register.
							var newValue = Format16(value, oRsxParam);
							ushort currentValue = 0;

							// The register is written only when the read succeeds and the value
							// differs, so true means a real write was issued, not that the drive
							// accepted it.
							var success = Atv71ImportedWrapperMethods.read_value(_mPParameterManagement, ref currentValue, oRsxParam.LogicalAddress);
							if (success && newValue != currentValue)
							{
								Atv71ImportedWrapperMethods.write_value(_mPParameterManagement, newValue, oRsxParam.LogicalAddress);
								ret = true;
							}
						}
					}
				}
			}
			catch (Exception /*e*/) { }
			return ret;
		}

		/// <summary>
		/// Transforms an displayed value to a physical register value
		/// </summary>
		/// <param name="sMnemo"></param>
		/// <param name="sDispValue"></param>
		/// <returns></returns>
		public int TransformDisplayedValueToRealValue(string sMnemo, string sDispValue)
		{
			var iReturn = 0;
			try
			{
				// The text is parsed with invariant culture, so '.' is the decimal separator. Each
				// decimal scales by 10: "12.5" with 1 decimal gives 125, and rounding to int uses
				// banker's rounding, so "0.25" with 1 decimal gives 2.
				decimal dispValue = Convert.ToDecimal(sDispValue, CultureInfo.InvariantCulture);
				// Uses the cached decimal count; 0 if the mnemonic is unknown.
				uint nbDecimal = GetParameterNumberOfDecimal(sMnemo);
				for (int i = 0; i < nbDecimal; i++)
				{
					dispValue *= 10;
				}
				// Unparsable text, an unknown mnemonic with extra digits, or overflow of int all
				// end with 0 returned.
				iReturn = Convert.ToInt32(dispValue, CultureInfo.InvariantCulture);
			}
			catch (Exception /*e*/) { }
			return iReturn;
		}
		/// <summary>
		/// Transforms an physical register value to a displayed value
		/// </summary>
		/// <param name="sMnemo"></param>
		/// <param name="iRealValue"></param>
		/// <returns></returns>
		public string TransformRealValueToDisplayedValue(string sMnemo, int iRealValue)
		{
			var sReturn = string.Empty;
			try
			{
				decimal realValue = Convert.ToDecimal(iRealValue, CultureInfo.InvariantCulture);
				uint nbDecimal = GetParameterNumberOfDecimal(sMnemo);
				// The inverse scaling divides by 10 per decimal: 125 with 1 decimal gives "12.5".
				// An unknown mnemonic has 0 decimals and returns the value unchanged.
				for (int i = 0; i < nbDecimal; i++)
				{
					realValue /= 10;
				}
				sReturn = Convert.ToString(realValue, CultureInfo.InvariantCulture);
			}
			catch (Exception /*e*/) { }
			return sReturn;
		}

		/// <summary>
		/// Gets a list of all parameter possible value
		/// </summary>
		/// <param name="sMnemo">Parameter mnemonic</param>
		/// <returns>A list of all possible value, or null if an error occured</returns>
		public Dictionary<int, string> GetParameterPossibleValues(string sMnemo)
		{
			Dictionary<int, string> oReturn = null;
			try
			{
				if (_mDicoParameterByMnemo.ContainsKey(sMnemo))
				{
					// The cached dictionary itself is returned, so changes by the caller alter the
					// cache.
					oReturn = _mDicoParameterByMnemo[sMnemo].PossibleValues;
				}
			}
			catch (Exception /*e*/) { }
			return oReturn;
		}

		/// <summary>
		/// Gets the parameter unit
		/// </summary>
		/// <param name="sMnemo">Parameter mnemonic</param>
		/// <returns>The unit identifier, or null if an error occured</returns>
		public string GetParameterUnitId(string sMnemo)
		{
			string sReturn = null;
			try
			{
				if (_mDicoParameterByMnemo.ContainsKey(sMnemo))
				{
					sReturn = _mDicoParameterByMnemo[sMnemo].UnitName;
				}
			}
			catch (Exception /*e*/) { }
			return sReturn;
		}

		/// <summary>
		/// Gets the parameter current value
		/// </summary>
		/// <param name="sMnemo">Parameter mnemonic</param>
		/// <returns>The value, or 0 if an error occured</returns>
		public int GetParameterCurrentValue(string sMnemo)
		{
			RsxParameter oRsxParam = null;
			var iReturn = 0;
			try
			{
				if (_mDicoParameterByMnemo.TryGetValue(sMnemo, out oRsxParam))
				{
					// An unknown mnemonic and a real value of 0 both return 0.
					iReturn = _mDicoParameterByMnemo[sMnemo].CurrentValue;
				}
			}
			catch (Exception /*e*/) { }
			return iReturn;
		}

		/// <summary>
		/// Gets the parameter default value
		/// </summary>
		/// <param name="sMnemo">Parameter mnemonic</param>
		/// <returns>The value, or 0 if an error occured</returns>
		public int GetNumericalParameterDefaultValue(string sMnemo)
		{
			var iReturn = 0;
			try
			{
				if (_mDicoParameterByMnemo.ContainsKey(sMnemo))
				{
					iReturn = _mDicoParameterByMnemo[sMnemo].DefaultValue;
				}
			}
			catch (Exception /*e*/) { }
			return iReturn;
		}

		/// <summary>
		/// Gets a parameter unit ID
		/// </summary>
		/// <param name="sMnemo">Parameter mnemonic</param>
		/// <param name="unitId">Unit value</param>
		/// <returns>True if unit was change</returns>
		public bool GetParameterUnitId(string sMnemo, out string unitId)
		{
			var bReturn = false;
			unitId = string.Empty;
			try
			{
				RsxParameter rsxParam;
				if (_mDicoParameterByMnemo.TryGetValue(sMnemo, out rsxParam))
				{
					if (rsxParam.Type == Parameter.EnumType.NumericalType || rsxParam.Type == Parameter.EnumType.MixedType)
					{
						lock (_ps2InterpreterLock)
						{
							unitId = Atv71ImportedWrapperMethods.get_unit_mnemonic(_mPParameterManagement, rsxParam.LogicalAddress);
						}
						// True is returned only when the unit differs from the cached one; the new
						// unit is then stored. Other parameter types always give an empty unit and
						// false.
						if (unitId != rsxParam.UnitName)
						{
							bReturn = true;
							rsxParam.UnitName = unitId;
						}
					}
				}
			}
			catch (Exception /*e*/) { }
			return bReturn;
		}

		/// <summary>
		/// Enable possibility of have an parameter with value that's modify
		/// whem another parameter change (to all consistent between them)
		/// </summary>
		/// <returns>True If success</returns>
		public bool EnableConsistency()
		{
			var ret = false;
			try
			{
				lock (_ps2InterpreterLock)
				{
					ret = Atv71ImportedWrapperMethods.enable_consistency(_mPParameterManagement);
				}
			}
			catch (Exception /*e*/) { }
			return ret;
		}

		/// <summary>
		/// Disable possibility of have an parameter with value that's modify
		/// whem another parameter change.
		/// </summary>
		/// <returns>True If success</returns>
		public bool DisableConsistency()
		{
			var ret = false;
			try
			{
				lock (_ps2InterpreterLock)
				{
					ret = Atv71ImportedWrapperMethods.disable_consistency(_mPParameterManagement);
				}
			}
			catch (Exception /*e*/) { }
			return ret;
		}

		/// <summary>
		/// The pam has to be Finalized
		/// </summary>
		public void FinalizePam()
		{
			try
			{
				//Anular el diccionario de familias.
				foreach (KeyValuePair<int, IntPtr> pair in _mDicoFamiliesByIndex)
				{
					Atv71ImportedWrapperMethods.release_family(_mPDictionary, pair.Value);
				}
				_mDicoFamiliesByIndex.Clear();
				// The three index maps are emptied here, so a later InitializePam can fill them
				// again.

				//Anular el diccionario de bloques.
				foreach (KeyValuePair<int, IntPtr> pair in _mDicoBlocksByIndex)
				{
					Atv71ImportedWrapperMethods.release_block(_mPDictionary, pair.Value);
				}
				_mDicoBlocksByIndex.Clear();

				//Anular el diccionario de funciones aplicativas
				foreach (KeyValuePair<int, IntPtr> pair in _mDicoAppFctsByIndex)
				{
					Atv71ImportedWrapperMethods.release_DIC_applicative_function(_mPDictionary, pair.Value);
				}
				_mDicoAppFctsByIndex.Clear();

				//Destruir la instancia del gestor de parametros
				DestroyInstanceGp(_mPParameterManagement);
				_mPParameterManagement = IntPtr.Zero;

				//Limpiando el diccionario de parametros
				_mDicoParameterByMnemo.Clear();

				//Limpiando el diccionario de familias
				_mDicoFamiliesWithMnemo.Clear();
			}
			catch (Exception /*e*/) { }
		}

		#region Private methods (load gp, read files...)

		/// <summary>
		/// Load device description
		/// </summary>
		/// <param name="xmlPath">File to be loaded</param>
		/// <param name="valueByMnemo">List of register to change the value</param>
		/// <returns>True if we load the file correctly</returns>
		private bool LoadDeviceDescription(string xmlPath, Dictionary<string, ushort> valueByMnemo)
		{
			var bRet = true;
			var sFileContent = File.ReadAllText(xmlPath);
			// The whole file content is passed as text together with its character count.
			bRet = Atv71ImportedWrapperMethods.load_device_description(_mPParameterManagement, sFileContent, sFileContent.Length);
			if (valueByMnemo != null)
			{
				foreach (var pair in valueByMnemo)
				{
					ushort usLogicalAddress = 0;
					var usValue = pair.Value;
					var sMnemo = pair.Key;
					// The && short-circuits, so after the first failure no further address lookups
					// or writes are made, and the method returns false.
					bRet = bRet && Atv71ImportedWrapperMethods.get_address(_mPParameterManagement, ref usLogicalAddress, sMnemo);
					// Overrides from valueByMnemo are written straight after loading, before the
					// parameter list is read, so ranges and current values reflect them.
					bRet = bRet && Atv71ImportedWrapperMethods.write_value(_mPParameterManagement, usValue, usLogicalAddress);
				}
			}

			return bRet;
		}

		/// <summary>
		/// Read parameters list
		/// </summary>
		private void ReadParametersList()
		{
			// The dictionary pointer is kept because FinalizePam releases families, blocks and
			// applicative functions through it.
			var pDictionary = Atv71ImportedWrapperMethods.get_dictionary(_mPParameterManagement);
			_mPDictionary = pDictionary;
			if (IntPtr.Zero != pDictionary)
			{
				//Leyendo las familias de parametros en el diccionario
				var nbFam = Atv71ImportedWrapperMethods.get_number_of_families(pDictionary);
				for (var iFam = 0; iFam < nbFam; ++iFam)
				{
					var pFamily = Atv71ImportedWrapperMethods.get_family(pDictionary, iFam);
					if (IntPtr.Zero != pFamily)
					{
						//Rellenado de la lista de parametros
						GetParametersFromFamily(pFamily);
						// Each non-null handle is stored by index so FinalizePam can release it; a
						// null handle is skipped and never released.
						_mDicoFamiliesByIndex[iFam] = pFamily;
						// The returned count is discarded here.
						Atv71ImportedWrapperMethods.get_FAM_number_of_parameters(_mDicoFamiliesByIndex[iFam]);
					}
				}

				//leyendo los bloques en el diccionario
				var nbBlocks = Atv71ImportedWrapperMethods.get_number_of_blocks(pDictionary);
				for (var iBlock = 0; iBlock < nbBlocks; ++iBlock)
				{
					// Block indexes are passed as a byte, so an index of 256 or more would wrap to
					// 0 through 255.
					var pBlock = Atv71ImportedWrapperMethods.get_a_block(pDictionary, (byte)iBlock);
					if (IntPtr.Zero != pBlock)
					{
						//Rellenado de la lista de parametros
						GetParamtersFromBlock(pBlock, iBlock);
						_mDicoBlocksByIndex[iBlock] = pBlock;
						Atv71ImportedWrapperMethods.get_DB_number_of_parameters(_mDicoBlocksByIndex[iBlock]);
					}
				}

				//leyendo las funciones aplicativas en el diccionario
				var nbAppFct = Atv71ImportedWrapperMethods.get_number_of_applicative_functions(pDictionary);
				for (var iAppFct = 0; iAppFct < nbAppFct; ++iAppFct)
				{
					var pAppFct = Atv71ImportedWrapperMethods.get_DIC_applicative_function(pDictionary, iAppFct);
					if (IntPtr.Zero != pAppFct)
					{
						//Rellenado de la lista de parametros
						GetParamtersFromAppFct(pAppFct);
						_mDicoAppFctsByIndex[iAppFct] = pAppFct;
						Atv71ImportedWrapperMethods.get_APF_number_of_parameters(_mDicoAppFctsByIndex[iAppFct]);
					}
				}
			}
		}

		/// <summary>
		/// Gets the parameters from family
		/// </summary>
		/// <param name="pFamily">The pointer on family</param>
		private void GetParametersFromFamily(IntPtr pFamily)
		{
			var nbParametersInFam = Atv71ImportedWrapperMethods.get_FAM_number_of_parameters(pFamily);
			for (var iIndex = 0; iIndex < nbParametersInFam; ++iIndex)
			{
				ushort iLogicaladdress = 0;
				Atv71ImportedWrapperMethods.get_FAM_parameter_address_by_index(pFamily, ref iLogicaladdress, iIndex);
				var sMnemoCmd = Atv71ImportedWrapperMethods.get_mnemonic(_mPParameterManagement, iLogicaladdress);
				// "XXX" with or without a trailing space marks an unused slot and is never added
				// as a parameter.
				if (!sMnemoCmd.Equals("XXX") && !sMnemoCmd.Equals("XXX "))
				{
					var idFamily = Atv71ImportedWrapperMethods.get_FAM_identifier(pFamily);
					//Memorization de l'association famille/mnemo
					if (!_mDicoFamiliesWithMnemo.ContainsKey(idFamily))
					{
						_mDicoFamiliesWithMnemo.Add(idFamily, new List<string>());
					}
					// A mnemonic seen twice in one family is added to its list twice.
					_mDicoFamiliesWithMnemo[idFamily].Add(sMnemoCmd);

					// Families, blocks and applicative functions can list the same mnemonic. The
					// first source creates the entry and later ones only add their own location,
					// so the logical address always comes from the first source.
					if (_mDicoParameterByMnemo.ContainsKey(sMnemoCmd))
					{
						_mDicoParameterByMnemo[sMnemoCmd].Family = idFamily;
						_mDicoParameterByMnemo[sMnemoCmd].FamilyIndex = iIndex;
					}
					else
					{
						//limpiando la estructura
						var newParameter = new RsxParameter();
						newParameter.LogicalAddress = iLogicaladdress;
						newParameter.Mnemo = sMnemoCmd;
						newParameter.Family = idFamily;
						newParameter.FamilyIndex = iIndex;

						_mDicoParameterByMnemo.Add(newParameter.Mnemo, newParameter);
					}
				}
			}
		}

		/// <summary>
		/// Gets parameters from application function
		/// </summary>
		/// <param name="pAppFct">The application function pointer</param>
		private void GetParamtersFromAppFct(IntPtr pAppFct)
		{
			var nbParamInAppFct = Atv71ImportedWrapperMethods.get_APF_number_of_parameters(pAppFct);
			for (var iIndex = 0; iIndex < nbParamInAppFct; ++iIndex)
			{
				ushort iLogicaladdress = 0;
				Atv71ImportedWrapperMethods.get_APF_parameter_address_by_index(pAppFct, ref iLogicaladdress, iIndex);
				var sMnemoCmd = Atv71ImportedWrapperMethods.get_mnemonic(_mPParameterManagement, iLogicaladdress);
				if (!sMnemoCmd.Equals("XXX") && !sMnemoCmd.Equals("XXX "))
				{
					if (_mDicoParameterByMnemo.ContainsKey(sMnemoCmd))
					{
						_mDicoParameterByMnemo[sMnemoCmd].AppFct = Atv71ImportedWrapperMethods.get_APF_identifier(pAppFct);
						_mDicoParameterByMnemo[sMnemoCmd].AppFctIndex = iIndex;
					}
					else
					{
						var newParameter = new RsxParameter();
						newParameter.LogicalAddress = iLogicaladdress;
						newParameter.Mnemo = sMnemoCmd;
						newParameter.AppFct = Atv71ImportedWrapperMethods.get_APF_identifier(pAppFct);
						newParameter.AppFctIndex = iIndex;

						_mDicoParameterByMnemo.Add(newParameter.Mnemo, newParameter);
					}
				}
			}
		}

		/// <summary>
		/// Initialize parameters properties (Parameter Type and Storage Type)
		/// </summary>
		private void InitializeParametersProperties()
		{
			foreach (var pair in _mDicoParameterByMnemo)
			{
				var newParameter = pair.Value;
				if (newParameter != null)
				{
					var iParameterType = 0;
					var iSafeguardType = 0;
					var iStorageType = 0;

					var bSucess = Atv71ImportedWrapperMethods.get_types(
						_mPParameterManagement, ref iParameterType, ref iSafeguardType, ref iStorageType, newParameter.LogicalAddress);
					if (bSucess)
					{
						switch (iParameterType)
						{
							case (int)Atv71ImportedWrapperMethods.EnumRsxParamType.C_NUM:
								newParameter.Type = Parameter.EnumType.NumericalType;
								break;
							case (int)Atv71ImportedWrapperMethods.EnumRsxParamType.C_LIST:
								newParameter.Type = Parameter.EnumType.ListType;
								break;
							case (int)Atv71ImportedWrapperMethods.EnumRsxParamType.C_MIXED:
								newParameter.Type = Parameter.EnumType.MixedType;
								break;
							case (int)Atv71ImportedWrapperMethods.EnumRsxParamType.C_REG:
								newParameter.Type = Parameter.EnumType.RegisterType;
								break;
							case (int)Atv71ImportedWrapperMethods.EnumRsxParamType.C_MULTLIST:
								newParameter.Type = Parameter.EnumType.MultipleListType;
								break;
							case (int)Atv71ImportedWrapperMethods.EnumRsxParamType.C_UNDEFINED:
							case (int)Atv71ImportedWrapperMethods.EnumRsxParamType.C_BIT:
							// Bit and undefined types fall into UnknownType, so they get no unit
							// and no possible values.
							default:
								newParameter.Type = Parameter.EnumType.UnknownType;
								break;
						}

						switch (iSafeguardType)
						{
							case (int)Atv71ImportedWrapperMethods.EnumRsxSafeguardType.C_SG_MON:
								newParameter.SafetyType = Parameter.EnumSafetyType.MonitoringSafetyType;
								break;
							case (int)Atv71ImportedWrapperMethods.EnumRsxSafeguardType.C_SG_SET:
								newParameter.SafetyType = Parameter.EnumSafetyType.SettingSafetyType;
								break;
							case (int)Atv71ImportedWrapperMethods.EnumRsxSafeguardType.C_SG_CONF:
								newParameter.SafetyType = Parameter.EnumSafetyType.ConfigSafetyType;
								break;
							case (int)Atv71ImportedWrapperMethods.EnumRsxSafeguardType.C_SG_CMD:
								newParameter.SafetyType = Parameter.EnumSafetyType.CommandSafetyType;
								break;
							case (int)Atv71ImportedWrapperMethods.EnumRsxSafeguardType.C_SG_IDENT:
								newParameter.SafetyType = Parameter.EnumSafetyType.IdentSafetyType;
								break;
							default:
								newParameter.SafetyType = Parameter.EnumSafetyType.UnknownSafetyType;
								break;
						}

						switch (iStorageType)
						{
							case (int)Atv71ImportedWrapperMethods.EnumRsxStorageType.C_SAV_EEP_CUS:
								newParameter.StorageType = Parameter.EnumStorageType.EepcustomerStorageType;
								break;
							case (int)Atv71ImportedWrapperMethods.EnumRsxStorageType.C_SAV_EEP_POW:
								newParameter.StorageType = Parameter.EnumStorageType.EeppowerStorageType;
								break;
							case (int)Atv71ImportedWrapperMethods.EnumRsxStorageType.C_SAV_EEP_CTRL:
								newParameter.StorageType = Parameter.EnumStorageType.EepctrlStorageType;
								break;
							default:
								// Any storage code not matched above is treated as RAM storage.
								newParameter.StorageType = Parameter.EnumStorageType.RamStorageType;
								break;
						}
						
						var bSigned = false;
						Atv71ImportedWrapperMethods.is_signed(_mPParameterManagement, ref bSigned, newParameter.LogicalAddress);
						// "ETCO" is always treated as unsigned whatever the manager reports. The
						// non-short-circuit & still yields false for that key.
						newParameter.IsSigned = pair.Key != "ETCO" & bSigned;
						newParameter.ValueType = newParameter.IsSigned ? Parameter.EnumValueType.Signed : Parameter.EnumValueType.Unsigned;
					}
				}
			}
		}

		/// <summary>
		/// Update the values of all the parameters from pam.
		/// </summary>
		/// <param name="bFirstTime">If first time read basic value (such as min and max value)</param>
		private void UpdateParametersProperties(bool bFirstTime)
		{
			UpdateParametersProperties(bFirstTime, _mDicoParameterByMnemo);
		}


		/// <summary>
		/// Update the values of all the parameters from pam.
		/// </summary>
		/// <param name="bFirstTime">If first time read basic value (such as min and max value)</param>
		/// <param name="parametersToUpdate">The parameters to update</param>
		private void UpdateParametersProperties(bool bFirstTime, IEnumerable<KeyValuePair<string, RsxParameter>> parametersToUpdate)
		{
			// The lock is re-entered by the update helpers on the same thread, which C# monitors
			// allow.
			lock (_ps2InterpreterLock)
			{
				//Upadte all parameters that are in the dictionary
				foreach (var pair in parametersToUpdate)
				{
					var newParameter = pair.Value;
					if (newParameter != null)
					{
						UpdateMinAndMaxValueParameter(newParameter);
						UpdateDefaultValueParameter(newParameter);
						UpdateUnitNameParameter(newParameter);
						UpdateNbDecimalParameter(newParameter);
						UpdateCurrentValue(newParameter);

						if (newParameter.Type == Parameter.EnumType.ListType ||
							newParameter.Type == Parameter.EnumType.MixedType ||
							newParameter.Type == Parameter.EnumType.MultipleListType)
						{
							UpdatePossibleValues(newParameter);
						}

						if (bFirstTime)
						{
							UpdateEepromGpZoneParameter(newParameter);
						}
					}
				}
			}
		}

		#region Update Methodes
		private void UpdateMinAndMaxValueParameter(Parameter param)
		{
			lock (_ps2InterpreterLock)
			{
				ushort minValue = 0;
				ushort maxValue = 0;
				Atv71ImportedWrapperMethods.get_range(_mPParameterManagement, ref minValue, ref maxValue, param.LogicalAddress);
				param.MinValue = Unformat16(minValue, param);
				param.MaxValue = Unformat16(maxValue, param);
			}
		}

		private void UpdateDefaultValueParameter(Parameter param)
		{
			ushort defaultValue = 0;
			var success = false;
			Atv71ImportedWrapperMethods.get_default_value(_mPParameterManagement, ref success, ref defaultValue, param.LogicalAddress);
			// When no default exists, 0 is stored as the default value.
			param.DefaultValue = success ? Unformat16(defaultValue, param) : 0;
		}

		private void UpdateEepromGpZoneParameter(Parameter param)
		{
			ushort defaultValue = 0;
			Atv71ImportedWrapperMethods.get_eeprom_gp_zone_mask_value(_mPParameterManagement, ref defaultValue, param.LogicalAddress);
			// The mask is cast straight to the zone enum with no range check.
			param.EepromGetZoneValue = (Parameter.EnumEepromgpZoneType)Unformat16(defaultValue, param);
		}

		private void UpdateUnitNameParameter(Parameter param)
		{
			// Only numerical and mixed parameters carry a unit; others keep their current
			// UnitName.
			if ((GetParameterType(param.Mnemo) == Parameter.EnumType.NumericalType) ||
				(GetParameterType(param.Mnemo) == Parameter.EnumType.MixedType))
			{
				param.UnitName = Atv71ImportedWrapperMethods.get_unit_mnemonic(_mPParameterManagement, param.LogicalAddress);
			}
		}

		private void UpdateNbDecimalParameter(Parameter param)
		{
			var iNumberOfDecimal = 0;
			Atv71ImportedWrapperMethods.get_number_of_decimals(_mPParameterManagement, ref iNumberOfDecimal, param.LogicalAddress);

			param.NbDecimal = (uint)iNumberOfDecimal;
		}

		private void UpdateCurrentValue(Parameter param)
		{
			ushort currentValue = 0;
			Atv71ImportedWrapperMethods.read_value(_mPParameterManagement, ref currentValue, param.LogicalAddress);
			param.CurrentValue = Unformat16(currentValue, param);
		}

		private void UpdatePossibleValues(Parameter param)
		{
			var authorizedValues = new Dictionary<int, string>();
			var sDictonaryName = string.Empty;
			if (GetParameterAuthorizedValues(param.Mnemo, out authorizedValues, out sDictonaryName))
			{
				//control for each enum id if enum instance id is null, if it is we put mnemo_id instead
				foreach (int key in new List<int>(authorizedValues.Keys))
				{
					if (String.IsNullOrEmpty(authorizedValues[key]))
					{
						// An empty label becomes mnemonic_value, for example "ACC_3" for value 3,
						// so every allowed value has a name.
						authorizedValues[key] = String.Format(CultureInfo.InvariantCulture, DefaultEnumIdFormat, param.Mnemo, key);
					}
				}
				param.PossibleValues = authorizedValues;
				param.PossibleValuesDicoName = sDictonaryName;
			}
		}

		private void SetOneListMnemonic(int iIndex, ushort usLogicalAddress, ref string sDicoName, ref Dictionary<int, string> dicoValues)
		{
			var sListMnemo = Atv71ImportedWrapperMethods.get_one_list_mnemonic(_mPParameterManagement, iIndex, usLogicalAddress);
			if (sListMnemo != null)
			{
				// List mnemonics have the form dictionary#label. The part before '#' names the
				// label dictionary, and the last one read is kept.
				var iSharpPos = sListMnemo.IndexOf('#');
				if (iSharpPos > 0)
				{
					sDicoName = sListMnemo.Substring(0, iSharpPos);
					// A repeated index in the list would make Add throw and end the update.
					dicoValues.Add(iIndex, sListMnemo.Substring(iSharpPos + 1));
				}
				else
				{
					// A label equal to the parameter's own mnemonic is left out; this occurs for
					// multiple-list parameters.
					if (!sListMnemo.Equals(Atv71ImportedWrapperMethods.get_mnemonic(_mPParameterManagement, usLogicalAddress))) //special case (value for multiple list parameters)
					{
						dicoValues.Add(iIndex, sListMnemo);
					}
				}
			}
		}

		private bool GetParameterAuthorizedValues(string sMnemo, out Dictionary<int, string> dicoValues, out string sDicoName)
		{
			var retBool = false;
			dicoValues = new Dictionary<int, string>();
			sDicoName = string.Empty;
			// The indexer throws for an unknown mnemonic; callers only pass mnemonics taken from
			// the dictionary.
			var p = _mDicoParameterByMnemo[sMnemo];
			var iValue = 0;
			switch (p.Type)
			{
				case Parameter.EnumType.ListType:
				case Parameter.EnumType.MultipleListType:
					var ali = GetPossibleListValues(_mPParameterManagement, p.LogicalAddress);
					if (ali != null)
					{
						foreach (var i in ali)
						{
							SetOneListMnemonic(i, p.LogicalAddress, ref sDicoName, ref dicoValues);
						}
						retBool = true;
					}
					break;
				case Parameter.EnumType.MixedType:
					var bRet = Atv71ImportedWrapperMethods.get_number_of_mixed_mnemonics(_mPParameterManagement, ref iValue, p.LogicalAddress);
					if (bRet)
					{
						for (var i = 0; i < iValue; i++)
						{
							ushort specificValue = 0;
							var sMixMnemo = Atv71ImportedWrapperMethods.get_one_mixed_specific_value(_mPParameterManagement, ref specificValue, i, p.LogicalAddress);
							AddUnformat16SharpToDico(specificValue, p, sMixMnemo, ref sDicoName, ref dicoValues);
						}
						retBool = true;
					}
					break;
			}
			// With no '#' prefix found, the parameter's own mnemonic names the label dictionary.
			if (string.IsNullOrEmpty(sDicoName))
			{
				sDicoName = p.Mnemo;
			}
			return retBool;
		}


		private void AddUnformat16SharpToDico(ushort specificValue, Parameter param, string mnemo, ref string sDicoName, ref Dictionary<int, string> dicoValues)
		{
			// With no '#', iSharpPos is -1 and Substring(0) keeps the whole mnemonic as the label.
			var iSharpPos = mnemo.IndexOf('#');
			if (iSharpPos > 0)
			{
				sDicoName = mnemo.Substring(0, iSharpPos);
			}
			// Mixed values are keyed by the unformatted specific value, not by their position; two
			// equal values would make Add throw.
			dicoValues.Add(Unformat16(specificValue, param), mnemo.Substring(iSharpPos + 1));
		}
		#endregion

		/// <summary>
		/// Deformat a value
		/// </summary>
		/// <param name="value">The value to deformat</param>
		/// <param name="param">The parameter</param>
		/// <returns>The deformat value</returns>
		private int Unformat16(ushort value, Parameter param)
		{
			// Unsigned parameters return the raw 16-bit value; signed parameters are
			// sign-extended from 16 bits.
			if (!param.IsSigned)
			{
				return value;
			}
			return unchecked((short)value);
		}

		/// <summary>
		/// Format a value
		/// </summary>
		/// <param name="value">The value to format</param>
		/// <param name="param">The parameter</param>
		/// <returns>The format value</returns>
		private ushort Format16(int value, Parameter param)
		{
			ushort retValue;
			if (param.IsSigned)
			{
				if (value < short.MinValue)
				{
					retValue = unchecked((ushort)short.MinValue);
				}
				else
				{
					if (value > short.MaxValue)
					{
						retValue = ushort.MaxValue / 2;
					}
					else
					{
						retValue = (ushort)value;
					}
				}
			}
			else
			{
				retValue = (ushort)value;
			}
			return retValue;
		}

		/// <summary>
		/// Gets a paramter type
		/// </summary>
		/// <param name="sMnemo">paramter mnemonic</param>
		/// <returns>The parameter type</returns>
		private Parameter.EnumType GetParameterType(string sMnemo)
		{
			var iReturn = Parameter.EnumType.UnknownType;
			if (_mDicoParameterByMnemo.ContainsKey(sMnemo))
			{
				iReturn = _mDicoParameterByMnemo[sMnemo].Type;
			}
			return iReturn;
		}

		/// <summary>
		/// Allow us to delete the GP from isolated storage
		/// </summary>
		private void CleanInstanceGP()
		{
			try
			{
				// Every file in this user and assembly store is deleted, including DLL copies from
				// earlier instances. Each failed delete is ignored so one locked file does not
				// stop the rest.
				using (IsolatedStorageFile gpStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null))
				{
					foreach (var path in gpStore.GetFileNames("*"))
					{
						try
						{
							gpStore.DeleteFile(path);
						}
						catch (Exception /*e*/)
						{
						}
					}
				}
			}
			catch (Exception /*e*/)
			{
			}
		}

		private IntPtr CreateGpInstance(string gpDllPath)
		{
			var pam = IntPtr.Zero;

			var fullPath = _kernel?.GetFullAbsoluteDataPath(null, gpDllPath) ?? gpDllPath;
			// The parameter manager DLL is copied into a randomly named file in per-user,
			// per-assembly isolated storage and loaded from that copy, so the source file is only
			// read.
			var directoryInfo = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
			// A random name keeps each instance's copy separate from copies left by earlier loads.
			var gpDllEntry = Path.GetRandomFileName();
			using (var coffreFort = new IsolatedStorageFileStream(gpDllEntry, FileMode.Create, directoryInfo))
			{
				// The native loader needs a real file path, so the stream's non-public full-path
				// field is read by reflection; if the field is absent, f and mFullPath stay null.
				var f = coffreFort.GetType().GetField("m_FullPath", BindingFlags.NonPublic | BindingFlags.Instance);
				var mFullPath = f?.GetValue(coffreFort).ToString();

				using (var dll = new FileStream(fullPath, FileMode.Open,
				                                FileAccess.Read, FileShare.Read))
				{
					var byteArray = new byte[dll.Length];
					dll.Read(byteArray, 0, (int)dll.Length);
					coffreFort.Write(byteArray, 0, (int)dll.Length);
					// The copy is closed before pam_create_instance so the whole DLL is on disk
					// when the native side opens it.
					coffreFort.Close();
					dll.Close();
				}
				// The copy's path is only used after the stream is closed; a zero handle means
				// loading failed and no entry is recorded. Where the runtime hides the copy's path
				// (Mono has no such field), the library is loaded from its own file.
				pam = Atv71ImportedWrapperMethods.pam_create_instance(mFullPath ?? fullPath);
				if (pam != IntPtr.Zero)
				{
					// The handle is mapped to the copy's file name so DestroyInstanceGp can delete
					// that copy later.
					_gpDllEntryDictionary.Add(pam, gpDllEntry);
				}
			}

			return pam;
		}

		private void DestroyInstanceGp(IntPtr pParameterManagement)
		{
			try
			{
				if (_kernel != null)
				{
					// The isolated storage copy is deleted here only when the data folder is
					// zipped; otherwise CleanInstanceGP removes old copies at the next
					// initialisation.
					if (_kernel.FilesManager.DataFolderZipped)
					{
						if (_gpDllEntryDictionary.ContainsKey(pParameterManagement))
						{
							var gpDllEntry = _gpDllEntryDictionary[pParameterManagement];
							_kernel.FilesManager.DeleteIsolatedStorageFile(gpDllEntry);
						}
					}
				}

				Atv71ImportedWrapperMethods.pam_destroy_instance(pParameterManagement);
			}
			catch (Exception)
			{
			}
			finally
			{
				// The entry is removed in finally, so the map is cleared even when deleting the
				// copy or destroying the instance throws.
				_gpDllEntryDictionary.Remove(pParameterManagement);
			}
		}

		/// <summary>
		/// Gets the parameter from block
		/// </summary>
		/// <param name="pBlock">The pointer on block</param>
		/// <param name="blockIndex">The block number</param>
		private void GetParamtersFromBlock(IntPtr pBlock, int blockIndex)
		{
			var iLogicalAdress = Atv71ImportedWrapperMethods.get_first_parameter_logical_address(pBlock);
			var nbParamInBlock = Atv71ImportedWrapperMethods.get_DB_number_of_parameters(pBlock);
			for (ushort iIndex = 0; iIndex < nbParamInBlock; ++iIndex)
			{
				// Block parameters use consecutive logical addresses from the block's first
				// address. The address stored is looked up again from the mnemonic, so it can
				// differ from first address plus index.
				var sMnemoCmd = Atv71ImportedWrapperMethods.get_mnemonic(_mPParameterManagement, (ushort)(iLogicalAdress + iIndex));
				ushort iLogicalAddr = 0;
				Atv71ImportedWrapperMethods.get_address(_mPParameterManagement, ref iLogicalAddr, sMnemoCmd);

				if (!sMnemoCmd.Equals("XXX") && !sMnemoCmd.Equals("XXX "))
				{
					if (_mDicoParameterByMnemo.ContainsKey(sMnemoCmd))
					{
						_mDicoParameterByMnemo[sMnemoCmd].Block = blockIndex;
						_mDicoParameterByMnemo[sMnemoCmd].BlockIndex = iIndex;
					}
					else
					{
						//Nettoyage de la structure
						var newParameter = new RsxParameter();
						newParameter.LogicalAddress = iLogicalAddr;
						newParameter.Mnemo = sMnemoCmd;
						newParameter.Block = blockIndex;
						newParameter.BlockIndex = iIndex;

						_mDicoParameterByMnemo.Add(newParameter.Mnemo, newParameter);
					}
				}
			}
		}

		/// <summary>
		/// Gets the list of possible list values.
		/// </summary>
		/// <param name="ipam">The pam instance.</param>
		/// <param name="logicAddress">The logic address.</param>
		/// <returns>The list of possible list values.</returns>
		private int[] GetPossibleListValues(IntPtr ipam, ushort logicAddress)
		{
			var pListValues = new IntPtr();
			var retArray = new int[] { };

			var iNbElements = 0;
			var bRet = Atv71ImportedWrapperMethods.get_possible_list_values(ipam, ref iNbElements, ref pListValues, logicAddress);
			if (bRet)
			{
				// The native array is copied into managed memory and then freed, so the returned
				// array stays valid. On failure an empty array is returned, never null.
				retArray = new int[iNbElements];
				Marshal.Copy(pListValues, retArray, ArrayFirstIndex, iNbElements);
				Atv71ImportedWrapperMethods.release_possible_list_values(ref pListValues);
			}
			return retArray;
		}

		#endregion // Private methods (load gp, read files...)
	}
}
