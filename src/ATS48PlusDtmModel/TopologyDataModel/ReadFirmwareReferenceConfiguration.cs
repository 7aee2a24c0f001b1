using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Linq;
using ArchitectureLayer.Architecture;

namespace ATS48PlusDtmModel.TopologyDataModel {
    public interface IReadFirmwareReferenceConfiguration {
        object LoadFirmwareReferenceConfiguration();
        List<string> GetSupportedFirmwareVersions();
        string GetMaxCurrentForReference(string reference);
        bool ValidateReference(string productReference);
        bool ValidateFirmware(string firmwareVersion);
        Dictionary<string, ReferenceInfo> GetMatchingReference(string ncd, string scal);
    }

    /// <summary>
    /// Reads the packaged reference catalogue once and answers firmware, reference and current
    /// queries from it.
    /// </summary>
    public class ReadFirmwareReferenceConfiguration : IReadFirmwareReferenceConfiguration {
        /// <summary>
        /// Instance of IKernel interface object
        /// </summary>
        private readonly IKernel _kernelInstance;

        private FirmwareReferenceInfoCollection firmwareReferenceInfoCollectionObj;
        public ReadFirmwareReferenceConfiguration(IKernel kernel) {
            _kernelInstance = kernel;
        }

        /// <summary>
        /// API: To Load the Reference configuration table
        /// </summary>
        /// <returns>Returns FirmwareReferenceInfoCollection object</returns>
        public object LoadFirmwareReferenceConfiguration() {
            try {
                // The catalogue is deserialized only on first use; a failed load leaves it null so
                // the next call tries again.
                if (firmwareReferenceInfoCollectionObj == null) {
                    using (Stream stream = File.Open(GetFirmwareReferenceConfigurationFile(), FileMode.Open, FileAccess.Read, FileShare.Read)) {
                        BinaryFormatter binFormatter = new BinaryFormatter();
                        // The binder limits deserialization to the catalogue's own types; any
                        // other type aborts the load.
                        binFormatter.Binder = new FirmwareReferenceBinder();
                        // A root of another type gives null through as.
                        firmwareReferenceInfoCollectionObj = binFormatter.Deserialize(stream) as FirmwareReferenceInfoCollection;
                    } 
                }
            } catch (ArgumentNullException exception) {
                // Debug.Assert(true, ...) never fires, so load errors are silent and the caller
                // just gets null.
                Debug.Assert(true, "Exception " + exception.Message + " raised in LoadFirmwareReferenceConfiguration API in ReadFirmwareReferenceConfiguration");
            } catch (SerializationException exception) {
                Debug.Assert(true, "Exception " + exception.Message + " raised in LoadFirmwareReferenceConfiguration API in ReadFirmwareReferenceConfiguration");
            } catch (SecurityException exception) {
                Debug.Assert(true, "Exception " + exception.Message + " raised in LoadFirmwareReferenceConfiguration API in ReadFirmwareReferenceConfiguration");
            } catch (Exception exception) {
                Debug.Assert(true, "Exception " + exception.Message + " raised in LoadFirmwareReferenceConfiguration API in ReadFirmwareReferenceConfiguration");
            }
            return firmwareReferenceInfoCollectionObj;
        }

        /// <summary>
        /// API: To Get the list of Supported Firmware versions
        /// </summary>
        public List<string> GetSupportedFirmwareVersions() {
            List<string> supportedFirmwareVersions = new List<string>();
            try {
                // The result holds versions from every entry in catalogue order; duplicates across
                // entries are kept.
                FirmwareReferenceInfoCollection firmwareReferenceObj = (FirmwareReferenceInfoCollection)LoadFirmwareReferenceConfiguration();
                if (firmwareReferenceObj != null) {
                    //Iterate the collection to extract the list of Firmware versions whose references are available in the Reference File
                    foreach (FirmwareReferenceInfo firmwareReferenceInfo in firmwareReferenceObj?.FirmwareReferenceInfoCollObj) {
                        supportedFirmwareVersions.AddRange(firmwareReferenceInfo.ListOfFirmwareVersions);
                    }
                }
            } catch (Exception exception) {
                Debug.Assert(true, "Exception " + exception.Message + " raised in GetSupportedFirmwareVersions API in ReadFirmwareReferenceConfiguration");
            }
            return supportedFirmwareVersions;
        }
        
        /// <summary>
        /// API to get the MaxCurrent for the given reference
        /// </summary>
        /// <param name="reference">variant reference(StartersE1ATS48C11Q/ATS48C11Q)</param>
        /// <returns>Returns the MaxCurrent value for the given reference</returns>
        public string GetMaxCurrentForReference(string reference)
        {
            string maxCurrent = string.Empty;
            try
            {
                FirmwareReferenceInfoCollection firmwareReferenceObj = (FirmwareReferenceInfoCollection)LoadFirmwareReferenceConfiguration();
                if (firmwareReferenceObj != null) {
                    // The break only leaves the inner loop, so when a reference appears under
                    // several firmware entries the last match wins.
                    foreach( FirmwareReferenceInfo firmwareReference in firmwareReferenceObj.FirmwareReferenceInfoCollObj) {
                        //Iterate the collection of references to search index of given reference
                        foreach(ReferenceInfo referenceObj in firmwareReference.ListOfReferences) {
                            // Exact, case-sensitive match; a null stored Reference throws and the
                            // caught error returns an empty string.
                            if (referenceObj.Reference.Equals(reference)) {
                                //If the index is found, then it will get the MaxCurrent for that index
                                maxCurrent = referenceObj.MaxCurrent;
                                break;
                            }
                        }
                    }
                }
            } catch (Exception exception) {
                Debug.Assert(true, "Exception " + exception.Message + " raised in GetMaxCurrentForReference API in ReadFirmwareReferenceConfiguration");
            }
            return maxCurrent;
        }
        
