// Stand-in for the single entry point: the outside launcher program that can start the DTM for a
// device it already names, in which case the topology panels hide their information about it.
// That program cannot be had and never starts the DTM here, so the DTM is never in its mode.
using ArchitectureLayer.Architecture;

namespace CommonDtmShared
{
    public class SingleEntryPointInformation
    {
        public SingleEntryPointInformation(IKernel kernel)
        {
        }

        /// <summary>Whether the DTM was started by the single entry point program.</summary>
        public bool DisplaySingleEntryPointInformation()
        {
            return false;
        }
    }
}
