/*
 * Exposes a device's parameters through IAtlasInterpreter by driving a native parameter-management
 * library that is reached through a separately loaded wrapper DLL. InitializePam must succeed
 * first: it checks both DLL files against known checksums, loads the wrapper, creates a native
 * instance handle, loads the device description and reads the mnemonic list. Every later native
 * call passes that handle and is skipped while the validity flag is false. Queries go through
 * GetParameterInfo, which keeps a one-entry AtlasParameter cache refilled from the native side
 * whenever another mnemonic is asked for. Writes convert values to a 32-bit raw form and then
 * refresh lists of parameters whose values or visibility changed, and FinalizePam releases the
 * instance and unloads the wrapper.
 */
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using AtsBasicChecksumManager;
using AtsBasicDtmModel;
using AtsBasicInterpreter.Properties;
using CommonDtmShared.Common;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;

namespace AtsBasicInterpreter
{
    public class AtlasInterpreter : IAtlasInterpreter
    {
        /// <summary>
        /// Native instance handle returned by pam_create_instance; IntPtr.Zero means no instance.
        /// It is passed to every WrapperFunctions call and is the key under which the extracted
        /// isolated-storage file name is recorded.
        /// </summary>
        private IntPtr _mParameterManagement = IntPtr.Zero;
        private readonly IKernel _kernel;
        /// <summary>
        /// Mnemonic list filled by ReadParametersList, either during InitializePam or lazily by the
        /// ParameterMnemos getter; it stays null until one of those runs.
        /// </summary>
        private List<string> _listOfMnemos;
        /// <summary>
        /// Handle of the loaded wrapper library; FinalizePam unloads it and sets it back to
        /// IntPtr.Zero so a second finalize does not unload it again.
        /// </summary>
        private IntPtr _wrapperDllHandle = IntPtr.Zero;
        /// <summary>
        /// One-entry cache used by GetParameterInfo. It is replaced whenever a different mnemonic
        /// is requested, and it is set to null by DisableConsistency so the next query rereads
        /// everything from the native side.
        /// </summary>
        private AtlasParameter _currentParameter;
        /// <summary>
        /// Guards the native handle and the cached state. C# lock is reentrant, so the nested calls
        /// (GetParameterInfo inside SetParameterCurrentValue, FinalizePam inside InitializePam)
        /// take it again on the same thread without blocking.
        /// </summary>
        private readonly object _accessLock = new object();
        /// <summary>
        /// Mnemonics the native side reported as changed by the last write. The list is cleared in
        /// place and then replaced by a newly parsed list, so a list a caller obtained earlier ends
        /// up empty rather than updated.
        /// </summary>
        private List<string> _listParamModifiedLastWriting = new List<string>();
        /// <summary>
        /// Same handling as the modified list, but holds mnemonics whose visibility changed with
        /// the last write.
        /// </summary>
        private List<string> _listParamVisibilityLastWriting = new List<string>();
        /// <summary>
        /// Stays null until SetMonitoredParameters is called. SetParameterCurrentValue calls
        /// Contains on it whenever the files are valid, so it is expected to be set before any
        /// write.
        /// </summary>
        private List<string> _monitoredParameters;
        /// <summary>
        /// Mnemonics that SetParameterCurrentValue writes even when they also appear in the
        /// monitored list.
        /// </summary>
        private List<string> _monitoredSettingsParameters = new List<string>();
        /// <summary>
        /// Maps a native instance handle to the second file name returned by the isolated-storage
        /// extraction, so that FinalizePam can delete that extracted file for the instance it
        /// destroys.
        /// </summary>
        private readonly Dictionary<IntPtr, string> _gpDllIDictionary = new Dictionary<IntPtr, string>();
        /// <summary>
        /// Set by InitializePam only when both checksum checks pass, and cleared in FinalizePam;
        /// nearly every native call in the class checks it first.
        /// </summary>
        private bool isWrapperAndGpFilesValid;
        /// <summary>
        /// Separator placed between the assembly's directory and the DLL file names when the load
        /// paths are built.
        /// </summary>
        private readonly string _pathVariable = @"\";

        /// <summary>
        /// The kernel may be null. In that case there is no extraction from a zipped data folder,
        /// no isolated-storage cleanup and no error notification.
        /// </summary>
        public AtlasInterpreter(IKernel kernel)
        {
            _kernel = kernel;
        }

        #region IAtlasInterpreter Membres

        /// <summary>
        /// Holds the native result of DisableConsistency and is reset to false by
        /// EnableConsistency. While it is true, SetParameterCurrentValue does not refresh the
        /// modified and visibility lists after a write.
        /// </summary>
        public bool ConsistencyDisabled { get; private set; }

        /// <summary>
        /// When the files are invalid, ReadParametersList parses an empty string, so the list holds
        /// one empty entry instead of being null: "".Split('|') yields [""], and no "XXX" entry is
        /// there to remove.
        /// </summary>
        public List<string> ParameterMnemos
        {
            get
            {
                if (_listOfMnemos == null)
                    ReadParametersList();
                return _listOfMnemos;
            }
        }

        /// <summary>
        /// Returns false without any native call when there is no valid instance.
        /// </summary>
        public bool DisableConsistency ()
        {
            var bResult = false;

            lock (_accessLock)
            {
                if (isWrapperAndGpFilesValid)
                {
                    if (_mParameterManagement != IntPtr.Zero)
                    {
                        bResult = WrapperFunctions.disable_consistency(_mParameterManagement);
                    }
                }
            }

            // Clearing the cache makes the next GetParameterInfo reread values, which may now
            // differ because native consistency handling is off.
            ConsistencyDisabled = bResult;
            _currentParameter = null;
            return bResult;
        }

