using System;
using System.Linq;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace Ats48PlusSystemServices
{
    /// <summary>
    /// Keeps the topology's reference of the drive's option board in step with the drive, as the
    /// other drives do: the option words (MLF, logical addresses 3610 to 3613) tell whether the
    /// option is fitted; all four at 0 give the reference "VW3A3720", else the generic "VW3A372x".
    /// When the drive can't be read, the topology's last known MLF value (Drive_MLFA1) decides.
    /// </summary>
    public class OptionBoardDataHandler
    {
        private const string TopologyModelId = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";
        private const string MlfaPath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_MLFA1";
        private const string ReferencePath = "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Reference";

        private readonly IDeviceBrick _deviceBrick;
        private readonly SystemDeviceBrick _systemDeviceBrick;

        public OptionBoardDataHandler(IDeviceBrick deviceBrick, SystemDeviceBrick systemDeviceBrick)
        {
            _deviceBrick = deviceBrick;
            _systemDeviceBrick = systemDeviceBrick;
        }

        /// <summary>Writes the option board's reference to the topology.</summary>
        public void UpdateOptionBoardReference()
        {
            try
            {
                IParametersManagerPort topology = _systemDeviceBrick?.Kernel?.ElementsProvider?
                    .GetElement<ParametersManagerBrick>(_systemDeviceBrick.Kernel.DomainId + TopologyModelId)?.parameterManagerPort;
                IAttribute reference = topology?.GetAttribute(ReferencePath);
                reference?.ChangeFrom(this, ReadMlfValue(topology?.GetAttribute(MlfaPath)) == 0 ? "VW3A3720" : "VW3A372x", true);
            }
            catch (Exception)
            {
                // The reference keeps its value.
            }
        }

        /// <summary>
        /// Compares the drive's IP address in the model (IC11 to IC14) with the frame's connection
        /// address when the link is Modbus TCP or EtherNet/IP; on a mismatch the user picks one,
        /// and picking the DTM's sets it as the connection address. True when the check was made.
        /// </summary>
        public bool CheckForCommunicationSettings()
        {
            try
            {
                if (!_systemDeviceBrick.IsPS3FDT() || !_systemDeviceBrick.TopologyCreated || _systemDeviceBrick.protocolsManager == null)
                    return false;
                string protocolId = _systemDeviceBrick.protocolsManager.GetWorkingPhysicalProtocol().ToUpperInvariant();
                object[] comSettings = _systemDeviceBrick.protocolsManager.GetUserConnectionInfoAsObjects();
                var ram = _deviceBrick?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
                if (ram == null || comSettings == null || comSettings.Length == 0 || !(comSettings[0] is string comAddress)
                    || (protocolId != "59629A41-285F-11DB-A98B-0800200C9A66" && protocolId != "6CD80F51-019D-4E60-AEAC-B10144943B4B"))
                    return false;
                string dtmAddress = string.Join(".", new[] { "IC11", "IC12", "IC13", "IC14" }.Select(id => ram.GetParameter(id).GetAttribute("Value").AsObject()));
                if (!string.Equals(dtmAddress, comAddress, StringComparison.InvariantCultureIgnoreCase))
                {
                    object[] choice = _systemDeviceBrick.functionManager.DisplayComplexDialogBox("AddressMismatchWarningDialog",
                        new object[] { new CommonDtmShared.Common.AddressMismatchInfo { ComAddress = comAddress, DtmAddress = dtmAddress } });
                    if (choice != null && choice.Length > 0 && "DTM".Equals(choice[0] as string)
                        && _systemDeviceBrick.protocolsManager.SetUserConnectionInfo(
                            $"<MBAddress protocolId=\"{protocolId}\" ipaddress=\"{dtmAddress}\" tcpport=\"502\" />"))
                    {
                        _systemDeviceBrick.Kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>0 or 1 from the drive (stored in the topology), else from the topology; 3 when neither tells.</summary>
        private ushort ReadMlfValue(IAttribute mlfaAttribute)
        {
            ushort mlf = 3;
            string stored = mlfaAttribute?.AsDisplayedValue();
            if (!string.IsNullOrEmpty(stored))
                mlf = stored == "1" ? (ushort)1 : (ushort)0;

            object[] read = _deviceBrick?.ProtocolsManager?.ExecuteCommunicationService("ReadParamsNonCons",
                new object[] { (ushort)3610, (ushort)3611, (ushort)3612, (ushort)3613 });
            if (read != null && read.Length >= 2 && read[0] is bool ok && ok && read[1] is ReadParamResult[] words && words.Length == 4)
            {
                mlf = words.Any(word => word.value != 0) ? (ushort)1 : (ushort)0;
                mlfaAttribute?.ChangeFrom(this, mlf.ToString(), true);
            }
            return mlf;
        }
    }
}
