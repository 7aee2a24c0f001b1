using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmServices.ImportExport
{
    /// <summary>
    /// Service used to get dtm data .
    /// </summary>
    public class GetDataToExport : SynchronousService
    {

        /// <summary>
        /// Constructs the  to get Dtm data.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public GetDataToExport(IServiceOwner serviceOwner)
            : base("GetDataToExport", serviceOwner)
        {
        }

        /// <summary>
        /// Provides the file content..
        /// </summary>
        /// <param name="arguments">The arguments.</param>
        /// <returns></returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            bool isServiceExecutedSuccessfully = false;
            // Runs the export synchronously; a null or empty result is reported as failure with no
            // content.
            object[] result = kernel.ServicesManager.ExecuteInternalService(ExportDtmDataService.serviceId);
            object copiedFileContent = null;
            if (result != null && result.Length > 0)
            {
                copiedFileContent = result[0];
                isServiceExecutedSuccessfully = true;
            }
            // The third element is a fixed target name that is returned alongside the package
            // bytes.
            return new object[] { isServiceExecutedSuccessfully, copiedFileContent, "GraphicalTerminal" };
        }
    }
}
