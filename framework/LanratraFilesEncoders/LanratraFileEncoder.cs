using AtsBasicParameterFileEncoders;

namespace LanratraFilesEncoders
{
    /// <summary>
    /// The parameter file encoder of the Lanratra files. Their layout (8-byte header, data most
    /// significant byte first, 4-byte CRC) is the one AtsBasicFileEncoder reads and writes.
    /// </summary>
    public class LanratraFileEncoder : AtsBasicFileEncoder
    {
    }
}
