using GUILibraryInterfaces.UIPresenter;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmPresenter.Diag
{
    /// <summary>
    /// The business side of a diagnostics or display page of the drive: it finds the drive's
    /// device (DEV#Drive), through whose protocols manager the page reads the drive, and the
    /// drive's model "DeviceParameters".
    /// </summary>
    public class DiagCommonPresenter : FunctionalBusinessPresenter
    {
        private const string DeviceBrickPath = "#DEV#Drive#DeviceModule.DD.Device";
        private const string DeviceParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>The drive's device; null when the drive module is not loaded.</summary>
        protected IDeviceBrick DeviceBrick { get; private set; }

        /// <summary>The drive's model "DeviceParameters"; null without a drive parameter model.</summary>
        protected IModel DeviceModel { get; private set; }

        public override bool InitializePresenter(string id)
        {
            base.InitializePresenter(id);
            DeviceBrick = kernel?.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + DeviceBrickPath);
            DeviceModel = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceParameterModelPath)?.GetModel("DeviceParameters");
            return true;
        }
    }
}
