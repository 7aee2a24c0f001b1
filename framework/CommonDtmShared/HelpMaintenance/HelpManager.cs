namespace CommonDtmShared.HelpMaintenance
{
    /// <summary>
    /// The help a screen's presenter last tried to show: the help file it looked for, which the
    /// screen hands on when it asks the user to locate a missing document.
    /// </summary>
    public class HelpManager
    {
        public string HelpFilePath { get; set; }
    }
}
