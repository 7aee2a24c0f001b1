using ParametersManager.Valorizations.Model;
using ScopeCommon;

namespace ScopeGUI.Services
{
    public delegate void DeviceParametersChangedHandler(object sender);

    /// <summary>The device side of the scope: its parameter model and what each of its scopes supports.</summary>
    public interface IDeviceParameterService
    {
        event DeviceParametersChangedHandler OnChanged;

        IModel RootDeviceModel { get; }

        ScopeCapabilities SlowScopeCapabilities { get; }

        ScopeCapabilities FastScopeCapabilities { get; }

        /// <summary>The capabilities of the scope SetActiveScope chose.</summary>
        ScopeCapabilities ActiveScopeCapabilities { get; }

        void SetActiveScope(ScopeType scopeType);
    }
}
