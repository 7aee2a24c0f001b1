/*
 * Decides whether the FRES control is shown for the drive. InitializePresenter reads the VGP and
 * C1CT value attributes from the device's RAM parameter configuration, and ShowFRESControl later
 * compares them. It should run first: until then firmwareVersion is empty and m_C1CttValue null,
 * so the control is shown.
 */
using CommonDtmPresenter.ParameterLayout.DigitalEncoder;
using ParametersManager.Valorizations.Attributes;

namespace ValdaDor.Resolver
{
    public class DigitalEncoderResolverBusiness : DigitalEncoderBusiness
    {
        #region Constants
        private IAttribute m_C1CttValue = null;
        private const string ShadowC1Ct = "76";
        private string firmwareVersion = string.Empty;
        #endregion

        public override bool InitializePresenter(string id)
        {
            var domainId = kernel?.DomainId;
            ParametersManager.Architecture.ParametersManagerBrick devicePm = kernel?.ElementsProvider?.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(domainId + "#DEV#Drive#DeviceModule.CD.ParameterModel");
            if (devicePm != null)
            {
                ramConfiguration = devicePm?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
                firmwareVersion = ramConfiguration?.GetParameter("VGP")?.GetAttribute("Value")?.AsObject()?.ToString();
                m_C1CttValue = ramConfiguration?.GetParameter("C1CT")?.GetAttribute("Value");
            }
            return base.InitializePresenter(id);
        }

        public override bool ShowFRESControl()
        {
            // A null, empty or non-numeric firmwareVersion leaves firmwareValue at 0, so only the
            // C1CT check can then hide the control. For example, "2" hides it, while "0" with
            // another C1CT shows it.
            int.TryParse(firmwareVersion, out int firmwareValue);
            if ((firmwareValue >= 1) || (m_C1CttValue?.AsString() == ShadowC1Ct))
            {
                return false;
            }
            return true;
        }
    }
}