        /// <summary>
        /// This API will validate coming reference against the list of references given in the reference configuration file
        /// </summary>
        /// <param name="productReference"> variant reference(StartersE1ATS48C11Q/ATS48C11Q)</param>
        /// <returns>true if the reference matches with the list and False if not matched</returns>
        public bool ValidateReference(string productReference)
        {
            bool status = false;
            try
            {
                FirmwareReferenceInfoCollection firmwareReferenceObj = (FirmwareReferenceInfoCollection)LoadFirmwareReferenceConfiguration();
                if (firmwareReferenceObj != null) {
                    // Iterate the firmwareReference collection to shortlisted references to compare with the configured reference
                    status = firmwareReferenceObj.FirmwareReferenceInfoCollObj.Any(firmwareReference => firmwareReference.ListOfReferences.Any(referenceObj => referenceObj.Reference.Equals(productReference)));
                }
            } catch (Exception exception) {
                Debug.Assert(true, "Exception " + exception.Message + " raised in ValidateReference API in ReadFirmwareReferenceConfiguration");
            }
            return status;
        }

        /// <summary>
        /// This API will validate coming firmware versions against the list of firmware versions available in the reference configuration file
        /// </summary>
        /// <param name="firmwareVersion">firmware version to validate</param>
        /// <returns>true if the firmware version matches with the list and False if not matched</returns>
        public bool ValidateFirmware(string firmwareVersion)
        {
            bool status = false;
            try
            {
                FirmwareReferenceInfoCollection firmwareReferenceObj = (FirmwareReferenceInfoCollection)LoadFirmwareReferenceConfiguration();
                if (firmwareReferenceObj != null) {
                    // Iterate the firmwareReference collection to compare the firmware version 
                    status = firmwareReferenceObj.FirmwareReferenceInfoCollObj.Any(firmwareVersionObj => firmwareVersionObj.ListOfFirmwareVersions.Any(entry => entry.Equals(firmwareVersion)));
                }
            } catch (Exception exception) {
                Debug.Assert(true, "Exception " + exception.Message + " raised in ValidateFirmware API in ReadFirmwareReferenceConfiguration");
            }
            return status;
        }
        
        /// <summary>
        /// This API will filter the references based on the NCD and SCAL
        /// </summary>
        /// <param name="ncd">NCD value to match</param>
        /// <param name="scal">SCAL value to match</param>
        public Dictionary<string, ReferenceInfo> GetMatchingReference(string ncd, string scal)
        {
            // Loaded outside the try, but the load already catches its own errors.
            FirmwareReferenceInfoCollection firmwareReferenceInfoCollection = LoadFirmwareReferenceConfiguration() as FirmwareReferenceInfoCollection;
            var referencesInfo = new Dictionary<string, ReferenceInfo>();
            try {
                if (firmwareReferenceInfoCollection != null) {
                    // Filter Based on NCD and SCAL
                    referencesInfo = (from references in firmwareReferenceInfoCollection.FirmwareReferenceInfoCollObj
                                          from referenceValue in references.ListOfReferences
                                          where referenceValue.NCD == ncd && referenceValue.SCAL == scal
                                          select referenceValue).GroupBy(key => key.Reference).ToDictionary(group => group.Key, group => group.First());
                }
            }catch(Exception exception){
                Debug.Assert(true, "Exception " + exception.Message + " raised in GetMatchingReference API in ReadFirmwareReferenceConfiguration");
            }
            return referencesInfo;
        }

        /// <summary>
        /// To get the firmware reference file path
        /// </summary>      
        private string GetFirmwareReferenceConfigurationFile() {
            // Relative to the kernel's data folder; the file name has no extension.
            string firmwareReferenceFilterXmlPath = @"data\TopologyFiles" + @"\" + "ReferenceFilterConfiguration";
            string referenceFile = string.Empty;

            referenceFile = _kernelInstance.GetFullAbsoluteDataPath(null, firmwareReferenceFilterXmlPath);
            // When the data folder is zipped, the file is first extracted and the first path
            // returned is used.
            if (_kernelInstance != null && _kernelInstance.FilesManager.DataFolderZipped) {
                referenceFile = _kernelInstance.FilesManager.ExtractFileToIsoLatedStorage(referenceFile)[0];
            } 

            return referenceFile;
        }

        /// <summary>
        /// Restricts deserialization of the reference configuration to its own data types
        /// </summary>
        private sealed class FirmwareReferenceBinder : SerializationBinder {
            /// <summary>
            /// Exact type names only; each new serialized type or generic list in the catalogue
            /// must be added here.
            /// </summary>
            private static readonly Type[] AllowedTypes = {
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

            public override Type BindToType(string assemblyName, string typeName) {
                // Matching on the full name first lets types resolve whatever assembly name the
                // file records.
                Type allowedType = AllowedTypes.FirstOrDefault(type => type.FullName == typeName);
                if (allowedType == null) {
                    // Falls back to loading by assembly-qualified name, still accepted only when
                    // the type is in the list.
                    Type resolvedType = Type.GetType(typeName + ", " + assemblyName, false);
                    if (resolvedType != null && AllowedTypes.Contains(resolvedType)) {
                        allowedType = resolvedType;
                    }
                }
                if (allowedType == null) {
                    throw new SerializationException("Unexpected type " + typeName + " in reference configuration");
                }
                return allowedType;
            }
        }
    }
}
