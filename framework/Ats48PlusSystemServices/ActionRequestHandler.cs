using CommonDtmShared;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace Ats48PlusSystemServices
{
    /// <summary>
    /// Answers the drive's parameter questions that the factory-setting operations ask of the
    /// system device.
    /// </summary>
    public class ActionRequestHandler
    {
        private readonly DeviceBrick _systemDeviceBrick;

        public ActionRequestHandler(DeviceBrick systemDeviceBrick)
        {
            _systemDeviceBrick = systemDeviceBrick;
        }

        /// <summary>
        /// True when the displayed value differs from the factory value's display; a factory value
        /// without display counts as different.
        /// </summary>
        public bool IsDifferentFromFactoryValue(IAttribute factoryValueAttribute, string displayedValue)
        {
            return !string.Equals(factoryValueAttribute?.AsDisplayedValue(), displayedValue);
        }

        /// <summary>
        /// True when the option board named in the topology starts with the given board type.
        /// </summary>
        public bool IsBoardUsed(string boardType)
        {
            string optionBoardName = _systemDeviceBrick?.ParametersManager?.GetAttribute(
                "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name")?.AsString();
            return optionBoardName != null && optionBoardName.StartsWith(boardType);
        }

        /// <summary>
        /// Writes the device name held in the PAN words (two ASCII characters a word) to the
        /// project information of the environment model.
        /// </summary>
        public void UpdateDeviceNameToEnvModel(ushort[] nameArray)
        {
            IAttribute deviceName = _systemDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#ProjectInformation|ATB#DeviceName");
            deviceName?.ChangeFrom(this, CommonHelperClass.GetUintToString(nameArray));
        }
    }
}
