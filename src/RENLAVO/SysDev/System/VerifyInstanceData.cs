/*
 * Checks the current instance data by delegating to the internal "VerifyCurrentInstanceData"
 * service. DoExecute reads the compare mode and the project names from the system device's
 * extra-data parameters and passes them with the caller's first argument. It keeps the boolean
 * answer in a field. The reply is that flag as the string "True" or "False", and exceptions are
 * reported through the services manager instead of being thrown.
 */
namespace RENLAVO.SysDev.System
{
    using ArchitectureLayer.Architecture.Attributes;
    using ArchitectureLayer.Services;
    using RENLAVO.SysDev.Architecture;
    using ParametersManager.Valorizations.Attributes;
    using global::System;
    using global::System.Xml;
    using global::System.Xml.Serialization;
    using Tools.Xml;

    /// <summary>
    /// Class which implements the service used to check the current instance data.
    /// </summary>
    internal class VerifyInstanceData : SynchronousService
    {
        #region private consts

        /// <summary>
        /// Identifier of the service used to check instance data.
        /// </summary>
        private const string VerifyInstanceSubService = "VerifyCurrentInstanceData";

        /// <summary>
        /// Attribute paths read in DoExecute; a missing attribute leaves the matching value as an
        /// empty string.
        /// </summary>
        private const string CompareMode = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CompareMode";

        private const string CompareProjectName = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ProjectCompareName";

        private const string CurrentProjectName = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentProjectName";

        #endregion

        #region private fields

        /// <summary>
        /// The system device brick.
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrick;

        /// <summary>
        /// The flag which indicates whether the instance data is valid or not.
        /// </summary>
        private bool _result = true;

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="VerifyInstanceData"/> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public VerifyInstanceData(DeviceBrick serviceOwner)
            : base("VerifyInstanceData", serviceOwner)
        {
            // Stays null for an owner that is not a SystemDeviceBrick.
            this._systemDeviceBrick = serviceOwner as SystemDeviceBrick;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Executes the service.
        /// </summary>
        /// <param name="arguments">The input parameters.</param>
        /// <returns>
        /// Encoded result value.
        /// </returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            try
            {
                IServicesManager serviceManager = this.kernel.ServicesManager;

                // When the sub-service is not registered, nothing is checked and the stored flag
                // is returned as it stands, which is true on the first call.
                if (serviceManager.SynchronousServiceRegistered(VerifyInstanceSubService))
                {
                    string compareMode = string.Empty;
                    string compareProjectName = string.Empty;
                    string currentProjectName = string.Empty;

                    IAttribute compareModeAttribute = this._systemDeviceBrick.extraDataParametersManager.GetAttribute(CompareMode);
                    if (compareModeAttribute != null)
                    {
                        compareMode = compareModeAttribute.AsString();
                    }

                    IAttribute compareProjectNameAttribute = this._systemDeviceBrick.extraDataParametersManager.GetAttribute(CompareProjectName);
                    if (compareProjectNameAttribute != null)
                    {
                        compareProjectName = compareProjectNameAttribute.AsString();
                    }

                    IAttribute currentProjectNameAttribute = this._systemDeviceBrick.extraDataParametersManager.GetAttribute(CurrentProjectName);
                    if (currentProjectNameAttribute != null)
                    {
                        currentProjectName = currentProjectNameAttribute.AsString();
                    }

                    // arguments[0] is passed through unchanged, so the caller must supply at least
                    // one argument. Example: mode "PROJECT_COMPARE" sends four values by adding
                    // the current project name; any other mode, including empty, sends three.
                    object[] verifyInstanceArgs = new object[] { arguments[0], compareMode, compareProjectName };
                    if (compareMode == "PROJECT_COMPARE")
                    {
                        verifyInstanceArgs = new object[] { arguments[0], compareMode, compareProjectName, currentProjectName };
                    }

                    object[] result = serviceManager.ExecuteInternalService(VerifyInstanceSubService, verifyInstanceArgs);
                    // Only a one-element reply updates the flag, and that element must be a bool;
                    // replies of other shapes keep the earlier value.
                    if (result != null && result.Length == 1)
                    {
                        this._result = (bool)result[0];
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is reported at Error level, and the method then returns
                // the stored flag.
                this._systemDeviceBrick.Kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.Error,
                                       "Error occured while comparing dtm.\r\nMessage:" + ex.Message);
            }

            // Because _result persists across calls, a run that updates nothing repeats the last
            // answer.
            return new object[] { this._result.ToString() };
        }

        #endregion
    }
}
