using CommonDtmShared.Common;

namespace Atv71Interpreter
{
    /// <summary>
    /// The hashes of the ATV71 parameter engine files this build ships (the GP interpreter library
    /// and its wrapper, EngineFileHashes), added to the accepted lists.
    /// </summary>
    public partial class Atv71ChecksumManager
    {
        static Atv71ChecksumManager()
        {
            PossibleGHashKeys.AddRange(EngineFileHashes.Of("ATV71_1_GpInterpreter.dll"));
            PossibleWHashKeys.AddRange(EngineFileHashes.Of("ATV71PS2Wrapper.dll"));
        }
    }
}
