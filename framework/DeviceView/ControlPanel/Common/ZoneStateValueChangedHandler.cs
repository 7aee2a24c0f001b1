namespace DeviceView.ControlPanel.Common
{
    /// <summary>Tells a control panel zone that the State sender changed its value.</summary>
    public delegate void ZoneStateValueChangedHandler(object sender);
}
