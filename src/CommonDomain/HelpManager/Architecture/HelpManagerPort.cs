/*
 * A functional port that forwards RegisterHelp, UnRegister and GetHelpData straight to its owning
 * HelpManagerBrick, and raises HelpManualActionEvents for DisplayManualHelp. The brick creates it
 * in Loading and subscribes to the event there.
 */
using ArchitectureLayer.Architecture;

namespace CommonDomain.HelpManager.Architecture
{
    public class HelpManagerPort : FunctionalPort, IHelpManagerPort
    {
        #region Members
        /// <summary>
        /// Owner passed to the constructor; every forwarded call goes to it.
        /// </summary>
        private HelpManagerBrick helpManagerBrick;

        #endregion

        public event Delegates.HelpManualActionHandler HelpManualActionEvents;
        
        public HelpManagerPort(HelpManagerBrick owner) : base(owner)
        {
            this.helpManagerBrick = owner;
        }
       
        #region IHelpManagerPort operations

        public void RegisterHelp(IArchitectureElement owner, string HelpXmlBuffer, string HelpMenuXmlBuffer)
        {
            this.helpManagerBrick.RegisterHelpBrick(owner, HelpXmlBuffer, HelpMenuXmlBuffer);
        }

        public void UnRegister(IArchitectureElement owner)
        {
            this.helpManagerBrick.UnRegisterHelp(owner);
        }

        /// <summary>
        /// With no subscribers this does nothing; the brick's own subscriber ignores the topic id.
        /// </summary>
        public void DisplayManualHelp(string TopicId)
        {
            if (HelpManualActionEvents != null)
            {
                HelpManualActionEvents(TopicId);
            }
        }

        // FB 107940
        public object[] GetHelpData(string deviceId)
        {
            return this.helpManagerBrick.GetHelpData(deviceId);
        }

        #endregion

        /// <summary>
        /// Release Method.
        /// </summary>
        protected override void DoRelease()
        {
        }
    }
}
