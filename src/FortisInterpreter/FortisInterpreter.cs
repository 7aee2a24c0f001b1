/*
 * Wraps a native parameter-management library, reached through a separately loaded wrapper
 * library, and exposes a device's parameters by mnemonic. InitializePam loads the wrapper and
 * creates a native management instance. It feeds that instance the device identification values
 * and caches the mnemonic list. FinalizePam destroys the instance and unloads the wrapper. Queries
 * go through a one-entry cache, currentParameter, which GetParameterInfo rebuilds from several
 * native calls whenever a different mnemonic is requested. Writes convert between signed values
 * and raw 32-bit words, then fetch the lists of parameters whose values or visibility the native
 * consistency rules changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;
using ArchitectureLayer.Architecture;
using CommonParameterTemplates;
using CommonDtmInterfaces;
using CommonDtmShared;
using FortisInterpreter.src;
using System.Runtime.Remoting.Activation;
using System.Linq;

namespace FortisInterpreter
{
    /// <summary>
    /// Holds exactly one native management handle and one wrapper handle per object, so each device
    /// description in use needs its own instance. Most public members take AccessLock and absorb
    /// exceptions, returning zero, an empty string, false or null instead of throwing.
    /// </summary>
    public class FortisInterpreter : IFortisInterpreter, IDtmInterpreter
    {
        /// <summary>
        /// Set by DisableConsistency to the native result and cleared by EnableConsistency. While
        /// it is true, SetParameterCurrentValue skips refreshing the modified and visibility lists.
        /// </summary>
        public bool ConsistencyDisabled { get; private set; }
        private IKernel kernel;
        /// <summary>
        /// Guards the native handle, the currentParameter cache and the change lists. Monitor locks
        /// are reentrant, so public methods that call one another while holding it do not deadlock.
        /// </summary>
        private object AccessLock = new object();
        /// <summary>
        /// Native management instance returned by CreatePamInstance. IntPtr.Zero means no instance
        /// exists, and several methods check for it before calling into the library.
        /// </summary>
        IntPtr m_pParamterManagement = IntPtr.Zero;
        /// <summary>
        /// Handle of the loaded wrapper library; every native entry point is resolved through it.
        /// It must stay loaded as long as m_pParamterManagement is in use, which is why FinalizePam
        /// destroys the instance before unloading it.
        /// </summary>
        private IntPtr wrapperDllHandle = IntPtr.Zero;
        /// <summary>
        /// Mnemonic list filled once by ReadParametersList and kept across later InitializePam
        /// calls. While it is null, TransformRealValueToDisplayedValue accepts any mnemonic.
        /// </summary>
        List<string> lMnemos;
        /// <summary>
        /// Mnemonics that SetParameterCurrentValue will not write, unless they are "COD" or also
        /// appear in _monitoredSettingsParameters.
        /// </summary>
        private List<String> _monitoredParameters = new List<string>();
        /// <summary>
        /// Exceptions to the monitored list: a mnemonic listed here stays writable even when it is
        /// also monitored.
        /// </summary>
        private List<String> _monitoredSettingsParameters = new List<string>();

        private readonly List<string> MonitoredSettingsParamList = new List<string>() { "RPI", "R1", "R2", "R3", "AO1", "AO2", "DO1", "RLS", "PTO" };

        /// <summary>
        /// One-entry cache keyed by Mnemo. A query for the same mnemonic reuses it; any other
        /// mnemonic replaces it through GetParameterInfo. Setting it to null, or changing its
        /// Mnemo, forces the next query to read fresh values from the native instance.
        /// </summary>
        DtmParameter currentParameter = new DtmParameter();
        /// <summary>
        /// Mnemonics the native consistency rules changed during the last write. Each refresh
        /// clears the old list in place before assigning a new one.
        /// </summary>
        List<String> listParamModifiedLastWriting = new List<string>();
        /// <summary>
        /// Mnemonics whose visibility changed during the last write; it is refreshed the same way
        /// as listParamModifiedLastWriting.
        /// </summary>
        List<String> _listParamVisibilityLastWriting = new List<string>();
        public List<string> ParameterMnemos
        {
            get { return lMnemos; }
        }
        /// <summary>
        /// Maps a native instance handle to an extracted file. When the data folder is zipped,
        /// FinalizePam deletes that file from isolated storage.
        /// </summary>
        Dictionary<IntPtr, string> m_gpDLL;
        const ushort ShadowC1CtValue = 76;

        /// <summary>
        /// the constructor
        /// </summary>
        /// <param name="_kernel"></param>
        public FortisInterpreter(IKernel _kernel)
        {
            // kernel may be null. InitializePam and FinalizePam then skip the zipped-data
            // handling, and ExtractDllPathsFromZip returns an empty string.
            kernel = _kernel;
            m_gpDLL = new Dictionary<IntPtr, string>();
        }

        /// <summary>
        /// Created in InitializePam from the wrapper handle. Any method that uses it before that
        /// throws NullReferenceException, which most of them absorb.
        /// </summary>
        WrapperFunctionExecutor _wrapperFuncExecutor;

        string wrapperPath;

        #region methodes API : IDtmPamInterpreter

        /// <summary>
        /// Initialize the Pam for device selection
        /// </summary>
        /// <param name="gpDllPath">path of dll</param>
        /// <returns></returns>
        public bool InitializePam(string gpDllPath, 
                                  ushort ncvValue, 
                                  ushort vcalValue, 
                                  ushort spnValue, 
                                  ushort SFE1Value, 
                                  ushort SFE2Value, 
                                  ushort SFE3Value, 
                                  ushort SFE4Value, 
                                  ushort PWVUValue, 
                                  ushort C1CTValue, 
                                  string ProductName, 
                                  ushort pn0Value, 
                                  ushort pn1Value, 
                                  ushort pn2Value, 
                                  ushort o1ctValue, 
                                  ushort o1cgValue, 
                                  ushort o2ctValue, 
                                  ushort o2cgValue, 
                                  ushort ctvuValue, 
                                  ushort sizeValue, 
                                  ushort occtValue, 
                                  ushort pwtValue, 
                                  string firmwareVersion, 
                                  ushort o3ctValue, 
                                  ushort o3cgValue,
                                  ushort o3svValue,
                                  ushort wcalValue,
                                  string wrapperDllPath)
        {
            var returnValue = false;
            lock (AccessLock)
            {
                // Both library paths are resolved relative to the folder of this assembly.
                // CodeBase is a URI, so its path is unescaped into a file path first.
                var dllPath = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                var p_path = Uri.UnescapeDataString(dllPath.Path);

                String wrapperDirUsed = string.Empty;
                // Plain concatenation, so gpDllPath and wrapperDllPath are expected to be relative
                // names under that folder.
                String tempDllPath = Path.GetDirectoryName(p_path) + @"\" + gpDllPath;

                wrapperDirUsed = Path.GetDirectoryName(p_path) + @"\" + wrapperDllPath;

                string[] path = null;

                // With zipped data, each library is extracted to isolated storage and the
                // extracted path replaces the folder-relative one. A failed extraction produces an
                // empty string here.
                if (kernel != null && kernel.FilesManager.DataFolderZipped)
                {
                    tempDllPath = ExtractDllPathsFromZip(gpDllPath);
                    wrapperDirUsed = ExtractDllPathsFromZip(wrapperDllPath);                    
                }

                wrapperDllHandle = CommonDtmShared.Common.LibraryManager.LibraryLoader(wrapperDirUsed);
                // Without the wrapper no native call is possible, so the method returns false at
                // once. No instance has been created yet and FinalizePam is not called.
                if (wrapperDllHandle == IntPtr.Zero)
                {
                    return returnValue;
                }
                // A new executor is built on every call, bound to the wrapper handle just loaded.
                _wrapperFuncExecutor = new WrapperFunctionExecutor(wrapperDllHandle);

                // Releases any instance left by an earlier InitializePam before creating a new
                // one. On the first call the handle is still IntPtr.Zero.
                _wrapperFuncExecutor.DestroyPamInstance(this.m_pParamterManagement);

                this.m_pParamterManagement = _wrapperFuncExecutor.CreatePamInstance(tempDllPath);

                if (m_pParamterManagement != IntPtr.Zero)
                {
                    if (path != null && path.Length > 1)
                    {
                        m_gpDLL.Add(m_pParamterManagement, path[1]);
                    }
                    // Passes the identification values on unchanged; LoadDeviceDescription decides
                    // which of them go into the compatibility array and which are written as
                    // parameters.
                    if (LoadDeviceDescription(ncvValue, 
                                              vcalValue, 
                                              spnValue, 
                                              SFE1Value, 
                                              SFE2Value, 
                                              SFE3Value, 
                                              SFE4Value, 
                                              PWVUValue, 
                                              C1CTValue, 
                                              ProductName, 
                                              pn0Value,
                                              pn1Value, 
                                              pn2Value, 
                                              o1ctValue, 
                                              o1cgValue, 
                                              o2ctValue, 
                                              o2cgValue, 
                                              ctvuValue, 
                                              sizeValue, 
                                              occtValue, 
                                              pwtValue, 
                                              firmwareVersion, 
                                              o3ctValue, 
                                              o3cgValue, 
                                              o3svValue,
                                              wcalValue))
                    {
                        // The mnemonic list is read only once per object, so a later InitializePam
                        // with another description keeps the first list.
                        if (lMnemos == null)
                        {
                            ReadParametersList();
                        }

                        returnValue = true;
                    }
                }
                else
                {
                    // This exception leaves the method before FinalizePam runs, so the wrapper
                    // library stays loaded. The lock is released as the exception unwinds.
                    throw new ArgumentException("The pam Has not be instanciated Correctly : " + wrapperDllPath);
                }

                // Any failure after the wrapper loaded tears everything down, which leaves
                // m_pParamterManagement at IntPtr.Zero.
                if (!returnValue)
                {
                    FinalizePam();
                }   
            }

            return returnValue;
        }


        /// <summary>
        /// Returns the first path the files manager reports. If it reports none, or anything throws
        /// (including when kernel is null), the result is an empty string.
        /// </summary>
        public string ExtractDllPathsFromZip(string dllPath)
        {
            string path = string.Empty;

            try
            {
                string[] returnPath = null;
                returnPath = kernel.FilesManager.ExtractFileToIsoLatedStorage(dllPath);

                if (returnPath != null && returnPath.Length > 0)
                {
                    path = returnPath[0];
                }
            }
            catch (Exception e)
            {
            }

            return path;
        }

        /// <summary>
        /// Rest to the factory Setting
        /// </summary>
        /// <returns><c>true</c>, if command was backed the factorysetting, <c>false</c> otherwise.</returns>
        public bool ResetToFactorySettings()
        {
            bool returnValue = false;
            try
            {
                lock (AccessLock)
                {
                    // On success the native instance holds its default values. The cached
                    // parameter is then invalidated and both change lists are refreshed.
                    returnValue = _wrapperFuncExecutor.BackToFactorySettings(m_pParamterManagement);

                    // When the reset fails, consistency is switched off and on again, and every
                    // branch then throws. The catch at the end absorbs the exception, so on this
                    // path the cache invalidation and list refresh are skipped.
                    if (!returnValue)
                    {
                        returnValue = _wrapperFuncExecutor.DisableConsistency(m_pParamterManagement);                        

                        if (returnValue)
                        {
                            returnValue = _wrapperFuncExecutor.EnableConsistency(m_pParamterManagement);
                            if (!returnValue)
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

                    // Clearing Mnemo makes the cached entry differ from the next requested
                    // mnemonic. It is therefore rebuilt with the restored values.
                    if (this.currentParameter != null)
                    {
                        this.currentParameter.Mnemo = string.Empty;
                    }

                    this.UpdateParametersModifiedDuringTheLastWritingParameter();
                    this.UpdateParameterVisibilityDuringTheLastWritingParameter();
                }
            }
            catch (Exception e)
            {
            }

            return returnValue;
        }

        /// <summary>
        /// Finalize the Pam.
        /// </summary>
        public void FinalizePam()
        {
            try
            {
                lock (AccessLock)
                {
                    // Destroy the management instance of the PAM DLL
                    if (kernel != null && kernel.FilesManager.DataFolderZipped)
                    {
                        // The extracted library is deleted only if a path was recorded for this
                        // instance in m_gpDLL.
                        if (m_gpDLL.ContainsKey(m_pParamterManagement))
                        {
                            string sFileToDelete = m_gpDLL[m_pParamterManagement];
                            kernel.FilesManager.DeleteIsolatedStorageFile(sFileToDelete);
                        }
                    }

                    // If InitializePam never ran, _wrapperFuncExecutor is null here. The resulting
                    // exception is written to the console, and the finally block still resets the
                    // handle.
                    _wrapperFuncExecutor.DestroyPamInstance(m_pParamterManagement);
                    if (wrapperDllHandle != IntPtr.Zero)
                    {
                        // Unloading comes after destruction, because destruction itself goes
                        // through the wrapper's exports.
                        CommonDtmShared.Common.LibraryManager.LibraryUnLoader(wrapperDllHandle);
                        wrapperDllHandle = IntPtr.Zero;
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            finally
            {
                // Runs even after an exception, so the object always ends with no recorded
                // instance and a zero handle, ready for another InitializePam.
                m_gpDLL.Remove(m_pParamterManagement);
                m_pParamterManagement = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Loads the device description into the native instance, then configures it from the
        /// identification values: a compatibility array, output configuration words, FRY and a
        /// factory reset. Returns false only when load_device_description itself reports failure.
        /// The later writes and the reset are not checked, so a rejected value does not fail the
        /// load.
        /// </summary>
        private bool LoadDeviceDescription(ushort ncvValue, 
                                            ushort vcalValue,
                                            ushort spnValue, 
                                            ushort SFE1Value, 
                                            ushort SFE2Value, 
                                            ushort SFE3Value, 
                                            ushort SFE4Value, 
                                            ushort PWVUValue, 
                                            ushort C1CTValue, 
                                            string ProductName, 
                                            ushort pn0Value, 
                                            ushort pn1Value, 
                                            ushort pn2Value, 
                                            ushort o1ctValue, 
                                            ushort o1cgValue, 
                                            ushort o2ctValue, 
                                            ushort o2cgValue, 
                                            ushort ctvuValue, 
                                            ushort sizeValue,
                                            ushort occtValue, 
                                            ushort pwtValue, 
                                            string firmwareVersion, 
                                            ushort o3ctValue, 
                                            ushort o3cgValue,
                                            ushort o3svValue,
                                            ushort wcalValue)
        {
            bool returnValue = false;

            // This export is resolved by name from the wrapper on each call instead of going
            // through the executor. Its signature is fixed by the Wrapper.load_device_description
            // delegate type.
            var delFct = Marshal.GetDelegateForFunctionPointer(CommonDtmShared.Common.LibraryManager.GetProcAddress(wrapperDllHandle, "load_device_description"), typeof(Wrapper.load_device_description)) as Wrapper.load_device_description;
            if (delFct(m_pParamterManagement) == true)
            {
                ushort version = 0;
                // A firmware string that is not a plain unsigned integer leaves version at 0. For
                // example "6" gives 6, while "6.1" or an empty string gives 0.
                UInt16.TryParse(firmwareVersion, out version);
                uint[] pCompatibleList;
                
                // wcalValue is inserted as the third entry, giving 18 values instead of 17, when
                // version exceeds 5 or C1CTValue equals ShadowC1CtValue. For example, firmware "7"
                // takes the 18-entry layout with any C1CT, while firmware "5" with C1CT 10 takes
                // the 17-entry one.
                if (version > 5 || C1CTValue == ShadowC1CtValue)
                {
                    pCompatibleList = new uint[]{ncvValue, vcalValue, wcalValue, spnValue, SFE1Value, SFE2Value, SFE3Value, SFE4Value, PWVUValue, C1CTValue, pn0Value, pn1Value, pn2Value, 0, pwtValue, 0, sizeValue, 0 };
                }
                else
                {
                    pCompatibleList = new uint[]{ncvValue, vcalValue, spnValue, SFE1Value, SFE2Value, SFE3Value, SFE4Value, PWVUValue, C1CTValue, pn0Value, pn1Value, pn2Value, 0, pwtValue, 0, sizeValue, 0 }; ;
                }
                
                // On-Board PAM compatible Listvar 
                _wrapperFuncExecutor.SetCompatibleData(m_pParamterManagement, pCompatibleList, pCompatibleList.Length);

                // The output configuration values are written by mnemonic only after the
                // compatibility data is set.
                _wrapperFuncExecutor.WriteValue(m_pParamterManagement, o1ctValue, "O1CT");
                _wrapperFuncExecutor.WriteValue(m_pParamterManagement, o1cgValue, "O1CG");
                _wrapperFuncExecutor.WriteValue(m_pParamterManagement, o2ctValue, "O2CT");
                _wrapperFuncExecutor.WriteValue(m_pParamterManagement, o2cgValue, "O2CG");
                _wrapperFuncExecutor.WriteValue(m_pParamterManagement, o3ctValue, "O3CT");
                _wrapperFuncExecutor.WriteValue(m_pParamterManagement, o3cgValue, "O3CG");
                _wrapperFuncExecutor.WriteValue(m_pParamterManagement, o3svValue, "O3SV");
                _wrapperFuncExecutor.WriteValue(m_pParamterManagement, 1, "FRY");

                // The reset runs after the O1, O2, O3 and FRY writes, so it acts on an instance
                // that already holds those values. Its result is not checked.
                _wrapperFuncExecutor.BackToFactorySettings(m_pParamterManagement);

                uint tmpOCPulseType = 0;
                uint tmpOCSignalValue = 0;
                _wrapperFuncExecutor.ReadValue(m_pParamterManagement, ref tmpOCPulseType, "O3CT");
                _wrapperFuncExecutor.ReadValue(m_pParamterManagement, ref tmpOCSignalValue, "O3SV");

                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Function to get all the eepPowerUP4 parameter mnemonic list.
        /// </summary>
        private void ReadParametersList()
        {
            string sList = string.Empty;
           
            try
            {
                IntPtr pList = IntPtr.Zero;
                
                // The native call returns a pointer to an ANSI string separated by '|'. A null
                // pointer leaves sList empty, which produces a one-element list holding an empty
                // entry.
                pList = _wrapperFuncExecutor.GetAllParametersMnemos(m_pParamterManagement);

                if (pList != IntPtr.Zero)
                {
                    sList = Marshal.PtrToStringAnsi(pList);
                }

                // The existing list is never replaced. If an exception occurs, lMnemos stays null
                // and the next GetParametersMnemo call reads it again.
                if (this.lMnemos == null)
                {
                    lMnemos = FortisInterpreter.RetrieveMnemoListFromString(sList);
                }
            }
            catch (Exception e)
            {
            }
            sList = null;
        }

        /// <summary>
        /// Splits on '|' and removes only the first "XXX" entry. For example "A|XXX|B" gives [A,
        /// B], and an empty string gives a single empty entry. pBuffer must not be null.
        /// </summary>
        private static List<String> RetrieveMnemoListFromString(string pBuffer)
        {
            List<String> returnList = new List<string>(pBuffer.Split('|'));
            returnList.Remove("XXX");
            return returnList;
        }

        /// <summary>
        /// UpdateType is called only here, so GetParameterInfo must run this step first: the unit
        /// and possible-value steps branch on the Type it sets. If the range query fails, neither
        /// the type nor the limits change, and the new entry keeps its default Type.
        /// </summary>
        private void UpdateMinAndMaxValueParameter(DtmParameter param)
        {
            uint min = 0;
            uint max = 0;
            if (_wrapperFuncExecutor.GetRange(m_pParamterManagement, ref min, ref max, param.Mnemo))
            {
                UpdateType(param);
                param.MinimumValue = unformat(min, param);
                param.MaximumValue = unformat(max, param);
            }
        }

        /// <summary>
        /// The raw default is reinterpreted as signed for signed parameters. For example, raw
        /// 4294967286 becomes -10. A failed read leaves DefaultValue as it was.
        /// </summary>
        private void UpdateDefaultValueParameter(DtmParameter param)
        {
            uint defaultValue = 0;
            if (_wrapperFuncExecutor.GetDefaultValue(m_pParamterManagement, ref defaultValue, param.Mnemo))
            {
                param.DefaultValue = unformat(defaultValue, param);
            }
        }

        /// <summary>
        /// getParameterType reads currentParameter, which GetParameterInfo has already set to this
        /// same object. It therefore returns the Type set moments earlier without another rebuild.
        /// Only numerical and mixed-list parameters get a unit; other types get an empty string. A
        /// null native pointer leaves Unit unchanged.
        /// </summary>
        private void UpdateUnitNameParameter(DtmParameter param)
        {
            if (param != null)
            {
                if (getParameterType(param.Mnemo) == DtmParameter.EnumType.eNUMERICAL || getParameterType(param.Mnemo) == DtmParameter.EnumType.eMIXED_LIST)
                {
                    IntPtr value = IntPtr.Zero;
                    string unitName = null;
                    _wrapperFuncExecutor.GetUnitMnemonic(m_pParamterManagement, param.Mnemo, ref value);
                    if (value != IntPtr.Zero)
                    {
                        unitName = Marshal.PtrToStringAnsi(value);
                        param.Unit = unitName;
                    }
                }
                else if (param != null)
                {
                    param.Unit = "";
                }
            }
        }

        /// <summary>
        /// Rewrites Unit into an identifier that encodes the decimal count, so it must run after
        /// UpdateUnitNameParameter. It keeps the part before the first '_' and appends "_". For n
        /// &gt; 0 decimals it then adds "0_" and n-1 zeros, and it ends with "1". Examples for unit
        /// "V": 2 decimals give "V_0_01", 1 gives "V_0_1", 0 gives "V_1".
        /// </summary>
        private void UpdateNbDecimalParameter(DtmParameter param)
        {
            int nDecimal = 0;
            _wrapperFuncExecutor.GetNumberOfDecimals(m_pParamterManagement, ref nDecimal, param.Mnemo);
            param.NbDecimal = (uint)nDecimal;

            // An empty or null unit is left unchanged, so non-numerical parameters keep an empty
            // unit.
            if (!string.IsNullOrEmpty(param.Unit))
            {
                int pos = param.Unit.IndexOf('_');
                string s;

                // The test is pos > 0, not >= 0, so a unit that starts with '_' is kept whole
                // before the suffix is added.
                if (pos > 0)
                {
                    s = param.Unit.Substring(0, pos);
                }
                else
                {
                    s = param.Unit;
                }

                s += "_";
                if (nDecimal > 0)
                {
                    s += "0_";
                    StringBuilder sZero = new StringBuilder(s);
                    for (int i = 1; i < param.NbDecimal; i++)
                        sZero.Append("0");
                    s = sZero.ToString();
                }

                s += "1";
                param.Unit = s;
            }
        }

        /// <summary>
        /// Reads the raw current value and reinterprets it as signed where needed. A failed read
        /// leaves CurrentValue as it was.
        /// </summary>
        private void UpdateCurrentValue(DtmParameter param)
        {
            uint currentValue = 0;
            if (_wrapperFuncExecutor.ReadValue(m_pParamterManagement, ref currentValue, param.Mnemo))
            {
                param.CurrentValue = unformat(currentValue, param);
            }
        }

        /// <summary>
        /// If the mixed-list check reports that the native values match the existing ones (bIdem),
        /// the existing dictionary is kept. Otherwise the freshly built one replaces it. A failed
        /// query leaves PossibleValues untouched.
        /// </summary>
        private void UpdatePossibleValues(DtmParameter param, bool bFirstTime)
        {
            Dictionary<string, int> dicoValues = new Dictionary<string, int>(StringComparer.Ordinal);
            int nvalues = 0;
            string sPossibleValuesDicoName = "";
            bool bIdem = false;

            if (getParameterAuthorizedValues(param, ref dicoValues, ref nvalues, ref sPossibleValuesDicoName, bFirstTime, ref bIdem))
            {
                if (!bIdem)
                {
                    param.PossibleValues = dicoValues;
                    param.PossibleValuesDicoName = sPossibleValuesDicoName;
                }
            }
        }

        /// <summary>
        /// Maps native type codes 1 to 5 onto DtmParameter.EnumType; 0 and any unknown code become
        /// eNONE. If GetTypes fails, neither Type nor signedness changes.
        /// </summary>
        private void UpdateType(DtmParameter param)
        {
            int eParameterType = 0;
            int eParameterValueType = 0;
            int eParameterDisplayType = 0;

            if (_wrapperFuncExecutor.GetTypes(m_pParamterManagement, ref eParameterType, ref eParameterValueType, ref eParameterDisplayType, param.Mnemo))
            {

                switch (eParameterType)
                {
                    case 1:
                        param.Type = DtmParameter.EnumType.eNUMERICAL;
                        break;
                    case 2:
                        param.Type = DtmParameter.EnumType.eMNEMONICAL;
                        break;
                    case 3:
                        param.Type = DtmParameter.EnumType.eMIXED_LIST;
                        break;
                    case 4:
                        param.Type = DtmParameter.EnumType.eBOOLEAN;
                        break;
                    case 5:
                        param.Type = DtmParameter.EnumType.eNUMERICAL_ASSOCIATED_TO_A_LIST;
                        break;
                    case 0:
                    default:
                        param.Type = DtmParameter.EnumType.eNONE;
                        break;
                }

                bool isSigned = false;
                // The result of IsSigned is not checked. isSigned stays false when the call fails,
                // which gives eUNSIGNED.
                _wrapperFuncExecutor.IsSigned(m_pParamterManagement, ref isSigned, param.Mnemo);
                param.IsSigned = isSigned;
                if (param.IsSigned)
                {
                    param.ValueType = DtmParameter.EnumValueType.eSIGNED;
                }
                else
                {
                    param.ValueType = DtmParameter.EnumValueType.eUNSIGNED;
                }
            }
        }

        /// <summary>
        /// Fetches the list entry at iIndex and adds it to dicoValues, keyed by its label. An entry
        /// of the form NAME#Label sets sDicoName to NAME and maps Label to iIndex; for example
        /// "COLORS#Red" at index 3 gives "COLORS" and Red→3. An entry without a prefix is added
        /// under the whole string, unless it equals the parameter's own mnemonic or is already
        /// present.
        /// </summary>
        public void SetOneListMnemonic(int iIndex, DtmParameter param, ref string sDicoName, ref Dictionary<string, int> dicoValues)
        {
            try
            {
                lock (AccessLock)
                {
                    IntPtr pValue = IntPtr.Zero;
                    _wrapperFuncExecutor.GetOneListMnemonic(m_pParamterManagement, iIndex, param.Mnemo, ref pValue);
                    if (pValue != IntPtr.Zero)
                    {
                        string s = Marshal.PtrToStringAnsi(pValue);
                        int pos = s.IndexOf('#');
                        // pos > 0 means a string that starts with '#' takes the unprefixed branch.
                        // A prefixed label that is already present makes Add throw; the catch
                        // absorbs it and that entry is skipped.
                        if (pos > 0)
                        {
                            sDicoName = s.Substring(0, pos);
                            dicoValues.Add(s.Substring(pos + 1), iIndex);
                        }
                        else
                        {
                            if (!s.Equals(param.Mnemo))
                            {
                                if (!dicoValues.ContainsKey(s))
                                {
                                    dicoValues.Add(s, iIndex);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Builds the possible-values dictionary for list-like types. Returns true when the native
        /// query succeeded. Any other type returns false and leaves dicoValues empty.
        /// </summary>
        bool getParameterAuthorizedValues(DtmParameter param, ref Dictionary<string, int> dicoValues, ref int nvalues, ref string sDicoName, bool bFirstTime, ref bool idem)
        {
            bool ret = false;
            switch (param.Type)
            {

                case DtmParameter.EnumType.eMNEMONICAL:
                case DtmParameter.EnumType.eNUMERICAL_ASSOCIATED_TO_A_LIST:
                    IntPtr pPossible = IntPtr.Zero;
                    if (_wrapperFuncExecutor.GetPossibleListValues(m_pParamterManagement, ref nvalues, ref pPossible, param.Mnemo))
                    {
                        if (nvalues > 0)
                        {
                            // The native result is an array of nvalues 16-bit indexes. Each index
                            // is copied out and resolved to its label by SetOneListMnemonic, which
                            // takes AccessLock again; the lock is reentrant.
                            short[] indexes = new short[nvalues];
                            Marshal.Copy(pPossible, indexes, 0, nvalues);
                            foreach (int iIndex in indexes)
                            {
                                SetOneListMnemonic(iIndex, param, ref sDicoName, ref dicoValues);
                            }
                        }
                        // Returns true even when nvalues is 0, so an empty dictionary replaces the
                        // previous one.
                        ret = true;
                    }
                    break;
                case DtmParameter.EnumType.eMIXED_LIST:
                    if (_wrapperFuncExecutor.GetNumberOfMixedMnemonics(m_pParamterManagement, ref nvalues, param.Mnemo))
                    {
                        // idem starts true only when a previous dictionary exists with the same
                        // count. It turns false at the first returned string that is not already a
                        // key, and callers then keep the previous dictionary only while it is
                        // still true.
                        idem = (param.PossibleValues != null && nvalues == param.PossibleValues.Count);
                        ushort value = 0;
                        for (int i = 0; i < nvalues; i++)
                        {
                            value = 0;
                            string sValue = string.Empty;
                            IntPtr pValue = IntPtr.Zero;
                            pValue = _wrapperFuncExecutor.GetOneMixedSpecificValue(m_pParamterManagement, ref value, i, param.Mnemo);
                            if (pValue != IntPtr.Zero)
                            {
                                sValue = Marshal.PtrToStringAnsi(pValue);
                            }
                            // With no '#', pos is -1, so Substring(pos + 1) keeps the whole
                            // string; a null pointer gives an empty key. The stored value is the
                            // raw value, made signed when needed. A duplicate key makes Add throw
                            // out of this method; GetParameterInfo's catch absorbs it, and
                            // PossibleValues is left as it was.
                            int pos = sValue.IndexOf('#');
                            if (pos > 0)
                            {
                                sDicoName = sValue.Substring(0, pos);
                            }
                            if(idem && !param.PossibleValues.ContainsKey(sValue))
                            {
                                idem = false;
                            }
                            dicoValues.Add(sValue.Substring(pos + 1), (int)unformat(value, param));
                        }
                        // If no entry carried a prefix, the mnemonic itself names the dictionary.
                        if (string.IsNullOrEmpty(sDicoName))
                        {
                            sDicoName = param.Mnemo;
                        }
                        ret = true;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Reinterprets a raw 32-bit word as signed when the parameter is signed, so 4294967295
        /// becomes -1. Unsigned values pass through unchanged. Signedness is asked from the native
        /// side on every call.
        /// </summary>
        private long unformat(uint value, DtmParameter param)
        {
            if (IsParameterSigned(param.Mnemo))
            {
                return (int)value;
            }
            return value;
        }

        /// <summary>
        /// Produces the raw 32-bit word from an int. For signed parameters the bits are kept, so -1
        /// becomes 4294967295. For unsigned parameters the decimal text is parsed: a negative value
        /// fails to parse and gives 0, while 250 gives 250.
        /// </summary>
        private uint format(int value, DtmParameter param)
        {
            uint tmpValue = 0;

            if (IsParameterSigned(param.Mnemo))
            {
                if (value < Int32.MinValue)
                {
                    tmpValue = 0;
                }
                else if (value < 0 && value >= Int32.MinValue)
                {
                    tmpValue = (uint)value;
                }
                else if (value >= 0 && value <= Int32.MaxValue)
                {
                    tmpValue = (uint)value;
                }
                else if (value > Int32.MaxValue)
                {
                    tmpValue = Int32.MaxValue;
                }
            }
            else
            {
                if (value > uint.MaxValue)
                {
                    tmpValue = uint.MaxValue;
                }
                else
                {
                    UInt32.TryParse(value.ToString(), out tmpValue);
                }
            }

            return tmpValue;
        }

        /// <summary>
        /// For signed parameters the long is first narrowed to its low 32 bits and then kept as an
        /// unsigned word, so -10 becomes 4294967286. For unsigned parameters, values above
        /// uint.MaxValue are clamped to 4294967295 and smaller ones are cast directly.
        /// </summary>
        private uint format(long value, DtmParameter param)
        {
            uint tmpValue = 0;

            if (IsParameterSigned(param.Mnemo))
            {
                int tmpLong = (int)value;
                if (tmpLong < Int32.MinValue)
                {
                    tmpValue = 0;
                }
                else if (tmpLong < 0 && tmpLong >= Int32.MinValue)
                {
                    tmpValue = (uint)tmpLong;
                }
                else if (tmpLong >= 0 && tmpLong <= Int32.MaxValue)
                {
                    tmpValue = (uint)tmpLong;
                }
                else if (tmpLong > Int32.MaxValue)
                {
                    tmpValue = Int32.MaxValue;
                }
            }
            else
            {
                if (value > uint.MaxValue)
                {
                    tmpValue = uint.MaxValue;
                }
                else
                {
                    tmpValue = (uint)value;
                }
            }

            return tmpValue;
        }

        /// <summary>
        /// Returns the list of parameters mnemo that present in the pam
        /// </summary>
        /// <returns>List of mnemo of the parameters presents in the DLL</returns>
        public List<String> GetParametersMnemo()
        {
            try
            {
                if (this.lMnemos == null)
                {
                    ReadParametersList();
                }
            }
            catch (Exception e)
            {
            }

            return lMnemos;
        }


        /// <summary>
        /// Returns the parameter type in type enum form if present.
        /// </summary>
        /// <param name="sMnemo">Mnemonic of the parameter</param>
        /// <returns>Returns the enum of the parameter type</returns>
        public DtmParameter.EnumType getParameterType(String sMnemo)
        {
            DtmParameter.EnumType value = DtmParameter.EnumType.eNONE;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        value = currentParameter.Type;
                    }
                }
            }
            catch (Exception e)
            {
                value = DtmParameter.EnumType.eNONE;
            }
            return value;
        }

        /// <summary>
        /// Returns the signess characteristic of the parameter.
        /// </summary>
        /// <param name="sMnemo"> Mnemonic of the parameter</param>
        /// <returns>Returns the signess characteristic of the parameter</returns>
        public bool IsParameterSigned(String sMnemo)
        {
            bool bRet = false;
            try
            {
                lock (AccessLock)
                {
                    if (sMnemo != null)
                    {
                        _wrapperFuncExecutor.IsSigned(m_pParamterManagement, ref bRet, sMnemo);

                    }
                }
            }
            catch (Exception e)
            {
            }
            return bRet;
        }

        /// <summary>
        /// Returns the parameter minimum raw value.
        /// </summary>
        /// <param name="sMnemo"> Mnemonic of the parameter</param>
        /// <returns>Returns a uint corresponding to the minimum raw value, returns 0 if do not succeed.</returns>
        public long GetNumericalParameterMinValue(String sMnemo)
        {
            long minRetValue = 0;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        minRetValue = currentParameter.MinimumValue;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return minRetValue;
        }

        /// <summary>
        /// Returns the parameter maximum raw value.
        /// </summary>
        /// <param name="sMnemo"> Mnemonic of the parameter</param>
        /// <returns>Returns a uint corresponding to the maximum raw value, returns 0 if do not succeed.</returns>
        public long GetNumericalParameterMaxValue(String sMnemo)
        {
            long maxRetValue = 0;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        maxRetValue = currentParameter.MaximumValue;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return maxRetValue;
        }

        /// <summary>
        /// Returns the parameter default raw value.
        /// </summary>
        /// <param name="sMnemo"> Mnemonic of the parameter</param>
        /// <returns>Returns a uint corresponding to the default raw value, returns 0 if do not succeed.</returns>
        public long GetParameterDefaultValue(String sMnemo)
        {
            long retValue = 0;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        if (IsParameterSigned(sMnemo))
                        {
                            retValue = (int)currentParameter.DefaultValue;
                        }
                        else
                        {
                            retValue = currentParameter.DefaultValue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return retValue;
        }

        /// <summary>
        /// Returns the parameter unit name.
        /// </summary>
        /// <param name="sMnemo"> Mnemonic of the parameter</param>
        /// <returns>Returns a string corresponding to the unit name, returns string empty if do not succeed.</returns>
        public String GetParameterUnitName(String sMnemo)
        {
            String retValue = string.Empty;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        retValue = currentParameter.Unit;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return retValue;
        }

        /// <summary>
        /// Returns the number of decimal of the parameter.
        /// </summary>
        /// <param name="sMnemo"> Mnemonic of the parameter</param>
        /// <returns>Returns a uint corresponding to the number of decimal, returns 0 if do not succeed</returns>
        public uint GetParameterNumberOfDecimal(String sMnemo)
        {
            uint nDecimal = 0;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        nDecimal = currentParameter.NbDecimal;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return nDecimal;
        }


        /// <summary>
        /// Returns true if the parameter is a Numerical type.
        /// </summary>
        /// <param name="sMnemo"> Mnemonic of the parameter</param>
        public bool IsNumericalType(String sMnemo)
        {
            throw new NotImplementedException("This function is not usable");
        }


        /// <summary>
        /// Returns the parameter current raw value.
        /// </summary>
        /// <param name="sMnemo"> Mnemonic of the parameter</param>
        /// <returns>Returns a uint corresponding to the current raw value, returns 0 if do not succeed.</returns>
        public long GetParameterCurrentValue(String sMnemo)
        {
            long dspvalue = 0;

            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameter(sMnemo);
                        found = currentParameter != null;
                    }

                    if (found)
                    {
                        if (IsParameterSigned(sMnemo))
                        {
                            dspvalue = (int)currentParameter.CurrentValue;
                        }
                        else
                        {
                            dspvalue = currentParameter.CurrentValue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }

            return dspvalue;
        }
        /// <summary>
        /// Sets the parameter current raw value.
        /// </summary>
        /// <param name="sMnemo"> Mnemonic of the parameter</param>
        /// <param name="value"> Raw Value of the parameter</param>
        /// <returns>Returns true if successful</returns>
        public bool SetParameterCurrentValue(String sMnemo, long value)
        {
            bool ret = false;

            try
            {
                lock (AccessLock)
                {
                    // Cleared first, so a caller sees no stale changes when the write is skipped
                    // or fails.
                    listParamModifiedLastWriting.Clear();

                    // Reuses the cached entry when the mnemonic matches, so the comparison below
                    // uses the cached current value.
                    DtmParameter param = GetParameterInfo(sMnemo);
                    
                    if (param != null && param != null)
                    {                        
                        // For a signed parameter, -10 becomes raw 4294967286. For an unsigned one,
                        // anything above uint.MaxValue is clamped.
                        uint unsignedValue = format(value, param);
                        // Stays true when the value is unchanged or the monitoring rules filter
                        // the write out. Only a rejected native write returns false.
                        ret = true;
                     
                        // Check the current value is preset in the Pam
                        uint currentValueUnformated = IsParameterSigned(param.Mnemo) ? format((int)param.CurrentValue, param) : format(param.CurrentValue, param);


                        // The write happens only on a real change, and the comparison is made in
                        // raw form, so -1 and 4294967295 count as equal for a signed parameter.
                        if (unsignedValue != currentValueUnformated)
                        {
                            // Monitored mnemonics are read-only here, except "COD" and those also
                            // listed as monitored settings parameters.
                            if (!this._monitoredParameters.Contains(param.Mnemo) || (param.Mnemo == "COD") ||(this._monitoredSettingsParameters.Contains(param.Mnemo)))
                            {         
                                // Set the value to parameter with the format of the parameter
                                if (_wrapperFuncExecutor.WriteValue(m_pParamterManagement, unsignedValue, param.Mnemo))
                                {
                                    {
                                        // While consistency is disabled the lists are not
                                        // refreshed, so GetParametersThatHaveBeenModified stays
                                        // empty until EnableConsistency.
                                        if (!this.ConsistencyDisabled)
                                        {
                                            // Update the minimum, the maximum , the default value and all the parameter with the consistency management.
                                            this.UpdateParametersModifiedDuringTheLastWritingParameter();
                                            this.UpdateParameterVisibilityDuringTheLastWritingParameter();										
                                        }
                                    }
                                    // Stores the value as read back from the raw form, signed
                                    // for signed parameters.
                                    param.CurrentValue = unformat(unsignedValue, param);
                                } 
                                else 
                                {
                                    // Return on the legacy value
                                    _wrapperFuncExecutor.WriteValue(m_pParamterManagement, currentValueUnformated, param.Mnemo);
                                    GetParameterInfo(param.Mnemo);
                                    ret = false;
                                }
                            }                            
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }

            return ret;
        }

        /// <summary>
        /// Method to UpdateMinAndmaxValueParameter
        /// </summary>
        /// <param name="parametersToUpdate"></param>
        public void UpdateModifiedParameterProperties(List<String> parametersToUpdate)
        {
            lock (AccessLock)
            {
            }
        }

        /// <summary>
        /// Transform Displayed Value in Real Value
        /// </summary>
        /// <param name="sMnemo"> Mnemonic of the parameter</param>
        /// <param name="sDispValue"> Displayed Value</param>
        /// <returns>RealValue</returns>
        public long TransformDisplayedValueToRealValue(String sMnemo, String sDispValue)
        {
            long RetParam = 0;
            uint decimalCount = 0;
            try
            {
                if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                {
                    lock (AccessLock)
                    {
                        int calculateDecimalLength = 0;
                        _wrapperFuncExecutor.GetNumberOfDecimals(m_pParamterManagement, ref calculateDecimalLength, sMnemo);
                        decimalCount = (uint)calculateDecimalLength;
                    }
                }
                else
                {
                    lock (AccessLock)
                    {
                        decimalCount = currentParameter.NbDecimal;
                    }
                }

                sDispValue = sDispValue.Trim();
                int i;
                // Strips trailing characters that are neither digits nor '.', such as a unit
                // suffix, so "12.5 V" becomes "12.5".
                for (i = sDispValue.Length - 1; i >= 0 && !Char.IsDigit(sDispValue[i]) && sDispValue[i] != '.'; i--) ;
                sDispValue = sDispValue.Substring(0, i + 1).Trim();

                // Parsed with the invariant culture, so '.' is the decimal separator. With 2
                // decimals, "12.5" gives 12.5 × 100 = 1250.
                RetParam = Convert.ToInt64(Convert.ToDecimal(sDispValue, CultureInfo.InvariantCulture) * (decimal)Math.Pow(10, decimalCount ), CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
            }

            return RetParam;
        }

        /// <summary>
        /// Transform Real Value in Displayed Value
        /// </summary>
        /// <param name="sMnemo"> Mnemonic of the parameter</param>
        /// <param name="iRealValue"> RealValue</param>
        /// <returns>RealValue</returns>
        public String TransformRealValueToDisplayedValue(String sMnemo, long iRealValue)
        {
            uint iDecimal = 0;
            // Once the mnemonic list is loaded, an unknown mnemonic gives an empty string without
            // any native call.
            if (lMnemos != null && !lMnemos.Contains(sMnemo))
            {
                return String.Empty;
            }

            //Get the number of decimals
            if (currentParameter == null || currentParameter.Mnemo != sMnemo)
            {
                lock (AccessLock)
                {
                    int nDecimal = 0;
                    _wrapperFuncExecutor.GetNumberOfDecimals(m_pParamterManagement, ref nDecimal, sMnemo);
                    iDecimal = (uint)nDecimal;
                }
            }
            else
            {
                lock (AccessLock)
                {
                    iDecimal = currentParameter.NbDecimal;
                }
            }
            // Divides by 10^decimals in decimal arithmetic, so 1250 with 2 decimals gives "12.5"
            // and -5 with 1 decimal gives "-0.5". Unlike the reverse conversion, exceptions here
            // are not caught.
            return Convert.ToString(Convert.ToDecimal(iRealValue, CultureInfo.InvariantCulture) / (decimal)Math.Pow(10, iDecimal), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Stores the caller's list itself, not a copy, so later changes to that list affect which
        /// writes SetParameterCurrentValue allows.
        /// </summary>
        public void SetMonitoredParameters(List<string> localMonitoredParameters)
        {
            _monitoredParameters = localMonitoredParameters;
        }

        /// <summary>
        /// Returns the cached entry's dictionary itself, not a copy. It is null if the lookup
        /// throws before assignment.
        /// </summary>
        public Dictionary<String,int> GetParameterPossibleValues(String sMnemo)
        {
            Dictionary<String, int> retValues = null;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        retValues = currentParameter.PossibleValues;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return retValues;
        }

        /// <summary>
        /// Returns the live field. Each refresh clears the previous list in place before replacing
        /// it, so a list obtained earlier becomes empty after the next refresh.
        /// </summary>
        public List<String> GetParametersThatHaveBeenModified()
        {
            return listParamModifiedLastWriting;
        }

        /// <summary>
        /// Reads the '|'-separated list of mnemonics the native consistency rules changed during
        /// the last write and stores it. On error the list is emptied, and the cleared list is
        /// returned.
        /// </summary>
        public List<String> UpdateParametersModifiedDuringTheLastWritingParameter()
        {
            string sList = string.Empty;
            try
            {
                lock (AccessLock)
                {
                    IntPtr pList = IntPtr.Zero;
                    pList = _wrapperFuncExecutor.GetParametersModifiedDuringTheLastWritingOfParameterValue(m_pParamterManagement);
                    if (pList != IntPtr.Zero)
                    {
                        sList = Marshal.PtrToStringAnsi(pList);
                    }

                    listParamModifiedLastWriting.Clear();
                    listParamModifiedLastWriting = FortisInterpreter.RetrieveMnemoListFromString(sList);
                }
            }
            catch (Exception e)
            {                
                listParamModifiedLastWriting.Clear();
                return listParamModifiedLastWriting;
            }
            return listParamModifiedLastWriting;

        }

        /// <summary>
        /// Only numerical and mixed-list parameters get a formatted minimum. Every other type, and
        /// any failure, gives an empty string.
        /// </summary>
        public String GetParameterDisplayedMinValue(String sMnemo)
        {
            String ret = string.Empty;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        switch (currentParameter.Type)
                        {
                            case DtmParameter.EnumType.eNUMERICAL:
                            case DtmParameter.EnumType.eMIXED_LIST:
                                ret = this.TransformRealValueToDisplayedValue(currentParameter.Mnemo, currentParameter.MinimumValue);
                                break;
                            case DtmParameter.EnumType.eBOOLEAN:
                            case DtmParameter.EnumType.eMNEMONICAL:
                            case DtmParameter.EnumType.eNUMERICAL_ASSOCIATED_TO_A_LIST:
                            case DtmParameter.EnumType.eNONE:
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return ret;
        }

        /// <summary>
        /// Same rules as the displayed minimum, applied to MaximumValue.
        /// </summary>
        public String GetParameterDisplayedMaxValue(String sMnemo)
        {
            String ret = string.Empty;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        switch (currentParameter.Type)
                        {
                            case DtmParameter.EnumType.eNUMERICAL:
                            case DtmParameter.EnumType.eMIXED_LIST:
                                ret = this.TransformRealValueToDisplayedValue(currentParameter.Mnemo, currentParameter.MaximumValue);
                                break;
                            case DtmParameter.EnumType.eBOOLEAN:
                            case DtmParameter.EnumType.eMNEMONICAL:
                            case DtmParameter.EnumType.eNUMERICAL_ASSOCIATED_TO_A_LIST:
                            case DtmParameter.EnumType.eNONE:
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return ret;
        }

        /// <summary>
        /// Numerical and mixed-list defaults are scaled by the decimal count. Other types return
        /// the raw default as an invariant-culture integer string, via GetParameterDefaultValue.
        /// </summary>
        public String GetParameterDisplayedDefaultValue(String sMnemo)
        {
            String ret = string.Empty;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        switch (currentParameter.Type)
                        {
                            case DtmParameter.EnumType.eNUMERICAL:
                            case DtmParameter.EnumType.eMIXED_LIST:
                                ret = this.TransformRealValueToDisplayedValue(currentParameter.Mnemo, currentParameter.DefaultValue);
                                break;
                            case DtmParameter.EnumType.eBOOLEAN:
                            case DtmParameter.EnumType.eMNEMONICAL:
                            case DtmParameter.EnumType.eNUMERICAL_ASSOCIATED_TO_A_LIST:
                            case DtmParameter.EnumType.eNONE:
                            default:
                                ret = this.GetParameterDefaultValue(currentParameter.Mnemo).ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return ret;
        }

        /// <summary>
        /// curValue is used only for numerical and mixed-list parameters. For other types the
        /// cached current value is returned and curValue is ignored.
        /// </summary>
        public String GetParameterDisplayedValue(String sMnemo, long curValue)
        {
            String ret = string.Empty;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        switch (currentParameter.Type)
                        {
                            case DtmParameter.EnumType.eNUMERICAL:
                            case DtmParameter.EnumType.eMIXED_LIST:
                                ret = this.TransformRealValueToDisplayedValue(currentParameter.Mnemo, curValue);
                                break;
                            case DtmParameter.EnumType.eBOOLEAN:
                            case DtmParameter.EnumType.eMNEMONICAL:
                            case DtmParameter.EnumType.eNUMERICAL_ASSOCIATED_TO_A_LIST:
                            case DtmParameter.EnumType.eNONE:
                            default:
                                ret = currentParameter.CurrentValue.ToString(CultureInfo.InvariantCulture);
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return ret;
        }

        /// <summary>
        /// Numerical and mixed-list values are scaled by the decimal count. Other types return the
        /// raw current value formatted with the current culture.
        /// </summary>
        public String GetParameterDisplayedCurrentValue(String sMnemo)
        {
            String ret = string.Empty;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        switch (currentParameter.Type)
                        {
                            case DtmParameter.EnumType.eNUMERICAL:
                            case DtmParameter.EnumType.eMIXED_LIST:
                                ret = this.TransformRealValueToDisplayedValue(currentParameter.Mnemo, currentParameter.CurrentValue);
                                break;
                            case DtmParameter.EnumType.eBOOLEAN:
                            case DtmParameter.EnumType.eMNEMONICAL:
                            case DtmParameter.EnumType.eNUMERICAL_ASSOCIATED_TO_A_LIST:
                            case DtmParameter.EnumType.eNONE:
                            default:
                                ret = currentParameter.CurrentValue.ToString();
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            return ret;
        }

        /// <summary>
        /// Returns the same rewritten unit identifier as GetParameterUnitName.
        /// </summary>
        public String GetParameterUnitId(String sMnemo)
        {
            String unitId = string.Empty;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                    {
                        currentParameter = GetParameterInfo(sMnemo);
                        found = currentParameter != null;
                        found = found && currentParameter != null;
                    }

                    if (found)
                    {
                        unitId = currentParameter.Unit;
                    }
                }
            }
            catch (Exception e)
            {
            }

            return unitId;
        }

        /// <summary>
        /// Returns the cache entry after GetParameterInfo has refreshed it for a new mnemonic. It
        /// is null only when that lookup yields null or throws.
        /// </summary>
        public DtmParameter GetParameter(String sMnemo)
        {
            DtmParameter param = null;
            try
            {
                lock (AccessLock)
                {
                    if (GetParameterInfo(sMnemo) != null)
                    {
                        param = currentParameter;
                    }

                }
            }
            catch (Exception e)
            {
            }
            return param;
        }

        /// <summary>
        /// Returns the parameter information with the mnemo passed in parameter.
        /// </summary>
        /// <param name="sMnemo">mnemo of the parameter</param>
        /// <returns>Returns the DtmParameter of the mnemo</returns>
        public DtmParameter GetParameterInfo(String sMnemo)
        {
            try
            {
                if (currentParameter == null || currentParameter.Mnemo != sMnemo)
                {
                    // Let's check if the mnemo exists
                    if (this.lMnemos != null)
                    {
                        if (!lMnemos.Contains(sMnemo))
                        {
                            currentParameter = null;
                        }
                    }

                    lock (AccessLock)
                    {
                        // A new object is created on each rebuild, so references handed out
                        // earlier keep the previous parameter's data.
                        currentParameter = new DtmParameter { Mnemo = sMnemo };
                        currentParameter.Mnemo = sMnemo;
                        this.UpdateMinAndMaxValueParameter(this.currentParameter);
                        this.UpdateCurrentValue(this.currentParameter);
                        this.UpdateDefaultValueParameter(this.currentParameter);
                        this.UpdateUnitNameParameter(this.currentParameter);
                        this.UpdateNbDecimalParameter(this.currentParameter);

                        // Only list-like types query possible values. For other types any leftover
                        // dictionary is emptied.
                        if (this.currentParameter.Type == DtmParameter.EnumType.eMNEMONICAL || this.currentParameter.Type == DtmParameter.EnumType.eMIXED_LIST || this.currentParameter.Type == DtmParameter.EnumType.eNUMERICAL_ASSOCIATED_TO_A_LIST)
                            this.UpdatePossibleValues(this.currentParameter, false);
                        else
                        {
                            // Clear the possible values because they apply to a previous parameters selection
                            if (this.currentParameter.PossibleValues != null)
                            {
                                this.currentParameter.PossibleValues.Clear();
                                this.currentParameter.PossibleValuesDicoName = string.Empty;
                            }
                        }
                    }
                }                
            }
            catch (Exception e)
            {
            }

            return currentParameter;
        }



        
        /// <summary>
        /// Function to disable consistency management for all the parameters
        /// Returns a boolean to know if function succeed.
        /// </summary>
        public bool DisableConsistency()
        {
            bool ret = false;

            try
            {
                lock (AccessLock)
                {
                    if (this.m_pParamterManagement != IntPtr.Zero)
                    {
                        ret = _wrapperFuncExecutor.DisableConsistency(m_pParamterManagement);   
                    }
                }

                this.ConsistencyDisabled = ret;
                // refresh all the parameters
                this.currentParameter = null;

            }
            catch (Exception e)
            {
            }

            return ret;
        }
        
        /// <summary>
        /// Function to enable consistency management for all the parameters
        /// Returns a boolean to know if function succeed.
        /// </summary>
        public bool EnableConsistency()
        {
            bool ret = false;

            try
            {
                lock (AccessLock)
                {
                    if (this.m_pParamterManagement != IntPtr.Zero)
                    {
                        ret = _wrapperFuncExecutor.EnableConsistency(m_pParamterManagement);
                    }
                }

                this.UpdateParametersModifiedDuringTheLastWritingParameter();
                this.UpdateParameterVisibilityDuringTheLastWritingParameter();

                // Set the variable ConsistencyDisabled to false when validate modification.
                this.ConsistencyDisabled = false;
            }
            catch (Exception e)
            {
            }

            return ret;
        }

        #endregion

        #region methodes API : IDTMInterpreter
        public bool InitializePam(string gpDllPath, params object[] gpInitializationParameters)
        {
            return true;
        }
        #endregion


        #region Method IPamController

        /// <summary>
        /// Same logic as getParameterType, exposed under the controller-style name.
        /// </summary>
        public CommonParameterTemplates.DtmParameter.EnumType GetParameterType(string sMnemo)
        {
            CommonParameterTemplates.DtmParameter.EnumType value = CommonParameterTemplates.DtmParameter.EnumType.eNONE;
            bool found = true;
            try
            {
                lock (AccessLock)
                {
                    if (this.currentParameter == null || this.currentParameter.Mnemo != sMnemo)
                    {
                        this.currentParameter = GetParameterInfo(sMnemo);
                        found = this.currentParameter != null;
                        found = found && this.currentParameter != null;
                    }

                    if (found)
                    {
                        value = this.currentParameter.Type;
                    }
                }
            }
            catch (Exception e)
            {
                value = CommonParameterTemplates.DtmParameter.EnumType.eNONE;
            }
            return value;
        }
        #endregion

        /// <summary>
        /// Returns the live field; like the modified list, a list obtained earlier is emptied by
        /// the next refresh.
        /// </summary>
        public List<String> GetParametersVisibilityThatHaveBeenModified()
        {
            return _listParamVisibilityLastWriting;
        }


        /// <summary>
        /// Same pattern as UpdateParametersModifiedDuringTheLastWritingParameter, applied to
        /// visibility changes. On error the list is emptied.
        /// </summary>
        private void UpdateParameterVisibilityDuringTheLastWritingParameter()
        {
            string sList = string.Empty;
            try
            {
                lock (AccessLock)
                {
                    IntPtr pList = _wrapperFuncExecutor.get_visibility_modified_during_the_last_writing_of_parameter(m_pParamterManagement);
                    if (pList != IntPtr.Zero)
                    {
                        sList = Marshal.PtrToStringAnsi(pList);
                    }

                    _listParamVisibilityLastWriting.Clear();
                    _listParamVisibilityLastWriting = FortisInterpreter.RetrieveMnemoListFromString(sList);
                }
            }
            catch (Exception e)
            {
                _listParamVisibilityLastWriting.Clear();
            }
        }


        /// <summary>
        /// Returns false when no instance exists or the native call throws.
        /// </summary>
        public bool GetParameterVisibility(string hmiId)
        {
            bool ret = false;
            try
            {
                lock (AccessLock)
                {
                    if (this.m_pParamterManagement != IntPtr.Zero)
                    {
                        ret = _wrapperFuncExecutor.get_parameter_visibility(m_pParamterManagement,hmiId);
                    }
                }
            }
            catch (Exception e)
            {
            }

            return ret;
        }

        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public List<string> GetMonitoredParameters()
        {
            return this._monitoredParameters;
        }


        /// <summary>
        /// Stores the caller's list itself. It decides which monitored mnemonics remain writable.
        /// </summary>
        public void SetMonitoredSettingsParameters(List<string> parameterList)
        {
            _monitoredSettingsParameters = parameterList;
        }


        /// <summary>
        /// Returns the stored list itself, not a copy.
        /// </summary>
        public List<string> GetMonitoredSettingsParameters()
        {
            return this._monitoredSettingsParameters;
        }

    }
}
