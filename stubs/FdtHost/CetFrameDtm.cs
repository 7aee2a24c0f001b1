// Stand-in for the frame's CET interfaces (namespace JaldeMex.Cet.FrameDtm): the property server
// and event channel between the frame and a DTM. The frame program itself is outside code; only
// the members the kernel implements or calls are declared.
namespace JaldeMex.Cet.FrameDtm
{
    /// <summary>The frame's side: answers the properties a DTM asks for (its own or a remote domain's).</summary>
    public interface ICetFrame
    {
        int GetProperty(string sourceId, string propId, out string value);
    }

    /// <summary>A target that receives events and external services.</summary>
    public interface ICetEventable
    {
        string ExecuteExternalService(string serviceId, string arguments);
        object[] ExecuteExternalService(string serviceId, object[] arguments);
        void OnEvent(string eventId, string eventsArgs);
    }

    public interface ICetDtmCore
    {
        int SetFrameCallback(string DtmID, ICetFrame frameCallback);
        string GetDtmID();
        ICetFrame GetCetFrame();
        int GetProperty(string propID, out string value);
    }

    public interface ICetPropertyServer
    {
        int Subscribe(string targetID, string propID, ICetEventable target);
        int Unsubscribe(string targetID, string propID);
        int Event(string sourceID, string eventID, string value);
    }
}
