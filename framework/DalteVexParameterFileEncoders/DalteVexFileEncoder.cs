using AtsBasicParameterFileEncoders;

namespace DalteVexParameterFileEncoders
{
    /// <summary>
    /// The parameter file encoder of the DalteVex files. Their layout (8-byte header, data most
    /// significant byte first, 4-byte CRC) is the one AtsBasicFileEncoder reads and writes.
    /// </summary>
    public class DalteVexFileEncoder : AtsBasicFileEncoder
    {
    }
}
