using KernelInterfaces.Techno;
using ParametersManager.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace CommonDtmPresenter.Ethernet.Settings
{
    /// <summary>
    /// The drive I/O profile page of the drive's embedded Ethernet port: the option board's page,
    /// which also gives the Modbus TCP I/O profile (GetInfo "ModbusTcpIoProfile", as the name of
    /// its preset values) at the path the drive's presenter names.
    /// </summary>
    public abstract class DriveIOProfilePresenter : AdvanceDriveIOProfilePresenter
    {
        private const string DeviceParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        protected abstract string ModbusTcpioProfilePath { get; }

        protected override UiResponseMessage GetInfoIdValue(string infoId)
        {
            if (infoId != "ModbusTcpIoProfile")
                return base.GetInfoIdValue(infoId);
            string modbusProfile = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(kernel.DomainId + DeviceParameterModelPath)
                ?.parameterManagerPort?.GetAttribute(ModbusTcpioProfilePath)?.AsString();
            return new GetInfoRsp(panelId) { InfoId = infoId, Value = GetProfileName(modbusProfile) };
        }
    }
}
