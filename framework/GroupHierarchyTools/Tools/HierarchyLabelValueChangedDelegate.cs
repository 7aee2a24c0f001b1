namespace GroupHierarchyTools.Tools
{
    /// <summary>Tells that the label of a device's group hierarchy entry has a new text.</summary>
    public delegate void HierarchyLabelValueChangedDelegate(string deviceId, string labelId, string labelValue);
}
