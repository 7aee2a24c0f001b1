/*
 * Contract between a template loader and FileDecoder: a parameter list, a load method, an accessor
 * that returns the template once it is loaded, and the dynamic-mapping switch.
 */
using System.Collections.Generic;

namespace DiagnosticsFileDecoder
{
    public interface IFileTemplate
    {
        List<ParameterDataStructure> FileDataParameters { get; }
        void CreateFileStructureTemplate(string xmlFilePath);

        IFileTemplate GetFileTemplate();
        uint DynamicMapping { get; }
    }

    /// <summary>
    /// XmlSerializer writes and reads these values by name, for example "UInt16", not by number.
    /// </summary>
    public enum DataType
    {
        MACAddress=0,
        IPAddress=1,
        String=2,
        UInt32=3,
        UInt16=4,
        Int32=5,
        Int16=6,
        AsciiString=7,
        FDRError=8,
        FDRStatus=9
    }
}
