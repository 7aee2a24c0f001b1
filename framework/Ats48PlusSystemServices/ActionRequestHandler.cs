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
    }
}
