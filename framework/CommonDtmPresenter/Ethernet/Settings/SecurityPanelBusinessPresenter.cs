namespace CommonDtmPresenter.Ethernet.Settings
{
    /// <summary>
    /// The business side of the drive's embedded Ethernet security settings sketch: the same page
    /// as the option board's (header, HTTP web server visibility), for the embedded port.
    /// </summary>
    public class SecurityPanelBusinessPresenter : AdvancedOptionSecurityPanelBusinessPresenter
    {
    }
}
