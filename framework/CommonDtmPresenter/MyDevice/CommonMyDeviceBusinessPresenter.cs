using GUILibraryInterfaces.UIPresenter;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmPresenter.MyDevice
{
    /// <summary>
    /// The business side of the device page: it finds the drive identification of the current
    /// topology (the system device's parameter model), whose attributes the drive lines read.
    /// </summary>
    public class CommonMyDeviceBusinessPresenter : FunctionalBusinessPresenter
    {
        private const string ParameterModelPath = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        private const string DriveIdentificationPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification";

        /// <summary>The drive identification parameter; null when the topology model holds none.</summary>
        protected IParameter _driveIdentification;

        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);
            _driveIdentification = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + ParameterModelPath)?.GetElement(DriveIdentificationPath) as IParameter;
            return true;
        }
    }
}
