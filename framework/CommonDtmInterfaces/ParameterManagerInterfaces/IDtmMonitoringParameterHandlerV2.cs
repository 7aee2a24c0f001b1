namespace CommonDtmInterfaces.ParameterManagerInterfaces
{
    /// <summary>
    /// A monitoring handler that also follows the parameters of the IO groups.
    /// </summary>
    public interface IDtmMonitoringParameterHandlerV2 : IDtmMonitoringParameterHandler
    {
    }
}
