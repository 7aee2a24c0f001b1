using ParametersManager.Valorizations.Model;
using ScopeCommon;

namespace ScopeGUI.Services
{
    /// <summary>The device side of the scope for one device model; Changed tells the scope that the model's parameters changed.</summary>
    public class DeviceParameterService : IDeviceParameterService
    {
        private ScopeType activeScope = ScopeType.Slow;

        public DeviceParameterService(IModel rootDeviceModel, ScopeCapabilities slowScopeCapabilities, ScopeCapabilities fastScopeCapabilities)
        {
            RootDeviceModel = rootDeviceModel;
            SlowScopeCapabilities = slowScopeCapabilities;
            FastScopeCapabilities = fastScopeCapabilities;
        }

        public event DeviceParametersChangedHandler OnChanged;

        public IModel RootDeviceModel { get; }

        public ScopeCapabilities SlowScopeCapabilities { get; }

        public ScopeCapabilities FastScopeCapabilities { get; }

        public ScopeCapabilities ActiveScopeCapabilities
        {
            get { return activeScope == ScopeType.Fast ? FastScopeCapabilities : SlowScopeCapabilities; }
        }

        public void SetActiveScope(ScopeType scopeType)
        {
            activeScope = scopeType;
        }

        public void Changed()
        {
            OnChanged?.Invoke(this);
        }
    }
}
