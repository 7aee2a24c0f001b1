using ParametersManager.Valorizations.Configurations;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// Owns the parameter handlers of a DTM's device parameters manager and hands them to each other.
    /// </summary>
    public interface IBaseHandlerManager : IBaseHandler
    {
        IDtmTopologyHandler DtmTopologyHandler { get; }

        IDtmIdentificationParameterHandler DtmIdentificationParameterHandler { get; }

        IDtmInterpreter DtmInterpreter { get; }

        IDtmParameterHandler DtmParameterHandler { get; }

        IDtmParameterVisibilityHandler DtmParameterVisibilityHandler { get; }

        IDtmGatingOffStatusHandler DtmGatingOffStatusHandler { get; }

        IDtmParameterDisplayValueHandler DtmParameterDisplayValueHandler { get; }

        IDtmFactorySettingHandler DtmFactorySettingHandler { get; }

        IDtmMonitoringParameterHandler DtmMonitoringParameterHandler { get; }

        IDtmSecurityParameterHandler DtmSecurityParameterHandler { get; }

        IDtmGpConsistencyHandler GpConsistencyHandler { get; }

        IDtmParameterUnitHandler DtmParameterUnitHandler { get; }

        IDtmGroupPersistenceHandler GroupPersistencyHandler { get; }

        IDtmParameterRangeHandler DtmParameterRangeHandler { get; }

        IMinMaxValueHandler DtmParameterMinValueHandler { get; }

        IMinMaxValueHandler DtmParameterMaxValueHandler { get; }

        IDtmParameterValueHandler DtmParameterValueHandler { get; }

        IDtmParameterValueAttributeHandler DtmParameterValueAttributeHandler { get; }

        IDtmSaveAndRestoreConfigurationHandler DtmSaveRestoreConfigurationHandler { get; }

        /// <summary>The RAM configuration of the device parameters; null when there is none.</summary>
        IConfiguration GetCurrentConfiguration();
    }
}
