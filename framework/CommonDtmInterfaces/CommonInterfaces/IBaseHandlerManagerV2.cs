using CommonDtmInterfaces.ParameterManagerInterfaces;

namespace CommonDtmInterfaces.CommonInterfaces
{
    /// <summary>
    /// A handler manager with the IO-group monitoring and the selected-node notification handlers.
    /// </summary>
    public interface IBaseHandlerManagerV2 : IBaseHandlerManager
    {
        IDtmMonitoringParameterHandlerV2 DtmMonitoringParameterHandlerV2 { get; }

        IHandler DtmSelectedNodeNotificationHandler { get; }
    }
}
