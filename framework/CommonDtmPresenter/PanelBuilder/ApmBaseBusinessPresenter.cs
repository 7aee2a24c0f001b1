using CommonDtmShared.PanelBuilder;
using CommonPresenterHelper;
using GUILibraryInterfaces.UIPresenter;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmPresenter.PanelBuilder
{
    /// <summary>
    /// A presenter of a screen that shows the APM registration of the drive: the registration data
    /// the environment model holds (ATB#RegistrationTxtData) and the APM panel serial number of the
    /// topology's current drive.
    /// </summary>
    public class ApmBaseBusinessPresenter : BusinessPresenter
    {
        private const string EnvironmentModel = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string TopologyModel = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        private const string ApmPanelSerialNumberPath = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_APM Panel Serial Number";

        /// <summary>The registration read from the environment model; an empty model without one.</summary>
        protected ApmInfoModel PopulateApmModel()
        {
            ParametersManagerBrick environment = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + EnvironmentModel);
            if (environment == null)
            {
                return new ApmInfoModel();
            }
            return new ApmRegistrationManager(null, null, null, null, environment, null, false).PopulateApmModel();
        }

        /// <summary>Writes the APM panel serial number the screen read into the topology's current drive.</summary>
        protected void UpdateApmSerialNumberAttrib(object serialNumber)
        {
            IAttribute attribute = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + TopologyModel)?.parameterManagerPort?.GetAttribute(ApmPanelSerialNumberPath);
            if (attribute != null && serialNumber != null)
            {
                attribute.ChangeFrom(this, serialNumber.ToString(), true);
            }
        }
    }
}
