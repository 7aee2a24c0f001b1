/*
 * Loads the parameter layout for a diagnostics file from an XML description and hands it out as an
 * IFileTemplate. CreateFileStructureTemplate deserializes a FileStructure and keeps its parameter
 * list and DynamicMapping flag. GetFileTemplate returns the object only after that call, so
 * FileDecoder decodes nothing from a template that was never loaded.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DiagnosticsFileDecoder
{
    public class EthernetDiagFileTemplate:IFileTemplate
    {
        /// <summary>
        /// Set once a load finishes, even when the XML has no parameters, so later calls never
        /// reload; it stays false if opening or deserializing throws.
        /// </summary>
        private bool templateCreated = false;
        private uint _dynamicMapping = 0;
        /// <summary>
        /// Holds the deserialized list itself, not a copy, and FileDecoder's dynamic mapping
        /// rewrites the Index of its entries in place.
        /// </summary>
        public List<ParameterDataStructure> ethernetDiagParameterData;
       
        public List<ParameterDataStructure> FileDataParameters
        {
            get { return ethernetDiagParameterData; }
        }

        public uint DynamicMapping
        {
            get { return _dynamicMapping; }
        }

        /// <summary>
        /// Exceptions from opening the file or from the XmlSerializer reach the caller. If the
        /// parameter collection is empty, both the list and DynamicMapping keep their defaults.
        /// </summary>
        public void CreateFileStructureTemplate(string filePath)
        {
            if (!templateCreated)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FileStructure));
                using (FileStream fileStream = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var templateType = serializer.Deserialize(fileStream) as FileStructure;
                    if (templateType != null && templateType.file.ParametersCollection != null)
                    {
                        var fileData = templateType.file.ParametersCollection;
                        if (fileData != null && fileData.Count > 0)
                        {
                            ethernetDiagParameterData = new List<ParameterDataStructure>();
                            ethernetDiagParameterData = fileData;

                            if (templateType.file != null)
                            {
                                _dynamicMapping = templateType.file.DynamicMapping;
                            }
                        }
                    }
                }

                templateCreated = true;
            }
        }

        /// <summary>
        /// Returns null until CreateFileStructureTemplate has completed once.
        /// </summary>
        public IFileTemplate GetFileTemplate()
        {
            if (templateCreated)
            {

                return this;
            }

            return null;
        }
        
    }
}
