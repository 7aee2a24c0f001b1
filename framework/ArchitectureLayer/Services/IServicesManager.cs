using System.Globalization;
using System.Threading;

namespace ArchitectureLayer.Services
{
    /// <summary>
    /// Registers the services of the kernel's owners and runs them by id. Synchronous services run
    /// on the caller's thread; asynchronous ones on a thread of their own, reporting their end to
    /// their launcher. An id no service of the asked kind has throws ServiceNotFoundException.
    /// </summary>
    public interface IServicesManager
    {
        /// <summary>Adds a service; one of the same kind, id and owner registered before is replaced.</summary>
        void RegisterService(Service service);

        /// <summary>Removes every service of the owner, stopping those that run.</summary>
        void UnregisterServices(IServiceOwner serviceOwner);

        /// <summary>The first service of that kind and id, for a caller that hands it what it needs before it runs; null when none.</summary>
        T GetService<T>(string serviceId) where T : Service;

        bool SynchronousServiceRegistered(string serviceId);

        bool SynchronousServiceRegistered(string serviceId, IServiceOwner serviceOwner);

        bool AsynchronousServiceRegistered(string serviceId);

        bool AsynchronousServiceRegistered(string serviceId, IServiceOwner serviceOwner);

        /// <summary>Asks the service to get ready (its BeforeExecute); false: it refused.</summary>
        bool InitInternalService(string serviceId, params object[] arguments);

        bool InitInternalService(string serviceId, IServiceOwner serviceOwner, params object[] arguments);

        object[] ExecuteInternalService(string serviceId, params object[] arguments);

        object[] ExecuteInternalService(string serviceId, IServiceOwner serviceOwner, params object[] arguments);

        /// <summary>Ends the series of executions the Init call opened (the service's EndExecute).</summary>
        void EndInternalService(string serviceId, params object[] arguments);

        void EndInternalService(string serviceId, IServiceOwner serviceOwner, params object[] arguments);

        /// <summary>Runs a service the frame provides outside the kernel.</summary>
        object[] ExecuteExternalService(string serviceId, params object[] arguments);

        /// <summary>Starts an asynchronous service; false when it already runs or its BeforeRun refused.</summary>
        bool Start(string serviceId, IAsynchronousServiceLauncher launcher, params object[] arguments);

        bool Start(string serviceId, IServiceOwner serviceOwner, IAsynchronousServiceLauncher launcher, params object[] arguments);

        bool IsRunning(string serviceId);

        /// <summary>Asks the running services of this id to end after their current step.</summary>
        void Stop(string serviceId);

        /// <summary>Ends the running services of this id at once, without waiting for their step.</summary>
        void Abort(string serviceId);

        /// <summary>The running loops of this id wait before their next step until Continue; false when none runs.</summary>
        bool Pause(string serviceId);

        /// <summary>The paused loops of this id go on; false when none runs.</summary>
        bool Continue(string serviceId);

        /// <summary>Like Continue; stepDone is set once each loop of this id did its next step or ended.</summary>
        void Continue(string serviceId, EventWaitHandle stepDone);

        /// <summary>Passes an error on to whoever listens to the kernel (the frame).</summary>
        void NotifyError(ErrorLevel errorLevel, string message);

        /// <summary>Passes an event (id and XML arguments) on to whoever listens to the kernel.</summary>
        void NotifyEvent(string eventId, string eventArguments = null);

        /// <summary>The culture the user interface shows.</summary>
        CultureInfo GetUICulture();
    }
}
