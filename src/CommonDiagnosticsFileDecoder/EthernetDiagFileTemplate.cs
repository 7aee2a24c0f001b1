/*
 * Loads a parameter layout from an XML file through XmlSerializer and exposes it to FileDecoder as
 * an IFileTemplate. CreateFileStructureTemplate must run before GetFileTemplate returns anything
 * but null, and it loads at most once per instance. The list it exposes is the same one whose
 * Index values FileDecoder.DynamicMapping later rewrites in place.
 */
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;

namespace CommonDiagnosticsFileDecoder
{
    public class EthernetDiagFileTemplate : IFileTemplate
    {
        #region Variable
        /// <summary>
        /// Set after the first load attempt even when the file held no parameters, so later calls
        /// never reload and the parameter list may stay null.
        /// </summary>
        private bool templateCreated;
        private uint _dynamicMapping = 0;
        private uint _dataStartIndex = 0;
        #endregion

        /// <summary>
        /// FileDecoder.DynamicMapping reads this field directly and overwrites the Index of its
        /// entries.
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

        public uint DataStartIndex
        {
            get { return _dataStartIndex; }
        }
        
        public void CreateFileStructureTemplate(string filePath)
        {
            if (!templateCreated)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FileStructure));
                TextReader reader = new StreamReader(filePath, Encoding.UTF8);
                FileStructure listFileStructure = serializer.Deserialize(reader) as FileStructure;
                reader.Close();
                // A file whose collection is empty leaves the list null and both numbers at zero,
                // but still marks the template as created.
                if (listFileStructure != null && listFileStructure.file.ParametersCollection != null)
                {
                    List<ParameterDataStructure> parameterData = listFileStructure.file.ParametersCollection;
                    if (parameterData != null && parameterData.Count > 0)
                    {
                        ethernetDiagParameterData = new List<ParameterDataStructure>();
                        ethernetDiagParameterData = parameterData;
                        _dynamicMapping = listFileStructure.file.DynamicMapping;
                        _dataStartIndex = listFileStructure.file.DataStartIndex;
                    }
                }
                templateCreated = true;
            }
        }

        public IFileTemplate GetFileTemplate()
        {
            IFileTemplate iFileTemplate = null;
            if (templateCreated)
            {
                iFileTemplate = this;
            }
            return iFileTemplate;
        }
    }
}
