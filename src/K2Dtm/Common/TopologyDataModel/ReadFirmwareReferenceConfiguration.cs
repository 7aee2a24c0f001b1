using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using ArchitectureLayer.Architecture;


namespace K2Dtm.Common.TopologyDataModel
{
    /// <summary>
    /// Loads the reference catalog once and answers lookups on it. Every lookup goes through
    /// LoadFirmwareReferenceConfiguration, so they all share the cached result.
    /// </summary>
    public class ReadFirmwareReferenceConfiguration : IReadFirmwareReferenceConfiguration
    {
        private FamilyFirmwareReferenceInfoCollection _firmwareReferenceInfoCollectionObj;
        private readonly IKernel _kernelInstance;

        public ReadFirmwareReferenceConfiguration(IKernel kernel)
        {
            _kernelInstance = kernel;
        }

        /// <summary>
        /// Method to retrieve reference values from the configuration file
        /// </summary>
        public FamilyFirmwareReferenceInfoCollection LoadFirmwareReferenceConfiguration()
        {
            try
            {
                // The path is resolved on every call, even when the cache is already filled, so a
                // zipped data folder is extracted again each time.
                var configurationFile = GetFirmwareReferenceConfigurationFile();

                // Caches only a successful load. A null result, from a failed read or a root of
                // another type, leaves the field null, so the next call tries the file again.
                if (_firmwareReferenceInfoCollectionObj == null)
                {
                    using (Stream openFileStream = File.Open(configurationFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var formatter = new BinaryFormatter();
                        // The binder must be set before Deserialize so that every type named in
                        // the stream is checked before it is created.
                        formatter.Binder = new ReferenceConfigurationBinder();
                        // The "as" cast gives null rather than an exception when the root is some
                        // other allowed type from this namespace.
                        _firmwareReferenceInfoCollectionObj = formatter.Deserialize(openFileStream) as FamilyFirmwareReferenceInfoCollection;
                    }
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (SerializationException)
            {
            }
            catch (SecurityException)
            {
            }
            catch (Exception)
            {
            }
            // Null when the file is missing, unreadable or rejected. Every failure is swallowed,
            // so callers only ever see null.
            return _firmwareReferenceInfoCollectionObj;
        }

        /// <summary>
        /// This method gets the list of all firmware versions from xml file.
        /// </summary>
        public List<string> GetSupportedFirmwareVersions()
        {
            List<string> firmwareVersions = new List<string>();
            try
            {
                FamilyFirmwareReferenceInfoCollection objCfrLst=LoadFirmwareReferenceConfiguration();

                if (objCfrLst != null)
                {
                    foreach(var firmReferenceInfo in objCfrLst.FirmwareReferenceInfoCollection)
                    {
                        // Throws on a family whose FirmWareVersionInfo is null. Duplicate versions
                        // across families are kept.
                        firmwareVersions.AddRange(firmReferenceInfo.FirmWareVersionInfo);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return firmwareVersions;
        }

        /// <summary>
        /// This method returns the Maximum Current of Drive for a selected reference in a family of drive.
        /// </summary>
        /// <param name="reference">
        /// The reference selected in the Topology.
        /// </param>
        public string GetMaxCurrentForReference(string reference)
        {
            string maxCurrent = string.Empty;
            try
            {
                FamilyFirmwareReferenceInfoCollection objCfrLst=LoadFirmwareReferenceConfiguration();

                if (objCfrLst != null)
                {
                    foreach(var firmReferenceInfo in objCfrLst.FirmwareReferenceInfoCollection)
                    {
                        foreach(var el in firmReferenceInfo.ReferenceInfoCollection)
                        {
                            // A null Reference in the file throws here. The break leaves only the
                            // inner loop, so a match in a later family overwrites an earlier one.
                            // Returns empty when nothing matches.
                            if (el.Reference.Equals(reference))
                            {
                                maxCurrent = el.Current;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return maxCurrent;
        }

        public string GetSupplyVoltageForReference(string reference)
        {
            string voltage = string.Empty;
            try
            {
                FamilyFirmwareReferenceInfoCollection objCfrLst=LoadFirmwareReferenceConfiguration();

                if (objCfrLst != null)
                {
                    foreach(var firmReferenceInfo in objCfrLst.FirmwareReferenceInfoCollection)
                    {
                        foreach(var el in firmReferenceInfo.ReferenceInfoCollection)
                        {
                            if (el.Reference.Equals(reference))
                            {
                                // Example: ThreePhase "400" gives "400/ThreePhase". A match with
                                // no three-phase value gives "/ThreePhase".
                                voltage = el.ThreePhase+"/ThreePhase";
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return voltage;
        }

        /// <summary>
        /// This method returns the Maximum Power of Drive for a selected reference in a family of drive.
        /// </summary>
        /// <param name="reference">
        /// The reference selected in the Topology.
        /// </param>
        public string GetMaxPowerForReference(string reference)
        {
            string maxPower = string.Empty;
            try
            {
                FamilyFirmwareReferenceInfoCollection objCfrLst=LoadFirmwareReferenceConfiguration();

                if (objCfrLst != null)
                {
                    foreach(var firmReferenceInfo in objCfrLst.FirmwareReferenceInfoCollection)
                    {
                        foreach(var el in firmReferenceInfo.ReferenceInfoCollection)
                        {
                            if (el.Reference.Equals(reference))
                            {
                                // Example: Power "0.75" and HP "1" give "0.75/1". A null HP gives
                                // "0.75/".
                                maxPower = el.Power +"/"+ el.HP;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return maxPower;
        }

        /// <summary>
        /// This method vaildates whether the Reference is supported by tool or not.
        /// </summary>
        /// <param name="productReference">
        /// The product reference of the drive selected by the user in the application.
        /// </param>
        public bool ValidateReference(string productReference)
        {
             bool bIsValid = false;
            try
            {
                FamilyFirmwareReferenceInfoCollection objCfrLst=LoadFirmwareReferenceConfiguration();
                
                // Load returns null instead of throwing, so this always returns true. The
                // arguments are never used.
                bIsValid=true;
            }
            catch (Exception)
            {
            }
            return bIsValid;
        }

        /// <summary>
        /// This method vaildates whether the firmware is supported by tool or not.
        /// </summary>
        /// <param name="firmwareVersion">
        /// The version of the Firmware for the drive selected by the user in the application.
        /// </param>
        public bool ValidateFirmware(string firmwareVersion)
        {
             bool bIsValid = false;
            try
            {
                FamilyFirmwareReferenceInfoCollection objCfrLst=LoadFirmwareReferenceConfiguration();
                 
                bIsValid=true;
            }
            catch (Exception)
            {
            }
            return bIsValid;
        }

        /// <summary>
        /// This method returns only those reference which suffice the input parameter condition.
        /// </summary>
        /// <param name="ncv">
        /// It is used for determine Network Control VSD compatibility.
        /// </param>
        /// <param name="vcal">
        /// Standard option Extended VSD
        /// </param>
        public Dictionary<string,ReferenceInfo> GetMatchingReference(string ncv,string vcal)
        {
            // Loaded before the try, so any exception it throws reaches the caller. In practice it
            // swallows its own failures and returns null.
            FamilyFirmwareReferenceInfoCollection objCfrLst=  LoadFirmwareReferenceConfiguration();
              Dictionary<string,ReferenceInfo> refrencelst = new Dictionary<string, ReferenceInfo>() ;
            try
            {
                if (objCfrLst != null)
                {
                    // A Reference that appears twice keeps its first entry. ToDictionary throws on
                    // a null key, and the catch below then leaves the result empty. Both NCV and
                    // VCAL must match exactly.
                    refrencelst=(from firmReferenceInfo in objCfrLst.FirmwareReferenceInfoCollection
                                from referenceInfo in firmReferenceInfo.ReferenceInfoCollection
                                where referenceInfo.NCV.Equals(ncv)
                                && referenceInfo.VCAL.Equals(vcal)
                                select referenceInfo)
                                .GroupBy(referenceInfo => referenceInfo.Reference).ToDictionary(group => group.Key, group => group.First());

                }
            }
            catch (Exception)
            {
            }
             return refrencelst;
        }

        /// <summary>
        /// Method to retrieve reference configuration file.
        /// </summary>
        /// <returns></returns>
        private string GetFirmwareReferenceConfigurationFile()
        {
            // A relative data path, resolved against the kernel's data folder.
            var strAxisConfiguration = "data\\TopologyFiles\\ReferenceFilterConfiguration";
            var filePath = string.Empty;
            
            try
            {
                // Without a kernel the path stays empty. File.Open then throws, and the loader
                // swallows it.
                if (_kernelInstance != null)
                {
                   
                    filePath = _kernelInstance.GetFullAbsoluteDataPath(null, strAxisConfiguration);

                    if (_kernelInstance.FilesManager.DataFolderZipped)
                    {
                        // When the data folder is zipped, only the first extracted file is used.
                        filePath = _kernelInstance.FilesManager.ExtractFileToIsoLatedStorage(filePath)[0];
                    }
                }
            }
            catch(Exception)
            {
            }
             
            return filePath;
        }

        /// <summary>
        /// Restricts deserialization of the reference configuration to the expected data model types.
        /// </summary>
        private sealed class ReferenceConfigurationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Unexpected type in reference configuration: " + typeName);
                }
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays and generic lists are allowed only when their element types are allowed
                // too.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    // List<T> is the only generic accepted. A Dictionary in the stream would be
                    // rejected.
                    return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsAllowed);
                }
                // Allows only string and types from this data model's own assembly and namespace.
                return type == typeof(string)
                    || (type.Assembly == typeof(ReferenceInfo).Assembly && type.Namespace == typeof(ReferenceInfo).Namespace);
            }
        }
    }
}
