/*
 * Reads a compare mode and a project name from extra-data attributes and runs one of two internal
 * services: an import service when the mode equals IMPORT_PROJECT, otherwise an instance-data
 * compare service if one is registered. m_Result is shared by the three overrides:
 * DecodeParameters resets it to false, ExecuteService may set it from the chosen service's reply,
 * and EncodeResult returns it as text. Any exception inside ExecuteService is reported as a
 * critical error and the current m_Result is still returned.
 */
using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace RENLAVO.SysDev.System
{
    /// <summary>
    /// Compare instance data (signature) of dtm and device
    /// </summary>
    internal class CompareInstanceData : InputService
    {
        #region  Const declarations
        /// <summary>
        /// Ids of internal services, checked with SynchronousServiceRegistered before each call so
        /// that an unregistered service is skipped rather than invoked.
        /// </summary>
        private const string CompareInstanceSubService = "CompareCurrentInstanceData";
        private const string ImportProjectData = "ImportProjectData";
        private const string CompareMode = "IMPORT_PROJECT";
        /// <summary>
        /// Attribute paths read through the system device's extraDataParametersManager; a missing
        /// attribute leaves the matching local value empty.
        /// </summary>
        private const string CompareModeAttribute = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CompareMode";
        private const string CompareProjectName = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProjectCompareName";
        private const string ImportProjectFilePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ImportProjectFilePath";
        #endregion

        #region Fields
        private readonly RENLAVO.SysDev.Architecture.SystemDeviceBrick m_SystemDevice;
        private bool m_Result;

        #endregion

        #region Constructors
        public CompareInstanceData(DeviceBrick serviceOwner) : base("CompareInstanceData", serviceOwner)
        {
            // Every later step reads managers from this field, so the owner is expected to be a
            // SystemDeviceBrick.
            m_SystemDevice = serviceOwner as RENLAVO.SysDev.Architecture.SystemDeviceBrick;
        }
        #endregion

        #region Service/set methods (decoding and executing)
        protected override object[] DecodeParameters(object[] parameters)
        {
            // Cleared on each call so a result from an earlier run cannot leak into this one.
            m_Result = false;
            return parameters;
        }

        protected override object[] ExecuteService(object[] parameters)
        {
            try
            {
                // Empty defaults mean a missing mode attribute never matches IMPORT_PROJECT and
                // falls through to the compare branch.
                var temporaryProjectType = string.Empty;
                var compareProjectName = string.Empty;
                var compareModeAttribute = m_SystemDevice.extraDataParametersManager.GetAttribute(CompareModeAttribute);
                if (compareModeAttribute != null)
                    temporaryProjectType = compareModeAttribute.AsString();

                var attributeCompareProjectName = m_SystemDevice.extraDataParametersManager.GetAttribute(CompareProjectName);
                if (attributeCompareProjectName != null)
                    compareProjectName = attributeCompareProjectName.AsString();

                var servicesManager = kernel.ServicesManager;
                if (temporaryProjectType == CompareMode)
                    ImportProject(parameters, attributeCompareProjectName, compareProjectName);
                else if (servicesManager.SynchronousServiceRegistered(CompareInstanceSubService))
                {
                    // Passed in slot 3 of the array; the sub-service can overwrite that slot, and
                    // the value is read back after the call.
                    var isTimeout = 0;
                    var internalServiceParameters = new object[] { parameters[0], temporaryProjectType, compareProjectName, isTimeout };
                    var internalServiceResult = servicesManager.ExecuteInternalService(CompareInstanceSubService, internalServiceParameters);
                    // Only a one-element reply is used; any other shape leaves m_Result false.
                    if (internalServiceResult != null && internalServiceResult.Length == 1)
                        m_Result = (bool)internalServiceResult[0];

                    if (internalServiceParameters.Length >= 3)
                        isTimeout = (int)internalServiceParameters[3];

                    // Reset function CompareDtm to allow re-entrance to this dialog
                    if (isTimeout != 2 && temporaryProjectType == "PROJECT_COMPARE")
                    {
                        // Runs unless slot 3 came back as 2 or the mode is something other than
                        // PROJECT_COMPARE.
                        m_SystemDevice.functionManager.ChangeFunctionState("SystemFunctions", "RemoveProjectCompare", "Status.enabled", "true");
                        m_SystemDevice.functionManager.ChangeFunctionState("SystemFunctions", "RemoveProjectCompare", "Status.hidden", "false");
                    }
                }
            }
            catch (Exception exception)
            {
                ((ArchitectureLayer.Architecture.IArchitectureElement)m_SystemDevice).Kernel.ServicesManager.NotifyError(ErrorLevel.CriticalError, "Error occured while comparing dtm.\r\nMessage:" + exception.Message);
            }

            // Also reached after a caught exception, where it carries false unless a reply had
            // already set it.
            var returnData = new object[] { m_Result };
            return returnData;
        }

        private void ImportProject(object[] parameters, IAttribute attributeCompareProjectName, string compareProjectName)
        {
            var temporaryImportProjectFilePath = string.Empty;
            if (kernel.ServicesManager.SynchronousServiceRegistered(ImportProjectData))
            {
                var timportProjectFilePathAttribute = m_SystemDevice.extraDataParametersManager.GetAttribute(ImportProjectFilePath);
                if (timportProjectFilePathAttribute != null)
                    temporaryImportProjectFilePath = timportProjectFilePathAttribute.AsString();

                var isTimeout = 0;
                // Same layout as the compare call, plus the import file path in slot 4; the mode
                // is always sent as IMPORT_PROJECT.
                var importInternalServiceParameters = new object[] { parameters[0], CompareMode, compareProjectName, isTimeout, temporaryImportProjectFilePath };
                var internalServiceResult = kernel.ServicesManager.ExecuteInternalService(ImportProjectData, importInternalServiceParameters);

                if (internalServiceResult != null && internalServiceResult.Length == 1)
                    m_Result = (internalServiceResult[0] as bool?).GetValueOrDefault();
            }
        }

        protected override object[] EncodeResult(object[] parameters)
        {
            // bool.ToString yields "True" or "False".
            var resultObject = new object[] { m_Result.ToString() };
            return resultObject;
        }
        #endregion
    }
}
