namespace GroupHierarchyTools.Tools
{
    /// <summary>Collects the label data provider of each device.</summary>
    public interface IHierarchyDataProvidersCollector
    {
        void SetDeviceDataProvider(string deviceId, IHierarchyDeviceDataProvider deviceDataProvider);

        void ReleaseDeviceDataProviders();
    }
}
