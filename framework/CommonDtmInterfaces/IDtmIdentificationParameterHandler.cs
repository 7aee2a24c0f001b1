using ParametersManager.Valorizations.Attributes;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Updates the identification parameters of the device.
    /// </summary>
    public interface IDtmIdentificationParameterHandler : IHandler
    {
        /// <summary>The value the connected device gives for an identification parameter.</summary>
        ushort GetCurrentIdentificationValue(string paramCode);

        /// <summary>The value the model holds for an identification parameter.</summary>
        ushort GetValue(string paramCode);

        void SetCommunicationFrameSize(IAttribute identificationAttr);

        void UpdateIdentificationParameters(bool onlyReferenceChanged = false);
    }
}
