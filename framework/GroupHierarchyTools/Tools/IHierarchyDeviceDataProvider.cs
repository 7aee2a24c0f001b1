namespace GroupHierarchyTools.Tools
{
    /// <summary>The labels of one device's group hierarchy, by label id.</summary>
    public interface IHierarchyDeviceDataProvider
    {
        string DeviceId { get; }

        string GetLabel(string labelId);

        void SubscribeToLabelValueChanged(string labelId, HierarchyLabelValueChangedDelegate labelValueChangedDelegate);

        void UnSubscribeToLabelValueChanged(string labelId, HierarchyLabelValueChangedDelegate labelValueChangedDelegate);

        /// <summary>Detaches the provider from the attributes it watches.</summary>
        void Release();
    }
}