        /// <summary>
        /// Writes made while consistency was off did not refresh the change lists, so they are
        /// refreshed here after the native re-enable.
        /// </summary>
        public bool EnableConsistency ()
        {
            var bResult = false;

            lock (_accessLock)
            {
                if (isWrapperAndGpFilesValid)
                {
                    if (_mParameterManagement != IntPtr.Zero)
                    {
                        bResult = WrapperFunctions.enable_consistency(_mParameterManagement);
                    }
                }
            }

            // The refresh runs even when the native call failed or was skipped. With invalid files
            // both update methods leave their lists untouched.
            UpdateParametersModifiedDuringTheLastWritingParameter();
            UpdateParameterVisibilityDuringTheLastWritingParameter();

            // Reset to false whatever the native call returned, so the flag no longer follows a
            // failed re-enable.
            ConsistencyDisabled = false;
            return bResult;
        }

        /// <summary>
        /// Tears down the native instance. Any exception is swallowed, and the finally block always
        /// leaves the object uninitialized, so later native-backed calls do nothing until
        /// InitializePam succeeds again.
        /// </summary>
        public void FinalizePam ()
        {
            try
            {
                lock (_accessLock)
                {
                    if (_kernel != null)
                        if (_kernel.FilesManager.DataFolderZipped)
                        {

                            // The extracted copy exists only when the data folder is zipped, and
                            // its name is found under the current handle before the handle is
                            // cleared below.
                            if (_gpDllIDictionary.TryGetValue(_mParameterManagement, out var IsolatedStorageFileName))
                            {
                                _kernel.FilesManager.DeleteIsolatedStorageFile(IsolatedStorageFileName);
                            }
                        }

                    // Destroy a Parameter Management instance
                    if (isWrapperAndGpFilesValid)
                    {
                        // The instance is destroyed, and the wrapper unloaded, only while the
                        // validity flag is set; otherwise only the finally block runs.
                        WrapperFunctions.pam_destroy_instance(_mParameterManagement);

                        // Unload the wrapper library
                        if (_wrapperDllHandle != IntPtr.Zero)
                        {
                            LibraryManager.LibraryUnLoader(_wrapperDllHandle);
                            _wrapperDllHandle = IntPtr.Zero;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Cannot raise an exception
            }
            finally
            {
                // Runs even after an exception above, so the dictionary entry, the handle and the
                // validity flag are always reset together.
                _gpDllIDictionary.Remove(_mParameterManagement);
                _mParameterManagement = IntPtr.Zero;
                isWrapperAndGpFilesValid = false;
            }
        }

        /// <summary>
        /// Steps run in order: build the paths beside this assembly, optionally extract the
        /// parameter DLL, check both checksums, load the wrapper, destroy any previous instance,
        /// create a new one, record the extracted file, load the device description with the
        /// fifteen compatibility values, then read the mnemonic list. Returns false at the first
        /// failing step.
        /// </summary>
        public bool InitializePam (
            string gpDllPath,
            ushort ncdValue,
            ushort scalValue,
            ushort spnValue,
            ushort sfe1Value,
            ushort sfe2Value,
            ushort sfe3Value,
            ushort sfe4Value,
            ushort pwvuValue,
            ushort c1CtValue,
            ushort pn0Value,
            ushort pn1Value,
            ushort pn2Value,
            ushort prtValue,
            ushort pwtValue,
            ushort ctvuValue)
        {
            var bResult = false;

            lock (_accessLock)
            {
                // fixing path for wrapper file, in order to take into account dll not only in executable folder
                var directory = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                // CodeBase is a file URI whose path is percent-escaped, so it is unescaped before
                // use. The DLLs are then looked up beside this assembly rather than in the
                // process's working folder.
                var executeDirectoryName = Uri.UnescapeDataString(directory.Path);

                // The wrapper file name is fixed, while the parameter DLL path given by the caller
                // is taken relative to the assembly's directory.
                var mWrapperPath = Path.GetDirectoryName(executeDirectoryName) + _pathVariable + "AtlasWrapper.dll";
                var mGpDllPath = Path.GetDirectoryName(executeDirectoryName) + _pathVariable + gpDllPath;

                string[] extractedFiles = null;

                if (_kernel != null)
                {
                    // With a zipped data folder, the first extracted file replaces the load path
                    // and a second one, if present, is kept for later deletion.
                    if (_kernel.FilesManager.DataFolderZipped)
                    {
                        // Try extracting from isolated storage first
                        extractedFiles = _kernel.FilesManager.ExtractFileToIsoLatedStorage(gpDllPath);

                        // A null or empty extraction result leaves the path beside the assembly in
                        // use.
                        if (extractedFiles != null && extractedFiles.Length > 0)
                            mGpDllPath = extractedFiles[0];
                    }
                }

                // The wrapper's checksum is only checked when the parameter DLL passes, because &&
                // stops at the first false.
                var hasValidGpDll =
                    ChecksumValidator.ValidateChecksum(mGpDllPath,
                        AtsBasicChecksumManager.AtsBasicChecksumManager.PossibleGHashKeys);
                var hasValidWrapperDll = hasValidGpDll &&
                    ChecksumValidator.ValidateChecksum(mWrapperPath,
                        AtsBasicChecksumManager.AtsBasicChecksumManager.PossibleWHashKeys);

                bResult = hasValidGpDll && hasValidWrapperDll;
                // Set before loading because LoadDeviceDescription and ReadParametersList check
                // this flag before doing any native work.
                isWrapperAndGpFilesValid = bResult;

                if (bResult)
                {
                    // Load the wrapper library
                    _wrapperDllHandle = LibraryManager.LibraryLoader(mWrapperPath);
                    if (_wrapperDllHandle != IntPtr.Zero)
                    {
                        // Releases any instance left from an earlier initialization before a new
                        // handle overwrites the field.
                        WrapperFunctions.pam_destroy_instance(_mParameterManagement);

                        // Create a PAM instance
                        _mParameterManagement = WrapperFunctions.pam_create_instance(mGpDllPath);

                        if (_mParameterManagement != IntPtr.Zero)
                        {
                            // Only a result with at least two entries carries the file name that
                            // FinalizePam deletes later.
                            if (extractedFiles != null && extractedFiles.Length > 1)
                                _gpDllIDictionary.Add(_mParameterManagement, extractedFiles[1]);

                            if (LoadDeviceDescription(ncdValue, scalValue, spnValue, sfe1Value, sfe2Value, sfe3Value, sfe4Value, pwvuValue, c1CtValue, pn0Value, pn1Value, pn2Value, prtValue, pwtValue, ctvuValue))
                            {
                                ReadParametersList();
                                bResult = true;
                            }
                            else
                            {
                                // Called while the lock is still held, which the reentrant lock
                                // allows. It destroys the new instance, unloads the wrapper and
                                // clears the validity flag.
                                FinalizePam();
                                bResult = false;
                            }
                        }
                        else
                        {
                            bResult = false;
                        }
                    }
                    else
                    {
                        bResult = false;
                    }
                }
                else
                {
                    // The fatal message is built from resource strings and the wrapper's file
                    // name; when the kernel is null, nothing is reported and the method just
                    // returns false.
                    var message = Resource.CYBERSECURITY_ERROROPENINGFILEPATH + ' ' + Path.GetFileName(mWrapperPath) + ' ' + Resource.CYBERSECURITY_TRYAGAINORCANCEL;
                    _kernel?.ServicesManager.NotifyError(ErrorLevel.Fatal, message);
                }
            }

            return bResult;
        }


        /// <summary>
        /// Returns false when any step throws, including the deliberate exceptions below. With
        /// invalid files no native call is made and it still returns true.
        /// </summary>
        public bool ResetToFactorySettings ()
        {
            try
            {
                lock (_accessLock)
                {
                    // Back to factory settings
                    if (isWrapperAndGpFilesValid)
                    {
                        // If the native reset reports success, the method goes on to invalidate
                        // the cache and refresh the change lists.
                        var bResultBack = WrapperFunctions.back_to_factory_settings(_mParameterManagement);
                        // If going back to factory settings fails, consistency is toggled off and
                        // on, but the method still throws. The catch below turns that into a false
                        // return.
                        if (!bResultBack)
                        {
                            // need to disable and enable the consistency to back to factory settings
                            var bResultDisable = WrapperFunctions.disable_consistency(_mParameterManagement);
                            if (bResultDisable)
                            {
                                var bResultEnable = WrapperFunctions.enable_consistency(_mParameterManagement);
                                if (!bResultEnable)
                                    throw new ArgumentException("The consistency has not been enable correctly");
                            }
                            else
                            {
                                throw new ArgumentException("The consistency has not been disbled correctly");
                            }
                            throw new ArgumentException("The factory settings has failed");
                        }
                    }

                    // Blanking the cached mnemonic makes the next GetParameterInfo for any
                    // non-empty mnemonic reread values that the reset may have changed.
                    if (_currentParameter != null)
                    {
                        _currentParameter.Mnemo = string.Empty;
                    }
                    // Picks up the parameters and visibilities the reset changed, so callers can
                    // refresh their display.
                    UpdateParametersModifiedDuringTheLastWritingParameter();
                    UpdateParameterVisibilityDuringTheLastWritingParameter();
                }
            }
            // catch all
            catch (Exception)
            {
                // no notation
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns 0 when no parameter info is available.
        /// </summary>
        public uint GetParameterNumberOfDecimal (string sMnemo)
        {
            uint iNbDecimals = 0;

            lock (_accessLock)
            {
                var param = GetParameterInfo(sMnemo);
                if (param != null)
                {
                    iNbDecimals = param.NbDecimal;
                }
            }

            return iNbDecimals;
        }
        /// <summary>
        /// Returns the cached parameter's own dictionary, not a copy, so a later query for the same
        /// mnemonic can change what the caller holds.
        /// </summary>
        public Dictionary<string, int> GetParameterPossibleValues (string parameterId)
        {
            Dictionary<string, int> dicoValues = null;

            lock (_accessLock)
            {
                var param = GetParameterInfo(parameterId);
                if (param != null)
                {
                    dicoValues = param.PossibleValues;
                }
            }

            return dicoValues;
        }
        public List<string> GetParametersMnemo ()
        {
            return ParameterMnemos;
        }

        /// <summary>
        /// Returns the live list. It is cleared at the start of every SetParameterCurrentValue and
        /// replaced by each refresh.
        /// </summary>
        public List<string> GetParametersThatHaveBeenModified ()
        {
            return _listParamModifiedLastWriting;
        }

        public string GetParameterUnitId (string sMnemo)
        {
            var parametersUnit = string.Empty;

            lock (_accessLock)
            {
                var param = GetParameterInfo(sMnemo);
                if (param != null)
                {
                    parametersUnit = param.Unit;
                }
            }

            return parametersUnit;
        }

        /// <summary>
        /// Always returns false, whatever the mnemonic.
        /// </summary>
        public bool IsNumericalType (string sMnemo)
        {
            return false;
        }
        /// <summary>
        /// Returns false when the files are invalid or the native call throws. Format and Unformat
        /// call this for every conversion, so each conversion makes its own native query.
        /// </summary>
        public bool IsParameterSigned (string sMnemo)
        {
            bool bResult = false;

            try
            {
                lock (_accessLock)
                {
                    if (isWrapperAndGpFilesValid)
                    {
                        WrapperFunctions.is_signed(_mParameterManagement, ref bResult, sMnemo);
                    }
                }
            }
            catch (Exception)
            {
                // no notation
            }

            return bResult;
        }
        public List<string> GetMonitoredParameters ()
        {
            return _monitoredParameters;
        }
        /// <summary>
        /// Stores the caller's list reference as is, without copying it.
        /// </summary>
        public void SetMonitoredParameters (List<string> monitoredParams)
        {
            _monitoredParameters = monitoredParams;
        }

        public List<string> GetMonitoredSettingsParameters()
        {
            return _monitoredSettingsParameters;
        }
        public void SetMonitoredSettingsParameters(List<string> parameterList)
        {
            _monitoredSettingsParameters = parameterList;
        }

        /// <summary>
        /// Converts the new value and the cached current value to the raw 32-bit form and compares
        /// them. A write is attempted only when they differ and the parameter may be written. The
        /// result is true when the value is unchanged or the write is skipped. Example: signed
        /// parameter, current -5, new -5 gives 0xFFFFFFFB on both sides, so nothing is written and
        /// true is returned.
        /// </summary>
        public bool SetParameterCurrentValue (string sMnemo, long value)
        {
            bool bResult;
            lock (_accessLock)
            {
                // Cleared up front so that callers see empty change lists when no write happens.
                _listParamModifiedLastWriting.Clear();
                _listParamVisibilityLastWriting.Clear();
                var param = GetParameterInfo(sMnemo);
                if (param != null)
                {
                    var uNewValue = Format(value, param);
                    bResult = true;
                    // For signed parameters the cached long is narrowed to int to pick the int
                    // overload of Format. Example: -5 becomes 0xFFFFFFFB; unsigned values go
                    // through the long overload.
                    var lOldValue = IsParameterSigned(param.Mnemo) ? Format((int)param.CurrentValue, param) : Format(param.CurrentValue, param);
                    if (lOldValue != uNewValue)
                    {
                        // Parameters in the monitored list are not written unless they are also in
                        // the settings list.
                        if ((isWrapperAndGpFilesValid && !_monitoredParameters.Contains(param.Mnemo)) || _monitoredSettingsParameters.Contains(param.Mnemo))
                        {
                            if (WrapperFunctions.write_value(_mParameterManagement, uNewValue, param.Mnemo))
                            {
                                // While consistency is disabled, the refresh is left to
                                // EnableConsistency.
                                if (!ConsistencyDisabled)
                                {
                                    UpdateParametersModifiedDuringTheLastWritingParameter();
                                    UpdateParameterVisibilityDuringTheLastWritingParameter();
                                }

                                // The cache takes the written raw value, widened by signedness,
                                // instead of reading it back from the native side.
                                param.CurrentValue = Unformat(uNewValue, param);
                            }
                            else
                            {
                                // On a failed write, the old raw value is written back and the
                                // method reports false.
                                WrapperFunctions.write_value(_mParameterManagement, lOldValue, param.Mnemo);
                                GetParameterInfo(param.Mnemo);
                                bResult = false;
                            }
                        }
                    }
                }
                else
                {
                    bResult = false;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Scales the displayed decimal by 10 to the power of the parameter's decimal count and
        /// rounds to an integer. Example: "12.5" with 2 decimals gives 12.5 * 100 = 1250. The
        /// invariant culture makes '.' the decimal separator on every locale.
        /// </summary>
        public long TransformDisplayedValueToRealValue (string sMnemo, string sDispValue)
        {
            uint nDecimal;
            // GetParameterInfo takes the lock itself, so this call is made before the explicit
            // locks below.
            var param = GetParameterInfo(sMnemo);
            // The native decimal query is used only when no parameter info came back.
            if (isWrapperAndGpFilesValid && param == null)
            {
                lock (_accessLock)
                {
                    var value = 0;
                    WrapperFunctions.get_number_of_decimals(_mParameterManagement, ref value, sMnemo);
                    nDecimal = Convert.ToUInt32(value);
                }
            }
            else
            {
                lock (_accessLock)
                {
                    nDecimal = param.NbDecimal;
                }
            }

            // Convert.ToInt64 on a decimal rounds halves to the nearest even integer. Example:
            // "1.005" with 2 decimals gives 100.5, which becomes 100.
            return Convert.ToInt64(Convert.ToDecimal(sDispValue, CultureInfo.InvariantCulture) * (decimal)Math.Pow(10, nDecimal),
                                   CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Divides the raw value by 10 to the power of the decimal count. Example: 1250 with 2
        /// decimals gives "12.5". Only mnemonics already in the read list are converted; others
        /// give an empty string. The list is read directly, so it must have been filled by
        /// InitializePam or the ParameterMnemos getter.
        /// </summary>
        public string TransformRealValueToDisplayedValue (string sMnemo, long iRealValue)
        {
            string sDispValue = string.Empty;

            if (_listOfMnemos.Contains(sMnemo))
            {
                var param = GetParameterInfo(sMnemo);
                uint nDecimal;
                if (isWrapperAndGpFilesValid && param == null)
                {
                    lock (_accessLock)
                    {
                        var value = 0;
                        WrapperFunctions.get_number_of_decimals(_mParameterManagement, ref value, sMnemo);
                        nDecimal = Convert.ToUInt32(value);
                    }
                }
                else
                {
                    lock (_accessLock)
                    {
                        nDecimal = param.NbDecimal;
                    }
                }

                sDispValue = Convert.ToString(Convert.ToDecimal(iRealValue, CultureInfo.InvariantCulture) / (decimal)Math.Pow(10, nDecimal),
                                              CultureInfo.InvariantCulture);
            }
            return sDispValue;
        }

        /// <summary>
        /// Returns the enum's default value when no info is available.
        /// </summary>
        public AtlasParameter.EnumType GetParameterType (string sMnemo)
        {
            var type = default(AtlasParameter.EnumType);

            lock (_accessLock)
            {
                var param = GetParameterInfo(sMnemo);
                if (param != null)
                {
                    type = param.Type;
                }
            }

            return type;
        }

        /// <summary>
        /// Keeps one cached entry: a request for the same mnemonic returns it unchanged, and any
        /// other mnemonic builds a new entry from native reads. Range comes first because it sets
        /// Type, which the unit step and the possible-values branch below depend on.
        /// </summary>
        public AtlasParameter GetParameterInfo (string sMnemo)
        {
            lock (_accessLock)
            {
                if (_currentParameter?.Mnemo != sMnemo)
                {
                    if (ParameterMnemos != null)
                    {
                        ParameterMnemos.Contains(sMnemo);
                    }

                    // A new object is created each time, so references handed out earlier keep
                    // their old data.
                    _currentParameter = new AtlasParameter { Mnemo = sMnemo };
                    // Also sets Type, IsSigned and ValueType through UpdateType; if the range call
                    // fails, Type keeps its default value.
                    UpdateMinAndMaxValueParameter(_currentParameter);
                    // The unit is read before the decimal count, so the decimal suffix is applied
                    // to it.
                    UpdateUnitNameParameter(_currentParameter);
                    UpdateNbDecimalParameter(_currentParameter);
                    // The raw value is widened according to the native signedness query.
                    UpdateCurrentValue(_currentParameter);
                    UpdateDefaultValueParameter(_currentParameter);

                    // Only list-typed parameters get a possible-values dictionary; for other types
                    // any dictionary already present is emptied.
                    if (_currentParameter.Type == AtlasParameter.EnumType.MappedList || _currentParameter.Type == AtlasParameter.EnumType.MixedList ||
                        _currentParameter.Type == AtlasParameter.EnumType.SpecificList)
                    {
                        UpdatePossibleValues(_currentParameter);
                    }
                    else
                    {
                        _currentParameter.PossibleValues?.Clear();
                        if (_currentParameter.PossibleValues != null)
                            _currentParameter.PossibleValuesDicoName = string.Empty;
                    }
                }

                return _currentParameter;
            }
        }

        /// <summary>
        /// Does nothing with the given list.
        /// </summary>
        public void UpdateModifiedParameterProperties (List<string> mnemoOfParamToUpdate)
        {
        }

        public List<string> GetParametersVisibilityThatHaveBeenModified ()
        {
            return _listParamVisibilityLastWriting;
        }

        /// <summary>
        /// Returns false when the files are invalid, there is no instance, or the native call
        /// throws.
        /// </summary>
        public bool GetParameterVisibility (string hmiId)
        {
            var isVisible = false;

            try
            {
                lock (_accessLock)
                {
                    if (isWrapperAndGpFilesValid)
                    {
                        if (_mParameterManagement != IntPtr.Zero)
                        {
                            isVisible = WrapperFunctions.get_parameter_visibility(_mParameterManagement, hmiId);
                        }
                    }
                }
            }// catch all
            catch (Exception)
            {
                // no notation
            }

            return isVisible;
        }

        #endregion

        //------------------------------------------------------------------------------
        // PRIVATE METHODS
        //------------------------------------------------------------------------------
        private bool LoadDeviceDescription (
                                            ushort ncdValue,
                                            ushort scalValue,
                                            ushort spnValue,
                                            ushort sfe1Value,
                                            ushort sfe2Value,
                                            ushort sfe3Value,
                                            ushort sfe4Value,
                                            ushort pwvuValue,
                                            ushort c1CtValue,
                                            ushort pn0Value,
                                            ushort pn1Value,
                                            ushort pn2Value,
                                            ushort prtValue,
                                            ushort pwtValue,
                                            ushort ctvuValue)
        {
            // Loads the description, then sends the fifteen compatibility values as a uint array
            // in parameter order, writes 1 to "FRY", and restores factory settings. Any failing
            // step stops the sequence and returns false. Only InitializePam calls it, and it does
            // so while holding the lock.
            var bResult = false;
            if (isWrapperAndGpFilesValid)
            {
                if (WrapperFunctions.load_device_description(_mParameterManagement))
                {
                    uint[] valueArray = { ncdValue, scalValue, spnValue, sfe1Value, sfe2Value, sfe3Value, sfe4Value, pwvuValue, c1CtValue, pn0Value, pn1Value, pn2Value, prtValue, pwtValue, ctvuValue };
                    // Loads the device's parameters' default values of the compatibility params.
                    if (WrapperFunctions.set_compat_data_values(_mParameterManagement, valueArray, valueArray.Length))
                    {
                          if (WrapperFunctions.write_value(_mParameterManagement, 1, "FRY"))
                          {
                              if (WrapperFunctions.back_to_factory_settings(_mParameterManagement))
                              {
                                  // Loads the device's parameters' default values.
                                 bResult = true;
                             }
                        }
                    }
                }
            }
            return bResult;
        }

        private void ReadParametersList ()
        {
            var strMnemos = string.Empty;

            // Gets the list of parameters mnemonics
            if (isWrapperAndGpFilesValid)
            {
                // The native side returns all mnemonics as a single pipe-separated ANSI string.
                var pRes = WrapperFunctions.get_all_parameters_mnemos(_mParameterManagement);
                if (pRes != IntPtr.Zero)
                {
                    strMnemos = Marshal.PtrToStringAnsi(pRes);
                }
            }
            _listOfMnemos = RetrieveMnemoListFromString(strMnemos);
        }

        /// <summary>
        /// Splits on '|' and drops the first "XXX" entry only, since List.Remove removes one
        /// occurrence. Example: "A|XXX|B" gives [A, B]. An empty string gives a list with one empty
        /// entry.
        /// </summary>
        private List<string> RetrieveMnemoListFromString (string pBuffer)
        {
            var mListOfMnemos = new List<string>(pBuffer.Split('|'));
            mListOfMnemos.Remove("XXX");
            return mListOfMnemos;
        }

        /// <summary>
        /// Fills the dictionary according to the list type and sets nValues to the native count.
        /// idem ends true only for a mixed list whose new entries match the existing dictionary.
        /// Returns false for non-list types or when the native call fails.
        /// </summary>
        private bool GetParameterAuthorizedValues (AtlasParameter param,
                                                   ref Dictionary<string, int> dicoValues,
                                                   ref int nValues,
                                                   ref string sDicoName,
                                                   ref bool idem)
        {
            bool bResult = false;
            switch (param.Type)
            {
                case AtlasParameter.EnumType.MappedList:
                case AtlasParameter.EnumType.SpecificList:
                    // Get the number of possible list values
                    var psPossListValues = IntPtr.Zero;
                    if (isWrapperAndGpFilesValid && WrapperFunctions.get_possible_list_values(_mParameterManagement,
                                                                                              ref nValues,
                                                                                              ref psPossListValues,
                                                                                              param.Mnemo))
                    {

                        // Copies nValues 16-bit indexes out of the native buffer. Each index is
                        // resolved to a label by SetOneListMnemonic.
                        if (nValues > 0)
                        {
                            var mPossListValues = new short[nValues];
                            Marshal.Copy(psPossListValues, mPossListValues, 0, nValues);

                            foreach (var one in mPossListValues)
                            {
                                SetOneListMnemonic(one, param, ref sDicoName, ref dicoValues);
                            }
                        }
                        bResult = true;
                    }
                    break;
                case AtlasParameter.EnumType.MixedList:
                    // Get the number of possible value for a mixed list
                    if (isWrapperAndGpFilesValid && WrapperFunctions.get_number_of_mixed_mnemonics(_mParameterManagement, ref nValues, param.Mnemo))
                    {
                        // idem starts true only when the count equals the existing dictionary's
                        // size; any key missing from it turns idem false below.
                        idem = param.PossibleValues != null && nValues == param.PossibleValues.Count;

                        for (var i = 0; i < nValues; i++)
                        {
                            ushort value = 0;
                            var mnemoMask = string.Empty;
                            var pRes = WrapperFunctions.get_one_mixed_specific_value(_mParameterManagement, ref value, i, param.Mnemo);

                            if (pRes != IntPtr.Zero)
                            {
                                mnemoMask = Marshal.PtrToStringAnsi(pRes);
                            }

                            if (mnemoMask != null)
                            {
                                // Masks have the form prefix#label: the part before '#' becomes
                                // the dictionary name and the part after it becomes the key.
                                // Example: "ABC#DEF" gives name "ABC" and key "DEF". With no '#',
                                // IndexOf returns -1 and Substring(0) keeps the whole mask as the
                                // key.
                                var index = mnemoMask.IndexOf('#');
                                if (index > 0)
                                {
                                    sDicoName = mnemoMask.Substring(0, index);
                                }
                                if (idem && param.PossibleValues != null && !param.PossibleValues.ContainsKey(mnemoMask))
                                {
                                    idem = false;
                                }
                                // Dictionary.Add throws if two masks give the same label. Each
                                // value is the raw value widened by signedness.
                                dicoValues.Add(mnemoMask.Substring(index + 1), (int)Unformat(value, param));
                            }
                        }

                        // When no mask carried a prefix, the mnemonic itself serves as the
                        // dictionary name.
                        if (string.IsNullOrEmpty(sDicoName))
                        {
                            sDicoName = param.Mnemo;
                        }

                        bResult = true;
                    }
                    break;
            }
            return bResult;
        }

        /// <summary>
        /// For Numeric parameters with valid files, and for MixedList parameters, the native unit
        /// mnemonic is read; other types get an empty unit. If the native pointer is zero, the unit
        /// is left as it was.
        /// </summary>
        private void UpdateUnitNameParameter (AtlasParameter parameter)
        {
            if (isWrapperAndGpFilesValid && parameter.Type == AtlasParameter.EnumType.Numeric || parameter.Type == AtlasParameter.EnumType.MixedList)
            {
                var ref_high = IntPtr.Zero;
                WrapperFunctions.get_unit_mnemonic(_mParameterManagement, parameter.Mnemo, ref ref_high);
                if (ref_high != IntPtr.Zero)
                {
                    var name = Marshal.PtrToStringAnsi(ref_high);
                    parameter.Unit = name;
                }
            }
            else
            {
                parameter.Unit = "";
            }
        }

        /// <summary>
        /// Replaces the visibility list with the parsed native pipe string; if anything throws, the
        /// list is left empty.
        /// </summary>
        private void UpdateParameterVisibilityDuringTheLastWritingParameter ()
        {
            var paramVisibilityModified = string.Empty;
            try
            {
                lock (_accessLock)
                {
                    if (isWrapperAndGpFilesValid)
                    {
                        var pRes =
                            WrapperFunctions.get_visibility_modified_during_the_last_writing_of_parameter(
                                                                                                          _mParameterManagement);
                        if (pRes != IntPtr.Zero)
                        {
                            paramVisibilityModified = Marshal.PtrToStringAnsi(pRes);
                        }
                        _listParamVisibilityLastWriting.Clear();

                        _listParamVisibilityLastWriting = RetrieveMnemoListFromString(paramVisibilityModified);
                    }
                }
            }// catch all
            catch (Exception)
            {
                _listParamVisibilityLastWriting.Clear();
            }
        }

        /// <summary>
        /// Replaces the modified list with the parsed native pipe string; if anything throws, the
        /// list is left empty.
        /// </summary>
        private void UpdateParametersModifiedDuringTheLastWritingParameter ()
        {
            var inheritanceList = string.Empty;

            try
            {
                lock (_accessLock)
                {
                    if (isWrapperAndGpFilesValid)
                    {
                        var pRes =
                            WrapperFunctions.get_parameters_modified_during_the_last_writing_of_parameter_value(
                                                                                                                _mParameterManagement);
                        if (pRes != IntPtr.Zero)
                        {
                            inheritanceList = Marshal.PtrToStringAnsi(pRes);
                        }
                        _listParamModifiedLastWriting.Clear();

                        _listParamModifiedLastWriting = RetrieveMnemoListFromString(inheritanceList);
                    }
                }
            }// catch all
            catch (Exception)
            {
                _listParamModifiedLastWriting.Clear();
            }
        }

        /// <summary>
        /// Leaves CurrentValue unchanged when the files are invalid or the native read fails.
        /// </summary>
        private bool UpdateCurrentValue (AtlasParameter parameter)
        {
            uint value = 0;
            bool bResult = false;

            if (isWrapperAndGpFilesValid && WrapperFunctions.read_value(_mParameterManagement, ref value, parameter.Mnemo))
            {
                parameter.CurrentValue = Unformat(value, parameter);
                bResult = true;
            }

            return bResult;
        }

        private bool UpdateDefaultValueParameter (AtlasParameter parameter)
        {
            uint value = 0;
            var bResult = false;

            if (isWrapperAndGpFilesValid && WrapperFunctions.get_default_value(_mParameterManagement, ref value, parameter.Mnemo))
            {
                parameter.DefaultValue = Unformat(value, parameter);
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Stores the decimal count and appends a scale suffix to the unit, after cutting it at its
        /// first '_' so repeated calls don't stack suffixes. Examples for unit "V": 0 decimals
        /// gives "V_1", 1 gives "V_0_1", 2 gives "V_0_01". NbDecimal is set from value even when
        /// the native call fails.
        /// </summary>
        private bool UpdateNbDecimalParameter (AtlasParameter parameter)
        {
            int value = 0;
            var bResult = false;
            if (isWrapperAndGpFilesValid)
            {
                bResult = WrapperFunctions.get_number_of_decimals(_mParameterManagement, ref value, parameter.Mnemo);
                parameter.NbDecimal = (uint)value;

                if (!string.IsNullOrEmpty(parameter.Unit))
                {
                    var spaceIndex = parameter.Unit.IndexOf('_');
                    var name = spaceIndex > 0 ? parameter.Unit.Substring(0, spaceIndex) : parameter.Unit;
                    name += "_";
                    if (value > 0)
                    {
                        name += "0_";
                        for (uint i = 1; i < parameter.NbDecimal; i++)
                        {
                            name += "0";
                        }
                    }
                    name += "1";
                    parameter.Unit = name;
                }
            }
            return bResult;
        }

        /// <summary>
        /// The type is read only after the native range call succeeds. The range bounds are then
        /// widened to long by signedness; if either step fails, both bounds keep their previous
        /// values.
        /// </summary>
        private bool UpdateMinAndMaxValueParameter (AtlasParameter parameter)
        {
            var bResult = false;
            uint ref_low = 0;
            uint ref_high = 0;
            if (isWrapperAndGpFilesValid && WrapperFunctions.get_range(_mParameterManagement, ref ref_low, ref ref_high, parameter.Mnemo))
            {
                if (UpdateType(parameter))
                {
                    parameter.MinimumValue = Unformat(ref_low, parameter);
                    parameter.MaximumValue = Unformat(ref_high, parameter);
                    bResult = true;
                }
            }
            return bResult;
        }

        /// <summary>
        /// The native type code is cast straight to the enum. Signedness is queried separately and
        /// also sets ValueType.
        /// </summary>
        private bool UpdateType (AtlasParameter parameter)
        {
            var bResult = false;
            var value = 0;
            var composedMnemoIndex = 0;
            var numericDataType = 0;
            if (isWrapperAndGpFilesValid && WrapperFunctions.get_types(_mParameterManagement, ref value, ref composedMnemoIndex, ref numericDataType, parameter.Mnemo))
            {
                parameter.Type = (AtlasParameter.EnumType)value;
                bool isSigned = false;
                WrapperFunctions.is_signed(_mParameterManagement, ref isSigned, parameter.Mnemo);
                parameter.IsSigned = isSigned;
                parameter.ValueType = parameter.IsSigned ? AtlasParameter.EnumValueType.SignedValue : AtlasParameter.EnumValueType.UnsignedValue;
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Replaces the dictionary only when the read succeeded and idem is false. For mapped and
        /// specific lists idem is never set, so every successful read replaces it.
        /// </summary>
        private void UpdatePossibleValues (AtlasParameter param)
        {
            var dicoValues = new Dictionary<string, int>(StringComparer.Ordinal);
            var value = 0;
            var sDicoName = string.Empty;
            var idem = false;

            if (GetParameterAuthorizedValues(param, ref dicoValues, ref value, ref sDicoName, ref idem) && idem == false)
            {
                param.PossibleValues = dicoValues;
                param.PossibleValuesDicoName = sDicoName;
            }
        }

        /// <summary>
        /// Resolves one index to a label. A prefix#label mask sets the dictionary name and adds the
        /// label under the index. A mask without a prefix is added as is, unless it equals the
        /// parameter's own mnemonic or is already a key.
        /// </summary>
        private void SetOneListMnemonic (int iIndex, AtlasParameter param, ref string sDicoName, ref Dictionary<string, int> dicoValues)
        {
            lock (_accessLock)
            {
                if (isWrapperAndGpFilesValid)
                {
                    var pRes = IntPtr.Zero;
                    WrapperFunctions.get_one_list_mnemonic(_mParameterManagement, iIndex, param.Mnemo, ref pRes);
                    if (pRes != IntPtr.Zero)
                    {
                        var mnemoMask = Marshal.PtrToStringAnsi(pRes);

                        if (mnemoMask != null)
                        {
                            var index = mnemoMask.IndexOf('#');

                            if (index > 0)
                            {
                                sDicoName = mnemoMask.Substring(0, index);
                                dicoValues.Add(mnemoMask.Substring(index + 1), iIndex);
                            }
                            else
                            {
                                if (!mnemoMask.Equals(param.Mnemo))
                                {
                                    if (!dicoValues.ContainsKey(mnemoMask))
                                    {
                                        dicoValues.Add(mnemoMask, iIndex);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Widens a raw 32-bit value to long. Signed parameters reinterpret the bits as int:
        /// 0xFFFFFFFE gives -2 when signed and 4294967294 when unsigned.
        /// </summary>
        private long Unformat (uint value, AtlasParameter parameter)
        {
            long unformatedValue;
            if (IsParameterSigned(parameter.Mnemo))
            {
                unformatedValue = (int)value;
            }
            else
            {
                unformatedValue = value;
            }
            return unformatedValue;
        }

        /// <summary>
        /// For signed parameters, a negative int is stored as its two's-complement bits; for
        /// example -2 becomes 0xFFFFFFFE.
        /// </summary>
        private uint Format (int value, AtlasParameter param)
        {
            uint formatedValue = 0;

            if (IsParameterSigned(param.Mnemo))
            {
                // negative value
                if (value < int.MinValue)
                {
                    formatedValue = 0x00000000;
                }

                // negative value
                else if (value < 0 && value >= int.MinValue)
                {
                    formatedValue = (uint)value;
                }

                // positive value
                else if (value >= 0 && value <= int.MaxValue)
                {
                    formatedValue = (uint)value;
                }

                // positive value
                else if (value > int.MaxValue)
                {
                    formatedValue = 0x7FFFFFFF;
                }
                else
                {
                    formatedValue = 0x00000000;
                }
            }
            else
            {
                if (value > 0xFFFFFFFF)
                {
                    formatedValue = 0xFFFFFFFF;
                }
                else
                {
                    formatedValue = (uint)value;
                }
            }

            return formatedValue;
        }
        /// <summary>
        /// For signed parameters the long is first narrowed to int, which in the default unchecked
        /// context keeps only its low 32 bits: 5000000000 becomes 705032704. For unsigned
        /// parameters, values above 0xFFFFFFFF are clamped, so 5000000000 becomes 4294967295.
        /// </summary>
        private uint Format (long value, AtlasParameter param)
        {
            uint formatedValue = 0;

            if (IsParameterSigned(param.Mnemo))
            {
                var sint = (int)value;
                // negative value
                if (sint < 0 && sint >= int.MinValue)
                {
                    formatedValue = (uint)sint;
                }

                // positive value
                else if (sint >= 0 && sint <= int.MaxValue)
                {
                    formatedValue = (uint)sint;
                }

                // positive value
                else if (sint > int.MaxValue)
                {
                    formatedValue = 0x7FFFFFFF;
                }
                else
                {
                    formatedValue = 0x00000000;
                }
            }
            else
            {
                if (value > 0xFFFFFFFF)
                {
                    formatedValue = 0xFFFFFFFF;
                }
                else
                {
                    formatedValue = (uint)value;
                }
            }

            return formatedValue;
        }

    }
}
