namespace DeviceView.ControlPanel.Common
{
    /// <summary>
    /// A command a control panel zone writes: one attribute of the Environment model, carried out
    /// by the service ServiceId each time the zone writes it; commandChanged then gets the result.
    /// </summary>
    public class Command
    {
        public Command(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string ServiceId { get; set; }

        public ZoneCommandValueChangedHandler commandChanged;
    }
}
