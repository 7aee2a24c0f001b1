namespace CommonFmkBusinessLib.ExtPSGridGrouping.Model
{
    /// <summary>
    /// Gets the delegate used to execute an internal service of the services manager.
    /// </summary>
    public delegate ServicesManagerExecuteInternalService GetServicesManagerExecuteInternalService();

    /// <summary>
    /// Executes an internal service of the services manager.
    /// </summary>
    /// <param name="serviceId">The service identifier.</param>
    /// <param name="arguments">The service arguments.</param>
    /// <returns>The service results.</returns>
    public delegate object[] ServicesManagerExecuteInternalService(string serviceId, params object[] arguments);
}
