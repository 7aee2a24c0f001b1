/*
 * Shared constants naming a device parameter model path, section and attribute names, and a
 * content index used when reading encoded files.
 */
namespace FileEncoderCommon
{
    public class FileEncoderConstants
    {
        /// <summary>
        /// Const values are copied into calling assemblies at compile time, so changing one
        /// requires rebuilding every project that uses it.
        /// </summary>
        public const string DeviceModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        public const string DeviceParameters = "DeviceParameters";

        public const string RamConfiguration = "RAM";

        public const string ValueAttribute = "Value";

        /// <summary>
        /// File 내용 Parameter 도출 1번째 index
        /// </summary>
        public const int FileContentElement = 3;

    }
}
