/*
 * Keeps import, export and their function group enabled only while modification is allowed and the
 * device is not synchronized.
 */
using ParametersManager.Architecture;

namespace Ats48PlusParameterManager.FunctionHandlers
{
    public class ImportExportFunctionHandler : DeviceFunctionsHandler
    {
        string importService = "ImportService";
        string exportService = "ExportService";
        string importExportFunctionGroup = "ATS480ImportExport";

        public ImportExportFunctionHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }

        /// <summary>
        /// The base calls this with false only when the synchronized value is exactly "NO". Going
        /// online disables the three functions whatever the allow-modification state, and a null
        /// allow-modification attribute counts as not allowed.
        /// </summary>
        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            if (isOnline)
            {
                DisableFunctions(new[] { importService, exportService , importExportFunctionGroup});
            }
            else
            {
                if (AllowModificationAttribute?.AsBoolean() ?? false)
                {
                    EnableFunctions(new[] { importService, exportService, importExportFunctionGroup });
                }
                else
                {
                    DisableFunctions(new[] { importService, exportService, importExportFunctionGroup });
                }
            }
        }

        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            if (isAllowModification)
            {
                // Here any synchronized value other than "YES", including a null attribute, is
                // treated as offline, so allowing modification then enables the functions.
                if(SynchronizationAttribute?.AsString() == "YES")
                {
                    DisableFunctions(new[] { importService, exportService, importExportFunctionGroup }); 
                }
                else
                {
                    EnableFunctions(new[] { importService, exportService, importExportFunctionGroup }); 
                }
            }
            else
            {
                DisableFunctions(new[] { importService, exportService, importExportFunctionGroup }); 
            }
        }
    }
}
