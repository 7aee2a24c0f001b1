/*
 * Contract of the help port: register or unregister an owner's help XML, request manual help by
 * topic id, and fetch help display data for an id.
 */
using ArchitectureLayer.Architecture;

namespace CommonDomain.HelpManager.Architecture
{
    public interface IHelpManagerPort
    {

        void RegisterHelp(IArchitectureElement owner, string HelpXmlBuffer, string HelpMenuXmlBuffer);

        void UnRegister(IArchitectureElement owner);

        event Delegates.HelpManualActionHandler HelpManualActionEvents;

        void DisplayManualHelp(string TopicId);

        // FB 107940
        object[] GetHelpData(string deviceId);
    }
}
