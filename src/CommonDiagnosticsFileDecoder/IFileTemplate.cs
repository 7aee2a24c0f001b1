/*
 * Defines what FileDecoder needs from a template: the parameter list, the dynamic mapping switch
 * and start offset, plus the DataType enum choosing how each parameter's bytes are decoded.
 */
using System.Collections.Generic;

namespace CommonDiagnosticsFileDecoder
{
    public interface IFileTemplate
    {
        List<ParameterDataStructure> FileDataParameters { get; }

        void CreateFileStructureTemplate(string xmlFilePath);

        IFileTemplate GetFileTemplate();

        uint DynamicMapping { get; }

        uint DataStartIndex { get; }
    }

    public enum DataType
    {
        MACAddress = 0,
        IPAddress = 1,
        String = 2,
        UInt32 = 3,
        UInt16 = 4,
        Int32 = 5,
        Int16 = 6,
        AsciiString = 7,
        FDRError = 8,
        FDRStatus = 9,
        Byte = 10,
    }
}
