/*
 * Reads the firmware/reference configuration file once, by binary deserialization, and caches the
 * result for the lookups built on it. Every query first calls LoadFirmwareReferenceConfiguration.
 * That method gets the file path from the kernel, extracting the file when the data folder is
 * zipped, and deserializes through a binder that admits only the model types. Exceptions are
 * caught and discarded, so on failure the queries return an empty list, an empty string, false or
 * null.
 */
using ArchitectureLayer.Architecture;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;

namespace AtsBasicDtmModel.TopologyDataModel
{
    public interface IReadFirmwareReferenceConfiguration
    {
        FirmwareReferenceInfoCollection LoadFirmwareReferenceConfiguration();

        List<string> GetSupportedFirmwareVersions();

        string GetMaxCurrentForReference(string reference);

        bool ValidateReference(string productReference);

        bool ValidateFirmware(string firmwareVersion);

        Dictionary<string, ReferenceInfo> GetMatchingReference(string ncd, string scal);
    }

    public class ReadFirmwareReferenceConfiguration : IReadFirmwareReferenceConfiguration
    {
        /// <summary>
        /// Used only to resolve, and when needed extract, the configuration file path.
        /// </summary>
        private readonly IKernel _kernelInstance;
        /// <summary>
        /// Stays null until a load succeeds, so a failed load is tried again on the next query.
        /// </summary>
        private FirmwareReferenceInfoCollection firmwareReferenceInfoCollectionObj;

        public ReadFirmwareReferenceConfiguration(IKernel kernel)
        {
            _kernelInstance = kernel;
        }

