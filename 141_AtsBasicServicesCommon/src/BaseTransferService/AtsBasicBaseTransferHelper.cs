using System;
using System.IO;
using System.Text;

namespace AtsBasicServicesCommon.BaseTransferService
{
    /// <summary>
    /// Represents a class which handles helper methods required for base transfer service
    /// </summary>
    public class AtsBasicBaseTransferHelper
    {
        /// <summary>
        /// PrdConfigPackCompat.cfg
        /// </summary>
        private const string PrdConfigPackCompatCfg = "PrdConfigPackCompat.cfg";

        /// <summary>
        /// Manifest.mf
        /// </summary>
        private const string ManifestMf = "MANIFEST.MF";

        /// <summary>
        /// Method which builds the minizip.exe process arguments
        /// </summary>
        /// <param name="confPackageZippedFilePath"></param>
        /// <param name="confPackageParentPath"></param>
        /// <returns></returns>
        public StringBuilder GetProcessArguments(string confPackageZippedFilePath,
            string confPackageParentPath)
        {
            var argument = new StringBuilder();

            try
            {
                argument.AppendFormat("-1 ");
                argument.AppendFormat("-9 ");
                // -j drops folder names so the archive holds only file names, not the temporary
                // path.
                argument.AppendFormat("-j ");

                argument.AppendFormat(@"""");
                // AppendFormat treats the path as a format string, so a path containing braces
                // would throw and return the arguments built so far.
                argument.AppendFormat(confPackageZippedFilePath);
                argument.AppendFormat(@""" ");

                var fileNamePrdConfigCompat = Path.Combine(confPackageParentPath,
                    PrdConfigPackCompatCfg);
                argument.AppendFormat(@"""");
                argument.AppendFormat(fileNamePrdConfigCompat);
                argument.AppendFormat(@""" ");

                var fileNameManifest = Path.Combine(confPackageParentPath,
                    ManifestMf);
                argument.AppendFormat(@"""");
                argument.AppendFormat(fileNameManifest);
                argument.AppendFormat(@""" ");

                // Conf.pck must already exist in this folder when minizip runs; ConfPreset.ini is
                // written there but not listed here.
                var fileNameConf = Path.Combine(confPackageParentPath, "Conf.pck");
                argument.AppendFormat(@"""");
                argument.AppendFormat(fileNameConf);
                argument.AppendFormat(@""" ");
            }
            catch (Exception)
            {
            }
            return argument;
        }
    }
}
