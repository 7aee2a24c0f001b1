namespace CommonDtmServices.Operate
{
  using RENLAVO.SysDev.Architecture;

  /// <summary>
  /// This class is responsible for start a <see cref="OperateInputOutputMonitoringExt"/> service.
  /// </summary>
  public class OperateInputOutputMonitoringServiceLauncher : OperateMonitoringServiceLauncher
  {
    /// <summary>
    /// Service id.
    /// </summary>
    private const string ServiceId = "OperateInputOutputMonitoringServiceLauncher";

    /// <summary>
    /// Initializes a new instance of the <see cref="OperateInputOutputMonitoringServiceLauncher"/> class.
    /// </summary>
    /// <param name="serviceOwner">The service owner.</param>
    public OperateInputOutputMonitoringServiceLauncher(IDeviceBrick serviceOwner)
      : base(ServiceId, serviceOwner)
    {
    }
  }
}
