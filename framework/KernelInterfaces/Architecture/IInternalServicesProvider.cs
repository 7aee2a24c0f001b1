using System.Drawing;

namespace KernelInterfaces.Architecture
{
    /// <summary>Runs the architecture layer's internal services by id, for the technological layer.</summary>
    public interface IInternalServicesProvider
    {
        /// <summary>Runs a service that takes and returns an XML buffer.</summary>
        string ExecuteInternalService(string serviceId, string arguments);

        /// <summary>Runs a service that takes and returns objects.</summary>
        object[] ExecuteInternalService(string serviceId, params object[] arguments);

        /// <summary>True when the service is a graphical screen.</summary>
        bool GetGraphicalServiceScreen(string serviceId);

        /// <summary>True when the service is a graphical screen; size is the size it asks for.</summary>
        bool GetGraphicalServiceScreen(string serviceId, out Size size);

        /// <summary>The screen of a graphical service, created with its presenter and configuration; null when no screen serves it.</summary>
        object CreateGraphicalServiceScreen(string serviceId);
    }
}
