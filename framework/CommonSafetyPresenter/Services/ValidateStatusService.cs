using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace CommonSafetyPresenter.Services
{
    /// <summary>
    /// Tells whether a safety module's configuration may be validated and copied: the DTM must
    /// hold a safety password, and the module's mandatory parameters must all be set
    /// (MandatoryConditionSatisfied, which each module fills).
    /// </summary>
    public abstract class ValidateStatusService : SynchronousService
    {
        private const string ServiceId = "ValidateStatusService";

        /// <summary>The DTM's safety password, read by BeforeExecute.</summary>
        protected string dtmSafetyPassword;

        protected ValidateStatusService(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }

        protected IDeviceBrick GetRootDevice(IDeviceBrick deviceBrick)
        {
            return deviceBrick.GetRootDevice();
        }

        protected abstract bool MandatoryConditionSatisfied();

        /// <summary>Answers { true } when the configuration may be validated, else { false }.</summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            return new object[] { !string.IsNullOrEmpty(dtmSafetyPassword) && MandatoryConditionSatisfied() };
        }
    }
}
