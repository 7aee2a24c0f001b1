/*
 * Shows the unit customization dialog for the owning device through the shared user-functions
 * manager found under the kernel's domain id. The dialog's result is not read, and the function
 * reports true whether or not the dialog could be shown.
 */
using ArchitectureLayer.Architecture;
using CommonDtmShared.Common;
using CommonDtmFunctions.Properties;
using RENLAVO.SysDev.Architecture;
using RENLAVO.FM.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.FM;

namespace CommonDtmFunctions.UnitCustomization
{
    /// <summary>
    /// Function which displays the unit customization screen of the device
    /// </summary>
    public class UnitCustomizationService : FunctionService
    {
        #region Variables
        private const string FUNCTION_MODEL_ID = "UnitCustomizationService";
        private const string SERVICE_ID = "UnitCustomizationService";
        private const string cUnitCustomizationScreenId = "UnitCustomizationDialogBox";
        private const string cFunctionManagerBrickPath = "#FunctionModule#FunctionModule.DD.UserFunctions";
        private readonly DeviceBrick deviceBrick;
        private readonly FunctionsManagerBrick functionManager;
        #endregion Variables

        #region Concrete Constructors
        /// <summary>
        /// service constructor
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public UnitCustomizationService(IArchitectureElement serviceOwner)
            : base(SERVICE_ID, FUNCTION_MODEL_ID, serviceOwner)
        {
            // The cast throws for an owner that is not a DeviceBrick, so construction fails.
            deviceBrick = (DeviceBrick)serviceOwner;
            // Null when no user-functions manager is registered at the domain path.
            functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(deviceBrick.Kernel.DomainId + cFunctionManagerBrickPath);
        }
        #endregion Concrete Constructors

        #region Concrete Methods

        /// <summary>
        /// UnitCustomizationService Function execute, displays the UnitCustomization GUI Screen
        /// </summary>
        protected override bool ExecuteFunction()
        {

            // Without the manager nothing is displayed, yet the function still succeeds.
            if (functionManager != null)
            {
                // The returned array is discarded; whatever the user does in the dialog, including
                // cancelling, does not affect the outcome.
                functionManager.DisplayComplexDialogBox(cUnitCustomizationScreenId, new object());
            }
            // Always true, so callers cannot tell a shown dialog from a skipped one.
            return true;
        }

        #endregion Concrete Methods
    }
}
