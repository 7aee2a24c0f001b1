/*
 * Answers catalogue queries from a binary-serialized file of product references, firmware versions
 * and option boards. Each public query first calls LoadFirmwareReferenceConfiguration, which
 * resolves the file path through the kernel, deserializes the file once and caches the result in a
 * field shared by all later queries. Deserialization goes through a nested binder that accepts
 * only the catalogue's own types, plus string lists and strings. Every failure is absorbed, so
 * callers get an empty dictionary, an empty list, an empty string, false or null instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Architecture;

namespace AtsOptimumDtmModel.TopologyDataModel
{
    /// <summary>
    /// Class that handles reading of FirmwareReferenceConfiguration
    /// </summary>
    public class ReadFirmwareReferenceConfiguration : IReadFirmwareReferenceConfiguration
    {
        #region private fields
        /// <summary>
        /// Cached catalogue; stays null until a load succeeds, so a failed load is retried on the
        /// next query.
        /// </summary>
        private FirmwareReferenceInfoCollection firmwareReferenceInfoCollectionObj;
        /// <summary>
        /// Supplies the data path resolution and the files manager used to locate the configuration
        /// file.
        /// </summary>
        private readonly IKernel _kernelInstance;
        #endregion private fields

        #region constructor
        /// <summary>
        /// Initializes a new instance of the ReadFirmwareReferenceConfiguration class.
        /// </summary>
        public ReadFirmwareReferenceConfiguration(IKernel kernel)
        {
            _kernelInstance = kernel;
        }
        #endregion constructor

        #region Public Methods
        /// <summary>
        /// To gets the product reference from the firmware reference
        /// configuration file based on the NCD and SCAL value form the device
        /// </summary>
        public Dictionary<string, ReferenceInfo> GetMatchingReference(string ncd, string scal)
        {
            // The load sits outside the try, but LoadFirmwareReferenceConfiguration catches its
            // own exceptions and returns null on failure.
            FirmwareReferenceInfoCollection firmwareinfocollection = LoadFirmwareReferenceConfiguration();
            Dictionary<string, ReferenceInfo> list = new Dictionary<string, ReferenceInfo>();
            try
            {
                if (firmwareinfocollection != null)
                {
                    // Collects, across all catalogue entries, every reference whose NCD and SCAL
                    // both match, keyed by reference. A reference that appears twice keeps its
                    // first entry.
                    list = firmwareinfocollection.FirmwareReferenceInfoCollObj.SelectMany(references => references.ListOfReferences.Where(referenceValue => referenceValue.NCD == ncd && referenceValue.SCAL == scal)).GroupBy(key => key.Reference).ToDictionary(group => group.Key, group => group.First());
                }
            }
            catch (Exception)
            {
            }

            // Empty when the catalogue is missing or when nothing matches both values.
            return list;
        }

        /// <summary>
        /// To read the MaxCurrent for the given reference.
        /// </summary>
        public string GetMaxCurrentForReference(string reference)
        {
            // Stays empty when the catalogue is missing or no entry has the reference.
            string maxCurrentRating = string.Empty;
            try
            {
                FirmwareReferenceInfoCollection firmwareinfocollection = LoadFirmwareReferenceConfiguration();
                if (firmwareinfocollection != null)
                {
                    // The break below leaves only the inner loop, so the outer loop still visits
                    // every catalogue entry and a match in a later entry overwrites an earlier
                    // one. For example, if entries one and three both list the same reference,
                    // entry three's MaxCurrent is returned.
                    foreach (var firmwareInfo in firmwareinfocollection.FirmwareReferenceInfoCollObj)
                    {
                        foreach (var referenceInfo in firmwareInfo.ListOfReferences)
                        {
                            // String.Equals here is ordinal and case-sensitive. An entry whose
                            // Reference is null throws, and the catch returns whatever value was
                            // found before it.
                            if (referenceInfo.Reference.Equals(reference))
                            {
                                maxCurrentRating = referenceInfo.MaxCurrent;
                                break;
                            }                           
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return maxCurrentRating;
        }

        /// <summary>
        /// To gets the supported firmware versions from the firmware reference
        /// configuration file
        /// </summary>
        public List<string> GetSupportedFirmwareVersions()
        {
            // Versions are concatenated across entries without removing duplicates. For example,
            // entries listing [A, B] and [B] give [A, B, B].
            List<string> firmwareVersions = new List<string>();
            try
            {
                FirmwareReferenceInfoCollection firmwareinfocollection = LoadFirmwareReferenceConfiguration();
                if (firmwareinfocollection != null)
                {
                    foreach (var firmwareVersion in firmwareinfocollection?.FirmwareReferenceInfoCollObj)
                    {
                        firmwareVersions.AddRange(firmwareVersion.ListOfFirmwareVersions);
                    }
                }
            }
            catch (Exception)
            {
            }

            return firmwareVersions;
        }

        /// <summary>
        /// To load the Firmware Reference Configuration File
        /// </summary>
        public FirmwareReferenceInfoCollection LoadFirmwareReferenceConfiguration()
        {
            // Holding the object in a field means the file is opened at most until one load
            // succeeds. After that, every query works on the same in-memory instance.
            try
            {
                // Open the data file for reading (loaded only once)
                if (firmwareReferenceInfoCollectionObj == null)
                {
                    // An empty path from GetFirmwareReferenceConfigurationFile makes File.Open
                    // throw. The catch-all below absorbs that, and null is returned.
                    // FileShare.Read lets other readers open the file at the same time.
                    using (var fileStream = System.IO.File.Open(this.GetFirmwareReferenceConfigurationFile(), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        // Deserialize every entry
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        // Without this binder, the formatter would instantiate any type named in
                        // the stream. With it, any other type aborts the load with a
                        // SerializationException.
                        binaryFormatter.Binder = new FirmwareReferenceBinder();
                        // The as cast yields null when the root object is not a
                        // FirmwareReferenceInfoCollection, which leaves the cache unset.
                        firmwareReferenceInfoCollectionObj = binaryFormatter.Deserialize(fileStream) as FirmwareReferenceInfoCollection;
                    }
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (Exception)
            {

            }

            // Null when the file could not be opened or deserialized.
            return firmwareReferenceInfoCollectionObj;
        }

        /// <summary>
        /// Validate the firmware version is supported or not 
        /// </summary>
        public bool ValidateFirmware(string firmwareVersion)
        {
            bool isExistedFirmware = false;
            try
            {
                FirmwareReferenceInfoCollection firmwareinfocollection = LoadFirmwareReferenceConfiguration();
                if (firmwareinfocollection != null)
                {
                    // The comparison is exact and case-sensitive. It is true as soon as any entry
                    // lists the version.
                    isExistedFirmware = firmwareinfocollection.FirmwareReferenceInfoCollObj.Any(firmwareVersionObj => firmwareVersionObj.ListOfFirmwareVersions.Any(entry => entry.Equals(firmwareVersion)));
                }
            }
            catch (Exception)
            {
            }

            return isExistedFirmware;
        }

        /// <summary>
        /// Validate the reference is supported or not 
        /// </summary>
        public bool ValidateReference(string productReference)
        {
            bool isExistedReference = false;
            try
            {
                FirmwareReferenceInfoCollection firmwareinfocollection = LoadFirmwareReferenceConfiguration();
                if (firmwareinfocollection != null)
                {
                    // If any reference entry has a null Reference, Equals throws, and the catch
                    // turns the result into false.
                    isExistedReference = firmwareinfocollection.FirmwareReferenceInfoCollObj.Any(firmwareReference => firmwareReference.ListOfReferences.Any(referenceObj => referenceObj.Reference.Equals(productReference)));
                }
            }
            catch (Exception)
            {
            }

            return isExistedReference;
        }

        /// <summary>
        /// Gets the full path of firmware reference configuration file.
        /// </summary>
        /// <returns>filename with path</returns>
        private string GetFirmwareReferenceConfigurationFile()
        {
            string fileNameFMR = "data\\TopologyFiles\\ReferenceFilterConfiguration";
            string fullPathFMR = string.Empty;
            try
            {
                // With no kernel, the path stays empty.
                if (_kernelInstance != null)
                {
                    fullPathFMR = _kernelInstance.GetFullAbsoluteDataPath(null, fileNameFMR);
                    // When the data folder is zipped, the file is extracted, and the first path
                    // the files manager returns is used in place of the data path.
                    if (_kernelInstance.FilesManager.DataFolderZipped)
                    {
                        // Now ask the files manager to unzip the file, tell me on which path
                        fullPathFMR = _kernelInstance.FilesManager.ExtractFileToIsoLatedStorage(fullPathFMR)[0];
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any failure during path resolution returns an empty string rather than throwing.
            return fullPathFMR;
        }
        #endregion Public Methods

        /// <summary>
        /// Restricts deserialization to the types of the firmware reference configuration
        /// </summary>
        private sealed class FirmwareReferenceBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Every type the catalogue object graph can contain. A new serializable field type in
            /// the data classes must be added here, or loading fails.
            /// </summary>
            private static readonly Type[] AllowedTypes = new Type[]
            {
                typeof(FirmwareReferenceInfoCollection),
                typeof(FirmwareReferenceInfo),
                typeof(ReferenceInfo),
                typeof(ListOfOptionBoards),
                typeof(List<FirmwareReferenceInfo>),
                typeof(List<ReferenceInfo>),
                typeof(List<ListOfOptionBoards>),
                typeof(List<string>),
                typeof(string)
            };

            /// <summary>
            /// The assemblyName argument is not consulted, so types are matched by full type name
            /// alone. Unknown names throw rather than return null, which stops deserialization.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                string requestedName = Normalize(typeName);
                foreach (Type allowedType in AllowedTypes)
                {
                    if (Normalize(allowedType.FullName) == requestedName)
                    {
                        return allowedType;
                    }
                }

                throw new System.Runtime.Serialization.SerializationException("Unexpected type in configuration file: " + typeName);
            }

            private static string Normalize(string name)
            {
                // Removes each ", Version=…" segment up to the next closing bracket, including
                // those inside generic arguments. For example, "List`1[[System.String, mscorlib,
                // Version=…, PublicKeyToken=…]]" becomes "List`1[[System.String, mscorlib]]", so
                // version differences between writer and reader do not block a match.
                return System.Text.RegularExpressions.Regex.Replace(name ?? string.Empty, @",\s*Version=[^\]]*", string.Empty);
            }
        }
    }
}
