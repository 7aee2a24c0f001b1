/*
 * Wraps a native parameter-management library. InitializePam validates the checksums of a wrapper
 * DLL and a device-specific gp DLL, loads the wrapper, creates a native instance from the gp DLL
 * and loads the device description. After that, other members read or write parameters through
 * WrapperFunctions calls on that instance handle. Reads go through GetParameterInfo, which caches
 * one AtlasParameter and refills it from the wrapper whenever a different mnemo is asked for.
 * Writes go through SetParameterCurrentValue, which converts values to the wrapper's 32-bit form
 * and then collects the parameters whose value or visibility changed. One reentrant lock guards
 * the shared state, and FinalizePam releases the instance and the library.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using AtsOptimumDtmChecksumManager;
using AtsOptimumDtmModel;
using AtsOptimumInterpreter.Properties;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonDtmShared.Common;
using WrapperFunctions = AtsBasicInterpreter.WrapperFunctions;


namespace AtsOptimumInterpreter
{
    /// <summary>
    /// Most public members catch every exception and return a default such as false, 0, an empty
    /// string or null, so callers cannot tell a wrapper failure from an absent value.
    /// TransformDisplayedValueToRealValue does not catch, so its parsing and conversion errors
    /// reach the caller.
    /// </summary>
    public class AtlasInterpreter : IAtlasInterpreter
    {
        #region variables

        /// <summary>
        /// May be null; each use checks for null before touching the files or services managers.
        /// </summary>
        private readonly IKernel kernel;

        /// <summary>
        /// Monitor locks are reentrant, so public methods that hold this lock can call
        /// GetParameterInfo or IsParameterSigned, which take it again, without deadlocking.
        /// </summary>
        private readonly object accessLock = new object();

        /// <summary>
        /// Handle from LibraryManager.LibraryLoader, kept so FinalizePam can unload the wrapper DLL
        /// explicitly; it is reset to IntPtr.Zero once unloaded.
        /// </summary>
        private IntPtr wrapperDllHandle = IntPtr.Zero;

        /// <summary>
        /// Lazily filled by ReadParametersList through the ParameterMnemos getter, and refreshed on
        /// each successful InitializePam.
        /// </summary>
        private List<string> listOfMnemos;

        /// <summary>
        /// Single-entry cache used by GetParameterInfo; it is reused only while its Mnemo equals
        /// the requested one, so setting it to null or blanking its Mnemo forces the next lookup to
        /// read again from the wrapper.
        /// </summary>
        private AtlasParameter _currentParameter;

        /// <summary>
        /// Mnemos the wrapper reported as changed by the last write; the refresh method swaps in a
        /// new list, while SetParameterCurrentValue clears this one in place.
        /// </summary>
        private List<string> _listParamModifiedLastWriting = new List<string>();

        /// <summary>
        /// Visibility ids the wrapper reported as changed by the last write, kept with the same
        /// replace-or-clear rules as the modified list.
        /// </summary>
        private List<string> _listParamVisibilityLastWriting = new List<string>();

        /// <summary>
        /// Caller-supplied list stored by reference; while it is non-null, a mnemo in it is only
        /// written if it also appears in the monitored settings list.
        /// </summary>
        private List<string> _monitoredParameters;

        /// <summary>
        /// Mnemos that SetParameterCurrentValue always writes, whatever the monitored list holds;
        /// starts empty so Contains never runs on null unless a caller sets null.
        /// </summary>
        private List<string> _monitoredSettingsParameters = new List<string>();


        /// <summary>
        /// True only after both DLLs pass the checksum check in InitializePam; most wrapper calls
        /// are skipped while it is false, and FinalizePam always resets it.
        /// </summary>
        private bool isWrapperAndGpFilesValid;

        /// <summary>
        /// parameter management instance created by the wrapper
        /// </summary>
        private IntPtr mParamterManagement = IntPtr.Zero;

        /// <summary>
        /// Separator placed between the assembly's directory and the DLL file names when building
        /// their paths.
        /// </summary>
        private string _pathVariable = "\\";

        /// <summary>
        /// Maps a native instance handle to the isolated-storage path that FinalizePam deletes,
        /// filled only when the data folder is zipped and extraction returned a second path.
        /// </summary>
        readonly Dictionary<IntPtr, string> gpDllIDictionary = new Dictionary<IntPtr, string>();
        #endregion

        #region constructor / destructor

        /// <summary>
        /// Only stores the kernel; no native resource is touched until InitializePam runs.
        /// </summary>
        public AtlasInterpreter(IKernel kernel)
        {
            this.kernel = kernel;
        }

        #endregion

        #region IAtlasInterpreter

        /// <summary>
        /// Set from the wrapper's result by DisableConsistency and forced back to false by
        /// EnableConsistency; while it is true, SetParameterCurrentValue skips refreshing the
        /// modified and visibility lists.
        /// </summary>
        public bool ConsistencyDisabled { get; private set; }

        /// <summary>
        /// The first read loads the list. Without a valid wrapper the list is built from an empty
        /// string, so it holds one empty entry rather than being null.
        /// </summary>
        public List<string> ParameterMnemos
        {
            get
            {
                if (listOfMnemos == null)
                {
                    ReadParametersList();
                }
                return listOfMnemos;
            }
        }

        /// <summary>
        /// Returns false without calling the wrapper when the DLLs failed validation or no instance
        /// exists.
        /// </summary>
        public bool DisableConsistency()
        {
            // Initialize the return value
            var retVal = false;
            try
            {
                lock (accessLock)
                {
                    if (isWrapperAndGpFilesValid && mParamterManagement != IntPtr.Zero)
                    {
                        retVal = WrapperFunctions.disable_consistency(mParamterManagement);
                    }
                }

                // The flag mirrors what the wrapper reported. Dropping the cached parameter makes
                // the next GetParameterInfo read fresh values instead of returning ones read
                // before consistency changed.
                ConsistencyDisabled = retVal;
                _currentParameter = null;
            }
            catch (Exception)
            {
                // nothing to do
            }

            return retVal;
        }

        /// <summary>
        /// Unlike DisableConsistency, the flag is cleared whatever the wrapper returns, and the
        /// cached parameter is kept.
        /// </summary>
        public bool EnableConsistency()
        {
            // Initialize the return value
            var retVal = false;
            try
            {
                lock (accessLock)
                {
                    if (isWrapperAndGpFilesValid && mParamterManagement != IntPtr.Zero)
                    {
                        retVal = WrapperFunctions.enable_consistency(mParamterManagement);
                    }
                }
                // Writes made while consistency was off skipped these refreshes, so the lists are
                // pulled from the wrapper once it is re-enabled.
                UpdateParametersModifiedDuringTheLastWritingParameter();
                UpdateParameterVisibilityDuringTheLastWritingParameter();
                ConsistencyDisabled = false;
            }
            catch (Exception)
            {
                // nothing to do
            }
            return retVal;
        }

        /// <summary>
        /// Deletes the extracted gp DLL copy when the data folder is zipped, destroys the native
        /// instance and unloads the wrapper. The finally block clears the handle, its dictionary
        /// entry and the validity flag even when a step throws, so a later InitializePam starts
        /// from a blank state.
        /// </summary>
        public void FinalizePam()
        {
            try
            {
                lock (accessLock)
                {
                    // The isolated-storage copy exists only when InitializePam extracted it, which
                    // happens under the same zipped-folder condition.
                    if (kernel != null && kernel.FilesManager.DataFolderZipped)
                    {
                        if (gpDllIDictionary.ContainsKey(mParamterManagement))
                        {
                            var fullPath = gpDllIDictionary[mParamterManagement];
                            kernel.FilesManager.DeleteIsolatedStorageFile(fullPath);
                        }
                    }

                    // Destroying the instance and unloading the library only happen when
                    // validation had succeeded; the handle check avoids unloading twice.
                    if (isWrapperAndGpFilesValid)
                    {
                        WrapperFunctions.pam_destroy_instance(mParamterManagement);
                        // free library
                        if (wrapperDllHandle != IntPtr.Zero)
                        {
                            LibraryManager.LibraryUnLoader(wrapperDllHandle);
                            wrapperDllHandle = IntPtr.Zero;
                        }
                    }
                }
                }
            catch (Exception)
            {
                // nothing to do
            }
            finally
            {
                gpDllIDictionary.Remove(mParamterManagement);
                mParamterManagement = IntPtr.Zero;
                isWrapperAndGpFilesValid = false;
            }
        }

        /// <summary>
        /// Returns true only when both checksums pass, the wrapper loads, a native instance is
        /// created and the device description with the seventeen compatibility values loads. If the
        /// description fails to load, FinalizePam runs and false is returned. If checksum
        /// validation fails, an error naming the wrapper DLL file is sent through the kernel
        /// services.
        /// </summary>
        public bool InitializePam(string gpDllPath,
                                       ushort ncdValue, ushort scalValue, ushort spnValue, ushort sfe1Value,
                                       ushort sfe2Value, ushort sfe3Value, ushort sfe4Value, ushort pwvuValue,
                                       ushort c1CtValue, ushort pn0Value, ushort pn1Value, ushort pn2Value, ushort prtValue,
                                       ushort pwtValue, ushort ctvuValue, ushort o1CtValue, ushort o1CgValue)
        {
            var retVal = false;

            try
            {
                lock (accessLock)
                {
                    // search for dlls in the same directory where this DTM is located
                    var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                    // CodeBase is a URI, so its path is unescaped (for example %20 becomes a
                    // space) before it is used as a file path.
                    var assemblyPath = Uri.UnescapeDataString(uriBuilder.Path);
                    // The wrapper DLL is always looked for next to the executing assembly,
                    // whatever the data folder holds.
                    var wrapperDllPath = Path.GetDirectoryName(assemblyPath) + _pathVariable + "AtlasWrapper.dll";
                    
                    // compute wrapper (& gp) dll full path
                    var gpDllFullPath = Path.GetDirectoryName(assemblyPath) + _pathVariable + gpDllPath;

                    // Extraction result: element 0 is the path the wrapper loads from, and element
                    // 1, when present, is the path stored for deletion by FinalizePam.
                    string[] fullPaths = null;
                    if (kernel != null && kernel.FilesManager.DataFolderZipped)
                    {
                        // we store the gp dll in isolated storage because of a path length limitation
                        // (a long path to the data folder makes the wrapper crash when loading the library)
                        fullPaths = kernel.FilesManager.ExtractFileToIsoLatedStorage(gpDllPath);
                        // When extraction returns nothing, the path next to the assembly built
                        // above is kept.
                        if (fullPaths != null && fullPaths.Length > 0)
                        {
                            gpDllFullPath = fullPaths[0];
                        }
                    }
                    // check checksum
                    retVal = ChecksumValidator.ValidateChecksum(gpDllFullPath, AtsOptimumDtmChecksumManager.AtsOptimumDtmChecksumManager.PossibleGHashKeys) &&
                        ChecksumValidator.ValidateChecksum(wrapperDllPath, AtsOptimumDtmChecksumManager.AtsOptimumDtmChecksumManager.PossibleWHashKeys);
                    
                    // save the status of the path read
                    isWrapperAndGpFilesValid = retVal;

                    // Both files must match one of their allowed hash keys; on failure the
                    // validity flag stays false and no native code is loaded.
                    if (retVal)
                    {
                        // load library manually so that we can unload it manually
                        // otherwise when the provider is killed, this .dll is kept loaded
                        wrapperDllHandle = LibraryManager.LibraryLoader(wrapperDllPath);

                        // Any previous instance is destroyed before a new one is created, so
                        // calling InitializePam again replaces the instance instead of keeping
                        // two.
                        if (wrapperDllHandle != IntPtr.Zero)
                        {
                            WrapperFunctions.pam_destroy_instance(mParamterManagement);
                            mParamterManagement = WrapperFunctions.pam_create_instance(gpDllFullPath);

                            // The gp DLL path goes to the wrapper's create call, so the instance
                            // is tied to that device file.
                            if (mParamterManagement != IntPtr.Zero)
                            {
                                // to remove gp dll from isolated storage when finishing the pam
                                if (fullPaths != null && fullPaths.Length > 1)
                                {
                                    // Dictionary.Add throws on a duplicate handle; the outer catch
                                    // would then return false with the library already loaded.
                                    gpDllIDictionary.Add(mParamterManagement, fullPaths[1]);
                                }

                                // The mnemo list is read only after the description has loaded,
                                // because the wrapper has no parameters to list before then.
                                if (LoadDeviceDescription(ncdValue, scalValue, spnValue, sfe1Value, sfe2Value, sfe3Value,
                                                          sfe4Value, pwvuValue, c1CtValue, pn0Value, pn1Value, pn2Value,
                                                          prtValue, pwtValue, ctvuValue, o1CtValue, o1CgValue))
                                {
                                    // Get parameters list (which is used for mnemos checksum)
                                    ReadParametersList();
                                    retVal = true;
                                }
                                else
                                {
                                    // FinalizePam takes the lock again, which Monitor allows, and
                                    // clears the handle and validity flag so later calls skip the
                                    // wrapper.
                                    FinalizePam();
                                    retVal = false;
                                }
                            }
                            else
                            {
                                // PAM wasn't created
                                retVal = false;
                            }
                        }
                        else
                        {
                            // unable to load library
                            retVal = false;
                        }
                    }
                    else
                    {
                        // Built from resource strings and only the wrapper's file name, so the
                        // message never includes the full folder path.
                        var sError = Resource.CYBERSECURITY_ERROROPENINGFILEPATH + " " + Path.GetFileName(wrapperDllPath) +
                                     " " + Resource.CYBERSECURITY_TRYAGAINORCANCEL;

                        // notify the error
                        if (kernel != null)
                        {
                            kernel.ServicesManager.NotifyError(ErrorLevel.ERROR, sError);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // nothing to do
            }
            return retVal;
        }

        /// <summary>
        /// Returns false when the factory reset fails or any wrapper call throws, and true
        /// otherwise, including when the DLLs were never validated and no reset was attempted.
        /// </summary>
        public bool ResetToFactorySettings()
        {
            try
            {
                lock (accessLock)
                {
                    // If factory reset fails, consistency is cycled off and on, and then an
                    // exception is thrown; the catch swallows it, and the method returns
                    // false.
                    if (isWrapperAndGpFilesValid && WrapperFunctions.back_to_factory_settings(mParamterManagement) == false)
                    {
                        // Disable consistency before any parameter write on Factory mode            

                        if (WrapperFunctions.disable_consistency(mParamterManagement) == false)
                        {
                            // Each failure throws, and the catch below turns it into a false
                            // result; when disabling fails, the enable step is never reached.
                            throw new ArgumentException("The consistency has not been disabled correctly");
                        }

                        if (WrapperFunctions.enable_consistency(mParamterManagement) == false)
                        {
                            throw new ArgumentException("The consistency has not been enable correctly");
                        }
                        throw new ArgumentException("The factory settings has failed");
                    }
                    // Blanking the cached mnemo forces the next GetParameterInfo call to reread
                    // values that the reset changed.
                    if (_currentParameter != null)
                    {
                        _currentParameter.Mnemo = string.Empty;
                    }
                    // After a reset, these lists hold whatever the wrapper reports for the reset.
                    UpdateParametersModifiedDuringTheLastWritingParameter();
                    UpdateParameterVisibilityDuringTheLastWritingParameter();
                }
            }
            catch (Exception)
            {
                // nothing to do
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Returns false for every mnemo without asking the wrapper.
        /// </summary>
        public bool IsNumericalType(string sMnemo)
        {
            return false;
        }

        /// <summary>
        /// Asks the wrapper for each call instead of using the cached parameter's IsSigned, and
        /// returns false when the DLLs are invalid or the call throws. Unformat and both Format
        /// overloads call it, so every conversion makes one native call.
        /// </summary>
        public bool IsParameterSigned(string sMnemo)
        {
            bool isSigned = false;
            try
            {
                lock (accessLock)
                {
                    if (isWrapperAndGpFilesValid)
                    {
                        WrapperFunctions.is_signed(mParamterManagement, ref isSigned, sMnemo);
                    }
                }
            }
            catch (Exception)
            {
                // nothing to do
            }
            return isSigned;
        }

        /// <summary>
        /// Tell if this parameter has nb decimal
        /// </summary>
        /// <param name="sMnemo">The mnemo.</param>
        public uint GetParameterNumberOfDecimal(string sMnemo)
        {
            var nbDecimal = 0U;
            try
            {
                lock (accessLock)
                {
                    // Reading through GetParameterInfo may replace the cached parameter, so asking
                    // about another mnemo discards the earlier one.
                    var parameter = GetParameterInfo(sMnemo);
                    if (parameter != null)
                    {
                        nbDecimal = parameter.NbDecimal;
                    }
                }
            }
            catch (Exception)
            {
                // nothing to do
            }
            return nbDecimal;
        }

        /// <summary>
        /// Retrieves the possible values.
        /// </summary>
        /// <param name="parameterId">The parameter id.</param>
        /// <returns></returns>
        public Dictionary<string, int> GetParameterPossibleValues(string parameterId)
        {
            // Stays null when no parameter is found. Otherwise the cached parameter's own
            // dictionary is returned, not a copy.
            Dictionary<string, int> dicoParameterValues = null;

            try
            {
                lock (accessLock)
                {
                    var parameter = GetParameterInfo(parameterId);
                    if (parameter != null)
                    {
                        dicoParameterValues = parameter.PossibleValues;
                    }
                }
            }
            catch (Exception)
            {
                // nothing to do
            }
            return dicoParameterValues;
        }

        /// <summary>
        /// Same list as ParameterMnemos, so it may trigger the lazy load.
        /// </summary>
        public List<string> GetParametersMnemo()
        {
            return ParameterMnemos;
        }

        /// <summary>
        /// Returns the live field. A refresh clears this list and then swaps in a new one, so a
        /// reference held by a caller ends up empty instead of tracking later writes.
        /// </summary>
        public List<string> GetParametersThatHaveBeenModified()
        {
            return _listParamModifiedLastWriting;
        }

        public string GetParameterUnitId(string sMnemo)
        {
            var sUnitId = string.Empty;
            try
            {
                lock (accessLock)
                {
                    var param = GetParameterInfo(sMnemo);
                    if (param != null)
                    {
                        sUnitId = param.Unit;
                    }
                }
            }
            catch (Exception)
            {
                // nothing to do
            }
            return sUnitId;
        }


        public void SetMonitoredParameters(List<string> monitoredParams)
        {
            _monitoredParameters = monitoredParams;
        }

        public List<string> GetMonitoredParameters()
        {
            return _monitoredParameters;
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
        /// Returns true when the parameter exists and the value is equal, was written, or was
        /// skipped by the monitoring rules. Returns false when the parameter is missing, the
        /// wrapper rejects the write, or an exception occurs. Both change lists are emptied first,
        /// so they describe only this call.
        /// </summary>
        public bool SetParameterCurrentValue(string sMnemo, long value)
        {
            var retVal = false;
            try
            {
                lock (accessLock)
                {
                    _listParamModifiedLastWriting.Clear(); //reset list to avoid to have previous modifications
                    _listParamVisibilityLastWriting.Clear();//reset list to avoid to have previous modifications


                    // Missing parameters leave both lists empty and return false.
                    var parameter = GetParameterInfo(sMnemo);

                    if (parameter != null)
                    {
                        // Format converti la valeur long en uint
                        var realValue = Format(value, parameter);

                        //boolean to detect real change to avoid unuseful computation to get list of 
                        // parameters that were modified and hmi ids that were visible
                        retVal = true;

                        // The current value goes through the same conversion as the new one so
                        // both are compared in wrapper form. For a signed parameter holding -3,
                        // Format((int)-3) gives 4294967293; writing -3 again gives the same value,
                        // so nothing is written.
                        uint itemValue = IsParameterSigned(parameter.Mnemo) ? Format((int) parameter.CurrentValue, parameter) : Format(parameter.CurrentValue, parameter);
                        if (realValue != itemValue)
                        {
                            // A write is allowed when the DLLs are valid and the mnemo is not
                            // monitored, or when the mnemo is in the monitored settings list.
                            if ((isWrapperAndGpFilesValid && (_monitoredParameters == null || !_monitoredParameters.Contains(parameter.Mnemo))) ||
                                (_monitoredSettingsParameters.Contains(parameter.Mnemo)))
                            {
                                if (WrapperFunctions.write_value(mParamterManagement, realValue, parameter.Mnemo))
                                {
                                    // While consistency is disabled the lists stay empty;
                                    // EnableConsistency fills them later.
                                    if (ConsistencyDisabled == false)
                                    {
                                        UpdateParametersModifiedDuringTheLastWritingParameter();
                                        UpdateParameterVisibilityDuringTheLastWritingParameter();
                                    }
                                    // The cached parameter keeps the value as a long, so a later
                                    // call with the same value finds no change.
                                    parameter.CurrentValue = Unformat(realValue, parameter);
                                }
                                else
                                {
                                    // After a rejected write, the previous value is written back
                                    // so the wrapper and cache stay aligned, and false is
                                    // returned.
                                    WrapperFunctions.write_value(mParamterManagement, itemValue, parameter.Mnemo);
                                    GetParameterInfo(parameter.Mnemo);
                                    retVal = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // nothing to do
            }
            return retVal;
        }

        /// <summary>
        /// Scales the displayed decimal text by 10 to the power of the parameter's decimal count,
        /// parsed with the invariant culture. With two decimals, "12.5" becomes 1250.
        /// Convert.ToInt64 rounds a remaining fraction to the nearest even integer, so "1.005"
        /// gives 100. Parsing or overflow errors are not caught here.
        /// </summary>
        public long TransformDisplayedValueToRealValue(string sMnemo, string sDispValue)
        {
            uint nbDecimals;

            var param = GetParameterInfo(sMnemo);

            // When no parameter object comes back, the decimal count is asked directly from the
            // wrapper.
            if (param == null)
            {
                lock (accessLock)
                {
                    var numberOfDecimals = 0;
                    WrapperFunctions.get_number_of_decimals(mParamterManagement, ref numberOfDecimals, sMnemo);
                    nbDecimals = Convert.ToUInt32(numberOfDecimals);
                }
            }
            else
            {
                lock (accessLock)
                {
                    nbDecimals = param.NbDecimal;
                }
            }

            return
                Convert.ToInt64(Convert.ToDecimal(sDispValue, CultureInfo.InvariantCulture)*
                                ((decimal) Math.Pow(10, nbDecimals)), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Divides by 10 to the power of the decimal count, so 1250 with two decimals gives 12.5 in
        /// invariant format. Returns an empty string for mnemos not in the loaded list or when any
        /// step throws.
        /// </summary>
        public string TransformRealValueToDisplayedValue(string sMnemo, long iRealValue)
        {
            var displayedValue = string.Empty;
            try
            {
                // Reads the field directly, not the lazy property, so the list must already be
                // loaded; otherwise the call ends in the catch and returns an empty string.
                if (listOfMnemos.Contains(sMnemo))
                {
                    var param = GetParameterInfo(sMnemo);
                    uint nbDecimals;
                    // The wrapper is asked for the decimal count only when validation passed and
                    // no parameter object came back; otherwise the parameter's own count is used.
                    if (isWrapperAndGpFilesValid && param == null)
                    {
                        lock (accessLock)
                        {
                            var numberOfDecimals = 0;
                            WrapperFunctions.get_number_of_decimals(mParamterManagement, ref numberOfDecimals, sMnemo);
                            nbDecimals = Convert.ToUInt32(numberOfDecimals);
                        }
                    }
                    else
                    {
                        lock (accessLock)
                        {
                            nbDecimals = param.NbDecimal;
                        }
                    }
                    displayedValue = Convert.ToString(Convert.ToDecimal(iRealValue, CultureInfo.InvariantCulture)/
                                                      (decimal) Math.Pow(10, nbDecimals), CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                // nothing to do
            }
            return displayedValue;
        }

        /// <summary>
        /// Has an empty body and changes nothing.
        /// </summary>
        public void UpdateModifiedParameterProperties(List<string> mnemoOfParamToUpdate)
        {
        }
        /// <summary>
        /// Returns Unknown when no parameter is found or a call throws.
        /// </summary>
        public AtlasParameter.EnumType GetParameterType(string sMnemo)
        {
            AtlasParameter.EnumType parameterType = AtlasParameter.EnumType.Unknown;
            try
            {
                lock (accessLock)
                {
                    var parameter = GetParameterInfo(sMnemo);

                    if (parameter != null)
                    {
                        parameterType = parameter.Type;
                    }
                }
            }
            catch (Exception)
            {
                // nothing to do
            }
            return parameterType;
        }

        /// <summary>
        /// Returns the cached parameter when the mnemo matches. Otherwise it builds a new one and
        /// fills range and type, unit, decimal count, current value and default value, then the
        /// possible values for list-like types, in that order. An exception partway leaves a partly
        /// filled parameter cached and returned.
        /// </summary>
        public AtlasParameter GetParameterInfo(string sMnemo)
        {
            lock (accessLock)
            {
                try
                {
                    if (_currentParameter?.Mnemo != sMnemo)
                    {
                        if (ParameterMnemos != null)
                        {
                            ParameterMnemos.Contains(sMnemo);
                        }

                    
                        // Create a new parameter
                        _currentParameter = new AtlasParameter {Mnemo = sMnemo};

                        // Get parameter min and max value
                        UpdateMinAndMaxValueParameter(_currentParameter);

                        // Get parameter unit
                        UpdateUnitNameParameter(_currentParameter);

                        // Get parameter nb decimal
                        UpdateNbDecimalParameter(_currentParameter);

                        // Get parameter current value
                        UpdateCurrentValue(_currentParameter);

                        // Get parameter default value
                        UpdateDefaultValueParameter(_currentParameter);

                        // Get Parameter possible values 
                        if (_currentParameter.Type == AtlasParameter.EnumType.List ||
                            _currentParameter.Type == AtlasParameter.EnumType.ListField ||
                            _currentParameter.Type == AtlasParameter.EnumType.Mix)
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
                    // nothing to do
                }
                 return _currentParameter;
            }
        }

        /// <summary>
        /// Gets the list of the parameters of which the visibility has been updated during the last writing
        /// </summary>
        /// <returns></returns>
        public List<string> GetParametersVisibilityThatHaveBeenModified()
        {
            return _listParamVisibilityLastWriting;
        }


        /// <summary>
        /// Returns false when the DLLs are invalid, no instance exists, or the call throws.
        /// </summary>
        public bool GetParameterVisibility(string hmiId)
        {
            var retVal = false;
            try
            {
                lock (accessLock)
                {
                    if (isWrapperAndGpFilesValid && mParamterManagement != IntPtr.Zero)
                    {
                        retVal = WrapperFunctions.get_parameter_visibility(mParamterManagement, hmiId);
                    }
                }
            }
            catch (Exception)
            {
                // nothing to do
            }

            return retVal;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Loads the description into the instance, passes the seventeen values widened to uint in
        /// parameter order, writes 1 to the FRY parameter, then applies factory settings. All four
        /// must succeed, and a failure stops the remaining calls.
        /// </summary>
        private bool LoadDeviceDescription(ushort ncdValue, ushort scalValue, ushort spnValue, ushort sfe1Value,
                                           ushort sfe2Value, ushort sfe3Value, ushort sfe4Value, ushort pwvuValue,
                                           ushort c1CtValue, ushort pn0Value, ushort pn1Value, ushort pn2Value,
                                           ushort prtValue, ushort pwtValue, ushort ctvuValue, ushort o1CtValue, ushort o1CgValue)
        {
            var retVal = false;
            if (isWrapperAndGpFilesValid && WrapperFunctions.load_device_description(mParamterManagement))
            {
                uint[] valueCMP = { ncdValue, scalValue, spnValue, sfe1Value, sfe2Value, sfe3Value, sfe4Value, pwvuValue,
                                        c1CtValue, pn0Value, pn1Value, pn2Value, prtValue, pwtValue, ctvuValue, o1CtValue, o1CgValue };
                if (WrapperFunctions.set_compat_data_values(mParamterManagement, valueCMP, valueCMP.Length) &&
                    WrapperFunctions.write_value(mParamterManagement, 1, "FRY") &&
                    WrapperFunctions.back_to_factory_settings(mParamterManagement))
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Marshals the wrapper's ANSI buffer to a string and splits it. A zero buffer or invalid
        /// DLLs leave the text empty, which gives a one-element list holding an empty string.
        /// </summary>
        private void ReadParametersList()
        {
            var mnemos = string.Empty;
            if (isWrapperAndGpFilesValid)
            {
                IntPtr intPtrBuffer = WrapperFunctions.get_all_parameters_mnemos(mParamterManagement);
                if (intPtrBuffer != IntPtr.Zero)
                {
                    mnemos = Marshal.PtrToStringAnsi(intPtrBuffer);
                }
            }
            
            listOfMnemos = this.RetrieveMnemoListFromString(mnemos);
        }

        /// <summary>
        /// Splits on '|' and removes the first "XXX" entry: "A|B|XXX" gives A and B. An empty input
        /// gives one empty entry, not an empty list.
        /// </summary>
        private List<string> RetrieveMnemoListFromString(string pBuffer)
        {
            var mnemoList = new List<string>(pBuffer.Split('|'));
            mnemoList.Remove("XXX");

            return mnemoList;
        }

        /// <summary>
        /// Returns true when the wrapper supplied values for a List, ListField or Mix parameter,
        /// and false for other types or when the call fails. Only the Mix path sets idem.
        /// </summary>
        private bool GetParameterAuthorizedValues(AtlasParameter param, ref Dictionary<string, int> dicoValues,
                                                  ref int nValues, ref string sDicoName, ref bool idem)
        {
            var bGetAuthorized = false;

            switch (param.Type)
            {
                case AtlasParameter.EnumType.List:
                case AtlasParameter.EnumType.ListField:
                    var pBuffer = IntPtr.Zero;
                    // The wrapper returns a count and a pointer to that many 16-bit indexes;
                    // Marshal.Copy moves them into a managed array before each index is resolved
                    // to a mnemonic.
                    if (isWrapperAndGpFilesValid && WrapperFunctions.get_possible_list_values(mParamterManagement, ref nValues, ref pBuffer, param.Mnemo))
                    {
                        // A successful call with zero values still returns true, with an empty
                        // dictionary.
                        if (nValues > 0)
                        {
                            var indexes = new short[nValues];
                            Marshal.Copy(pBuffer, indexes, 0, nValues);
                            foreach (var index in indexes)
                            {
                                SetOneListMnemonic(index, param, ref sDicoName, ref dicoValues);
                            }
                        }
                        bGetAuthorized = true;
                    }
                    break;
                case AtlasParameter.EnumType.Mix:
                    // Get all mixed values
                    bGetAuthorized = GetMixedParameterAuthorizedValues(ref dicoValues, ref nValues, param, ref sDicoName, ref idem);
                    break;
            }
            return bGetAuthorized;
        }

        /// <summary>
        /// Fetches each mixed mnemonic and its value by position. A string such as "DICO#MN" sets
        /// the dictionary name to "DICO" and stores "MN" with the unformatted value. Without a '#'
        /// after the first character, the whole string, minus any leading '#', becomes the key. A
        /// repeated key makes Dictionary.Add throw.
        /// </summary>
        private bool GetMixedParameterAuthorizedValues(ref Dictionary<string, int> dicoValues, ref int nValues, AtlasParameter param, ref string sDicoName, ref bool idem)
        {
            // Initialize the return value
            var bGetAuthorized = false;

            if (isWrapperAndGpFilesValid && WrapperFunctions.get_number_of_mixed_mnemonics(mParamterManagement, ref nValues, param.Mnemo))
            {
                // idem starts true only when the count equals the cached dictionary's size, and it
                // turns false as soon as a returned string is not already a key; a true result
                // tells UpdatePossibleValues to keep the existing dictionary.
                idem = (param.PossibleValues != null && (nValues == param.PossibleValues.Count));
                for (int i = 0; i < nValues; i++)
                {
                    ushort nValue = 0;
                    var sMnemo = String.Empty;
                    var pBuffer = WrapperFunctions.get_one_mixed_specific_value(mParamterManagement, ref nValue, i, param.Mnemo);
                    if (pBuffer != IntPtr.Zero)
                    {
                        sMnemo = Marshal.PtrToStringAnsi(pBuffer);
                    }
                   
                    if (sMnemo != null)
                    {
                        var pos = sMnemo.IndexOf('#');
                        if (pos > 0)
                        {
                            sDicoName = sMnemo.Substring(0, pos);
                        }

                        // if a mnemonic is not already known, the values are not identical
                        if (idem && param.PossibleValues != null && !param.PossibleValues.ContainsKey(sMnemo))
                        {
                            idem = false;
                        }

                        // Add definition in dico>mnemonic, value
                        dicoValues.Add(sMnemo.Substring(pos + 1), (int) Unformat(nValue, param));
                    }
                }

                // Without any '#'-prefixed name, the parameter's own mnemo names the dictionary.
                if (String.IsNullOrEmpty(sDicoName))
                {
                    sDicoName = param.Mnemo;
                }
                // that's all 
                bGetAuthorized = true;
            }

            return bGetAuthorized;
        }

        /// <summary>
        /// Reads the unit mnemonic for Num parameters when the DLLs are valid, and for Mix
        /// parameters; other types get an empty unit. UpdateNbDecimalParameter later rewrites this
        /// value.
        /// </summary>
        private void UpdateUnitNameParameter(AtlasParameter parameter)
        {
            if ((isWrapperAndGpFilesValid && parameter.Type == AtlasParameter.EnumType.Num) ||
                (parameter.Type == AtlasParameter.EnumType.Mix))
            {
                var buffer = IntPtr.Zero;
                WrapperFunctions.get_unit_mnemonic(mParamterManagement, parameter.Mnemo, ref buffer);
                if (buffer != IntPtr.Zero)
                {
                    var unitMnemo = Marshal.PtrToStringAnsi(buffer);
                    parameter.Unit = unitMnemo;
                }
            }
            else
            {
                parameter.Unit = "";
            }
        }

        /// <summary>
        /// Replaces the visibility list with the wrapper's '|'-separated ids. An exception leaves
        /// the list cleared rather than stale, and invalid DLLs leave it untouched.
        /// </summary>
        private void UpdateParameterVisibilityDuringTheLastWritingParameter()
        {
            string visibilityModifiedParameters = string.Empty;
            try
            {
                lock (accessLock)
                {
                    if (isWrapperAndGpFilesValid)
                    {
                        var buffer = WrapperFunctions.get_visibility_modified_during_the_last_writing_of_parameter(mParamterManagement);
                        if (buffer != IntPtr.Zero)
                        {
                            visibilityModifiedParameters = Marshal.PtrToStringAnsi(buffer);
                        }
                        _listParamVisibilityLastWriting.Clear();
                        _listParamVisibilityLastWriting = RetrieveMnemoListFromString(visibilityModifiedParameters);
                    }
                }
            }
            catch (Exception)
            {
                //nothing to do
                _listParamVisibilityLastWriting.Clear();
            }

        }
        /// <summary>
        /// Requests the wrapper to get all the parameters that were modified during last writing  notification.
        /// </summary>
        private void UpdateParametersModifiedDuringTheLastWritingParameter()
        {
            var buffer = string.Empty;
            try
            {
                lock (accessLock)
                {
                    if (isWrapperAndGpFilesValid)
                    {
                        var intPtrBuffer = WrapperFunctions.get_parameters_modified_during_the_last_writing_of_parameter_value(mParamterManagement);

                        if (intPtrBuffer != IntPtr.Zero)
                        {
                            buffer = Marshal.PtrToStringAnsi(intPtrBuffer);
                        }
                        _listParamModifiedLastWriting.Clear();
                        _listParamModifiedLastWriting = RetrieveMnemoListFromString(buffer);
                    }
                }
            }
            catch (Exception)
            {
                //nothing to do
                _listParamModifiedLastWriting.Clear();
            }
        }

        /// <summary>
        /// Unformats the raw 32-bit value by the signedness, so a signed raw value of 4294967295 is
        /// stored as -1. Returns false without touching the parameter when the read fails.
        /// </summary>
        private bool UpdateCurrentValue(AtlasParameter parameter)
        {
            var retVal = false;

            uint value = 0;
            if (isWrapperAndGpFilesValid && WrapperFunctions.read_value(mParamterManagement, ref value, parameter.Mnemo))
            {
                parameter.CurrentValue = Unformat(value, parameter);

                // initialize the return value
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Same conversion as the current value, applied to the wrapper's default; on failure the
        /// default value is left unchanged.
        /// </summary>
        private bool UpdateDefaultValueParameter(AtlasParameter parameter)
        {
            // Initialize the return value
            var retVal = false;

            uint value = 0;
            if (isWrapperAndGpFilesValid && WrapperFunctions.get_default_value(mParamterManagement, ref value, parameter.Mnemo))
            {
                parameter.DefaultValue = Unformat(value, parameter);
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Stores the decimal count even when the wrapper call fails, then rebuilds the unit from
        /// the part before its first underscore. With unit "V_x": 0 decimals gives "V_1", 1 gives
        /// "V_0_1", 2 gives "V_0_01". A unit without an underscore, such as "mA", keeps its full
        /// text as the prefix.
        /// </summary>
        private bool UpdateNbDecimalParameter(AtlasParameter parameter)
        {
            // Initialize the return value
            var retVal = false;

            var nbDecimal = 0;
            if (isWrapperAndGpFilesValid)
            {
                retVal = WrapperFunctions.get_number_of_decimals(mParamterManagement, ref nbDecimal, parameter.Mnemo);
                parameter.NbDecimal = (uint) nbDecimal;
               
                if (!string.IsNullOrEmpty(parameter.Unit))
                {
                    var index = parameter.Unit.IndexOf('_');
                    var prefix = index > 0 ? parameter.Unit.Substring(0, index) : parameter.Unit;
                    prefix += "_";
                    if (nbDecimal > 0)
                    {
                        prefix += "0_";
                        // The "0_" already adds one zero, so the loop adds NbDecimal minus one
                        // further zeros before the final 1.
                        for (var nNumber = 1; nNumber < parameter.NbDecimal; nNumber++)
                        {
                            prefix += "0";
                        }
                    }
                    prefix += "1";
                    parameter.Unit = prefix;
                }
            }

            return retVal;
        }

        /// <summary>
        /// UpdateType runs only after get_range succeeds, so a failed range read also leaves the
        /// type and signedness unset, and the parameter keeps the Unknown default set by the
        /// caller.
        /// </summary>
        private bool UpdateMinAndMaxValueParameter(AtlasParameter parameter)
        {
            // Initialize the return value
            var retVal = false;

            uint nMinVal = 0, nMaxVal = 0;
            if (isWrapperAndGpFilesValid && WrapperFunctions.get_range(mParamterManagement, ref nMinVal, ref nMaxVal, parameter.Mnemo) &&
                UpdateType(parameter))
            {
                // Unformat asks the wrapper for signedness again, so a signed minimum such as
                // 0x80000000 becomes -2147483648.
                parameter.MinimumValue = Unformat(nMinVal, parameter);
                parameter.MaximumValue = Unformat(nMaxVal, parameter);
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Maps the first type code to EnumType and ignores the other two codes, then records
        /// signedness both as a flag and as a value type.
        /// </summary>
        private bool UpdateType(AtlasParameter parameter)
        {
            // Initialize the return value
            var retVal = false;
            var nType1 = 0;
            var nType2 = 0;
            var nType3 = 0;
            if (isWrapperAndGpFilesValid && WrapperFunctions.get_types(mParamterManagement, ref nType1, ref nType2, ref nType3, parameter.Mnemo))
            {
                switch (nType1)
                {
                    case 1: // Num
                        parameter.Type = AtlasParameter.EnumType.Num;
                        break;
                    case 2: // List
                        parameter.Type = AtlasParameter.EnumType.List;
                        break;
                    case 3: // Mix
                        parameter.Type = AtlasParameter.EnumType.Mix;
                        break;
                    case 4: // Both
                        parameter.Type = AtlasParameter.EnumType.Both;
                        break;
                    case 5: // ListField
                        parameter.Type = AtlasParameter.EnumType.ListField;
                        break;
                    default: // unknown
                        parameter.Type = AtlasParameter.EnumType.Unknown;
                        break;
                }

                var signed = false;
                WrapperFunctions.is_signed(mParamterManagement, ref signed, parameter.Mnemo);
                parameter.IsSigned = signed;
                parameter.ValueType = parameter.IsSigned ? AtlasParameter.EnumValueType.Signed : AtlasParameter.EnumValueType.Unsigned; 
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// The dictionary compares keys ordinally, so mnemonics differing only in case are kept
        /// apart. The parameter is updated only when the authorized values were read and are not
        /// flagged identical to the current set.
        /// </summary>
        private void UpdatePossibleValues(AtlasParameter param)
        {
            // Get values
            var values = new Dictionary<string, int>(StringComparer.Ordinal);
            var nValues = 0;
            var sDicoName = string.Empty;
            var bIdem = false;

            // Get authorized values
            if (GetParameterAuthorizedValues(param, ref values, ref nValues, ref sDicoName, ref bIdem) && bIdem == false)
            {
                param.PossibleValues = values;
                param.PossibleValuesDicoName = sDicoName;
            }
        }

        /// <summary>
        /// Resolves one list index to its mnemonic. With "DICO#MN" it sets the dictionary name and
        /// adds MN, and a repeated MN makes Add throw. A value without a '#' after the first
        /// character is added whole, unless it equals the parameter's mnemo or is already a key.
        /// </summary>
        private void SetOneListMnemonic(int iIndex, AtlasParameter param, ref string sDicoName, ref Dictionary<string, int> dicoValues)
        {
            lock (accessLock)
            {
                if (isWrapperAndGpFilesValid)
                {
                    var pBuffer = IntPtr.Zero;
                    WrapperFunctions.get_one_list_mnemonic(mParamterManagement, iIndex, param.Mnemo, ref pBuffer);
                    if (pBuffer != IntPtr.Zero)
                    {
                        var value = Marshal.PtrToStringAnsi(pBuffer);


                        if (value != null)
                        {
                            var pos = value.IndexOf('#');
                            if (pos > 0)
                            {
                                sDicoName = value.Substring(0, pos);
                                dicoValues.Add(value.Substring(pos + 1), iIndex);
                            }
                            else
                            {
                                if (!value.Equals(param.Mnemo) && (!dicoValues.ContainsKey(value)))
                                {
                                    // Workaround to avoid the Wrapper to returns a mnemo which is already in the dictionary
                                    // Check mnemo exist
                                    dicoValues.Add(value, iIndex);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reinterprets the wrapper's 32 bits as signed for signed parameters (4294967291 gives -5)
        /// and widens them unchanged otherwise.
        /// </summary>
        private long Unformat(uint value, AtlasParameter parameter)
        {
            long longValue;
            if (IsParameterSigned(parameter.Mnemo))
            {
                longValue = unchecked((int) value);
            }
            else
            {
                longValue = value;
            }
            return longValue;
        }

        /// <summary>
        /// For signed parameters a negative int keeps its two's-complement bits (-1 gives
        /// 4294967295) and a non-negative one is passed through. Unsigned parameters cast the int
        /// straight to uint.
        /// </summary>
        private uint Format(int value, AtlasParameter param)
        {
            uint itemValue = 0;

            if (IsParameterSigned(param.Mnemo))
            {
                if (value < int.MinValue)
                    itemValue = 0;
                else if (value < 0 && value >= int.MinValue)
                    itemValue = unchecked((uint) value);
                else if (value >= 0 && value <= int.MaxValue)
                    itemValue = (uint) value;
                else if (value > int.MaxValue)
                    itemValue = 2147483647;
                else
                    itemValue = 0;
            }
            else
            {
                if (value > uint.MaxValue)
                    itemValue = UInt32.MaxValue;
                else
                    itemValue = (uint) value;
            }
            return itemValue;
        }

        /// <summary>
        /// Signed parameters first cast the long to int, so only the low 32 bits count, then keep
        /// the bit pattern: -5 gives 4294967291. Unsigned values above uint.MaxValue are clamped to
        /// uint.MaxValue.
        /// </summary>
        private uint Format(long value, AtlasParameter param)
        {
            uint itemValue = 0;

            if (IsParameterSigned(param.Mnemo))
            {
                var iValue = (int) value;
                if (iValue < 0 && iValue >= int.MinValue)
                    itemValue = unchecked((uint) iValue);
                else if (iValue >= 0 && iValue <= int.MaxValue)
                    itemValue = (uint) iValue;
                else if (iValue > int.MaxValue)
                    itemValue = 2147483647;
                else
                    itemValue = 0;
            }
            else
            {
                if (value > uint.MaxValue)
                    itemValue = UInt32.MaxValue;
                else
                    itemValue = (uint) value;
            }
            return itemValue;
        }

        #endregion
    }
}
