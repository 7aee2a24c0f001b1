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

            argument.AppendFormat("-1 ");
            argument.AppendFormat("-9 ");
            // -j drops folder names so the archive holds only file names, not the temporary
            // path.
            argument.AppendFormat("-j ");

            argument.AppendFormat(@"""");
            // Append copies the path verbatim, so a path containing braces is kept as it is.
            argument.Append(confPackageZippedFilePath);
            argument.AppendFormat(@""" ");

            var fileNamePrdConfigCompat = Path.Combine(confPackageParentPath,
                PrdConfigPackCompatCfg);
            argument.AppendFormat(@"""");
            argument.Append(fileNamePrdConfigCompat);
            argument.AppendFormat(@""" ");

            var fileNameManifest = Path.Combine(confPackageParentPath,
                ManifestMf);
            argument.AppendFormat(@"""");
            argument.Append(fileNameManifest);
            argument.AppendFormat(@""" ");

            // Conf.pck must already exist in this folder when minizip runs; ConfPreset.ini is
            // written there but not listed here.
            var fileNameConf = Path.Combine(confPackageParentPath, "Conf.pck");
            argument.AppendFormat(@"""");
            argument.Append(fileNameConf);
            argument.AppendFormat(@""" ");
            return argument;
        }
    }
}
