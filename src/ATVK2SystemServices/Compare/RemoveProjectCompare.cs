using System;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;

namespace ATVK2SystemServices.Compare
{
    /// <summary>
    /// Class to hide the compare column in gui
    /// </summary>
    internal class RemoveProjectCompare : SynchronousService
    {
        /// <summary>
        /// id - For service identity
        /// </summary>
        private const string SERVICE_ID = "RemoveProjectCompare_DTM";

        /// <summary>
        /// use to hide entire column in the GUI
        /// </summary>
        private const string _HIDE_COLUMN = "HideColumn";

        /// <summary>
        /// names of the compare column
        /// </summary>
        private const string _COLUMN_NAME = "CompareValue";

        /// <summary>
        /// Service object
        /// </summary>
        private readonly SystemDeviceBrick systemDevice;

        /// <summary>
        /// Same environment model key as used by ATVK2CompareCurrentInstanceData.
        /// </summary>
        private const string EXTRADATAPM = "K2#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// Initializes a new instance of the RemoveProjectCompare class.
        /// </summary>
        /// <param name="serviceOwner">owner of the service</param>
        public RemoveProjectCompare(IServiceOwner serviceOwner)
          : base(SERVICE_ID, serviceOwner)
        {
            this.systemDevice = serviceOwner as SystemDeviceBrick;
        }

        /// <summary>
        /// execute logic
        /// </summary>
        /// <param name="arguments">parameters/object needed to execute the logic</param>
        /// <returns>result of the execution</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // Always true; failures are absorbed and still report success.
            bool result = true;
            try
            {
                // The column is hidden before the status attribute is checked, so it is hidden
                // even when the model is missing.
                systemDevice.guiManager.SetFunctionalProperty(_HIDE_COLUMN, _COLUMN_NAME);
                ParametersManagerBrick environmentPM = this.systemDevice.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(EXTRADATAPM);
                if (environmentPM != null)
                {
                    IAttribute compareStatusAttribute = environmentPM.GetElement("MDL#Environment|CFG#ConfigurationCompare|PRM#ConfigurationCompare|ATB#CompareStatus") as IAttribute;
                    if (compareStatusAttribute != null)
                    {
                        // The status is written only when it is true, which avoids a change
                        // notification when it is already false.
                        if (compareStatusAttribute.AsBoolean())
                        {
                            compareStatusAttribute.ChangeFrom(this, false, true);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return new object[] { result };
        }
    }
}
