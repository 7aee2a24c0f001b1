/*
 * Plain holder of the four parts of a version number, namely major, minor, release and build, kept
 * as public fields without validation.
 */
namespace TechnologicalKernel
{
    /// <summary>
    /// Represents the FDT or DTM version.
    /// </summary>
    internal class FdtDtmVersion
    {
        public FdtDtmVersion(int major, int minor, int release, int build)
        {
            this.major = major;
            this.minor = minor;
            this.release = release;
            this.build = build;
        }

        public int major;
        public int minor;
        public int release;
        public int build;
    }
}
