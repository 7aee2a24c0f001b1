namespace CommonDtmPanels.Common
{
    /// <summary>The editor a maintenance report control shows for its value.</summary>
    public enum ValueControlType
    {
        ComboBox,
        RadioControl,
        TextBox,
        DateTimePicker,
        NumericUpDown
    }
}
