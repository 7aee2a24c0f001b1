namespace KernelInterfaces.Techno
{
    /// <summary>
    /// The technological layer (the FDT side of a DTM) as its architecture layer sees it: the
    /// external services (screens, communication requests) and the events the layer sends to the frame.
    /// </summary>
    public interface ITechnoLayer
    {
        string ExecuteExternalService(string serviceId, string arguments);

        object[] ExecuteExternalService(string serviceId, object[] arguments);

        void OnEvent(string eventId, string eventsArgs);
    }
}
