namespace GroupHierarchyTools.Tools
{
    /// <summary>Gives the label data provider of a device; null for an unknown device.</summary>
    public interface IHierarchyDeviceDataProvidersProvider
    {
        IHierarchyDeviceDataProvider GetDeviceDataProvider(string deviceId);
    }
}
