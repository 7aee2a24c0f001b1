namespace DeviceView.ControlPanel.Common
{
    /// <summary>Tells a control panel zone that the Command sender was carried out, with its service's result (null when no service ran).</summary>
    public delegate void ZoneCommandValueChangedHandler(object sender, object[] result);
}