        public FirmwareReferenceInfoCollection LoadFirmwareReferenceConfiguration()
        {
            try
            {
                if (firmwareReferenceInfoCollectionObj == null)
                {
                    using (Stream fileStream = File.Open(GetFirmwareReferenceConfigurationFile(), FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        // The binder must be set before Deserialize so that every type named in
                        // the stream is checked.
                        binaryFormatter.Binder = new FirmwareReferenceSerializationBinder();
                        // The `as` cast gives null when the root object is of another type, and
                        // the cache then stays null.
                        firmwareReferenceInfoCollectionObj = binaryFormatter.Deserialize(fileStream) as FirmwareReferenceInfoCollection;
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

            // Returns null when the file is missing, cannot be read or is rejected by the binder.
            return firmwareReferenceInfoCollectionObj;
        }

        /// <summary>
        /// Concatenates the versions of every group without removing duplicates. For example,
        /// groups ["1.0","1.1"] and ["1.1"] give ["1.0","1.1","1.1"].
        /// </summary>
        public List<string> GetSupportedFirmwareVersions()
        {
            List<string> supportedVersions = new List<string>();

            try
            {
                var firmwareReferenceInfoCollectionObj = LoadFirmwareReferenceConfiguration();
                if (firmwareReferenceInfoCollectionObj != null)
                {
                    foreach (FirmwareReferenceInfo firmwareReference in firmwareReferenceInfoCollectionObj?.FirmwareReferenceInfoCollObj)
                    {
                        supportedVersions.AddRange(firmwareReference.ListOfFirmwareVersions);
                    }
                }
            }
            catch (Exception)
            {
            }

            return supportedVersions;
        }

        /// <summary>
        /// The break leaves only the inner loop. If the reference appears under several groups, the
        /// MaxCurrent of the last matching group is returned. If nothing matches, the result is an
        /// empty string.
        /// </summary>
        public string GetMaxCurrentForReference(string reference)
        {
            var maxCurrent = string.Empty;
            try
            {
                var firmwareReferenceInfoCollectionObj = LoadFirmwareReferenceConfiguration();
                if (firmwareReferenceInfoCollectionObj != null)
                {
                    foreach (var firmwareReference in firmwareReferenceInfoCollectionObj.FirmwareReferenceInfoCollObj)
                    {
                        foreach (var entry in firmwareReference.ListOfReferences)
                        {
                            if (entry.Reference.Equals(reference))
                            {
                                maxCurrent = entry.MaxCurrent;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return maxCurrent;
        }

        /// <summary>
        /// string.Equals here is ordinal and case-sensitive, so "ab" does not match "AB".
        /// </summary>
        public bool ValidateReference(string productReference)
        {
            var status = false;
            try
            {
                var firmwareReferenceCollObj = LoadFirmwareReferenceConfiguration();
                if (firmwareReferenceCollObj != null)
                {
                    status = firmwareReferenceCollObj.FirmwareReferenceInfoCollObj.Any(firmwareReference => firmwareReference.ListOfReferences.Any(referenceObj => referenceObj.Reference.Equals(productReference)));
                }
            }
            catch (Exception)
            {
            }

            return status;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, the same as in ValidateReference.
        /// </summary>
        public bool ValidateFirmware(string firmwareVersion)
        {
            bool status = false;
            try
            {
                var firmwareReferenceCollObj = LoadFirmwareReferenceConfiguration();
                if (firmwareReferenceCollObj != null)
                {
                    status = firmwareReferenceCollObj.FirmwareReferenceInfoCollObj.Any(firmwareVersionObj => firmwareVersionObj.ListOfFirmwareVersions.Any(entry => entry.Equals(firmwareVersion)));
                }
            }
            catch (Exception)
            {
            }

            return status;
        }

        /// <summary>
        /// Returns null when the configuration cannot be loaded or the query throws. Returns an
        /// empty dictionary when no entry has both the given NCD and SCAL.
        /// </summary>
        public Dictionary<string, ReferenceInfo> GetMatchingReference(string ncd, string scal)
        {
            var firmwareReferenceInfoCollectionObj = LoadFirmwareReferenceConfiguration();
            Dictionary<string, ReferenceInfo> reference = null;

            try
            {
                if (firmwareReferenceInfoCollectionObj != null)
                {
                    // A reference that appears twice among the matches keeps its first entry.
                    reference = firmwareReferenceInfoCollectionObj.FirmwareReferenceInfoCollObj
                        .SelectMany(references => references.ListOfReferences
                        .Where(referenceValue => referenceValue.NCD == ncd && referenceValue.SCAL == scal))
                        .GroupBy(key => key.Reference).ToDictionary(group => group.Key, group => group.First());
                }
            }
            catch (Exception)
            {
            }

            return reference;
        }

        /// <summary>
        /// Resolves the relative data path through the kernel. If the data folder is zipped, the
        /// first path returned by the extraction is used. Any failure yields an empty string, which
        /// makes File.Open throw, and the loader then returns null.
        /// </summary>
        private string GetFirmwareReferenceConfigurationFile()
        {
            var referenceFileConfigName = @"data\TopologyFiles\ReferenceFilterConfiguration";
            var configuraFilePath = string.Empty;

            try
            {
                configuraFilePath = _kernelInstance.GetFullAbsoluteDataPath(null, referenceFileConfigName);
                if (_kernelInstance != null && _kernelInstance.FilesManager.DataFolderZipped)
                {
                    //Extract firmware information file from data folder.
                    configuraFilePath = _kernelInstance.FilesManager.ExtractFileToIsoLatedStorage(configuraFilePath)[0];
                }
            }
            catch (Exception)
            {
            }

            return configuraFilePath;
        }

        private sealed class FirmwareReferenceSerializationBinder : SerializationBinder
        {
            /// <summary>
            /// Container types are allowed through IsAllowed, which checks their element type.
            /// </summary>
            private static readonly HashSet<Type> AllowedTypes = new HashSet<Type>
            {
                typeof(FirmwareReferenceInfoCollection),
                typeof(FirmwareReferenceInfo),
                typeof(ReferenceInfo),
                typeof(string)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // The false argument makes GetType return null for an unknown type instead of
                // throwing.
                Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName), false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Unexpected type in configuration file: " + typeName);
                }

                return type;
            }

            /// <summary>
            /// Arrays and List&lt;T&gt; are unwrapped recursively down to their element type. For
            /// example, List&lt;ReferenceInfo&gt; becomes ReferenceInfo, which is allowed, while
            /// List&lt;int&gt; becomes int, which is not in the set and is rejected.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return IsAllowed(type.GetGenericArguments()[0]);
                }

                return AllowedTypes.Contains(type);
            }
        }
    }
}
