/*
 * Declares delegate signatures: one taking a device id, one taking a manual topic id.
 */
namespace CommonDomain.HelpManager.Architecture
{
    public class Delegates
    {
        #region Delegates
        public delegate void DisplayHelpHandler(string DeviceID);
        public delegate void HelpManualActionHandler(string TopicId);
        #endregion
    }
}
