using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using ArchitectureLayer.Services.Exceptions;

namespace ArchitectureLayer.Services
{
    /// <summary>
    /// The kernel's services manager: keeps the registered services in registration order and runs
    /// them by id. Without an owner, an id names the first service registered under it.
    /// </summary>
    public class ServicesManager : IServicesManager
    {
        private readonly object sync = new object();
        private readonly List<Service> services = new List<Service>();
        private readonly List<ServiceRun> runs = new List<ServiceRun>();
        private readonly Architecture.IKernel kernel;

        public ServicesManager(Architecture.IKernel kernel)
        {
            this.kernel = kernel;
            UICulture = CultureInfo.CurrentUICulture;
        }

        /// <summary>Raised by NotifyError with the level and the message.</summary>
        public event Action<ErrorLevel, string> ErrorNotified;

        /// <summary>Raised by NotifyEvent with the event id and its arguments.</summary>
        public event Action<string, string> EventNotified;

        /// <summary>Runs the services the frame provides; ExecuteExternalService hands them its calls.</summary>
        public Func<string, object[], object[]> ExternalServicesHandler { get; set; }

        public CultureInfo UICulture { get; set; }

        public void RegisterService(Service service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            lock (sync)
            {
                // A later service of the same kind, id and owner replaces the earlier one, as a
                // product's service takes the place of the common one it refines.
                services.RemoveAll(s => s.Id == service.Id && s.ServiceOwner == service.ServiceOwner && (s is SynchronousService) == (service is SynchronousService));
                if (service.kernel == null)
                {
                    service.kernel = kernel;
                }
                services.Add(service);
            }
        }

        public void UnregisterServices(IServiceOwner serviceOwner)
        {
            List<ServiceRun> ownerRuns;
            lock (sync)
            {
                services.RemoveAll(s => s.ServiceOwner == serviceOwner);
                ownerRuns = runs.Where(r => r.Service.ServiceOwner == serviceOwner).ToList();
            }
            foreach (ServiceRun run in ownerRuns)
            {
                run.Interrupt();
            }
        }

        private T Find<T>(string serviceId, IServiceOwner serviceOwner, bool anyOwner) where T : Service
        {
            lock (sync)
            {
                return services.OfType<T>().FirstOrDefault(s => s.Id == serviceId && (anyOwner || s.ServiceOwner == serviceOwner));
            }
        }

        private T Get<T>(string serviceId, IServiceOwner serviceOwner, bool anyOwner) where T : Service
        {
            T service = Find<T>(serviceId, serviceOwner, anyOwner);
            if (service == null)
            {
                throw new ServiceNotFoundException(serviceId);
            }
            return service;
        }

        public T GetService<T>(string serviceId) where T : Service
        {
            return Find<T>(serviceId, null, true);
        }

        public bool SynchronousServiceRegistered(string serviceId)
        {
            return Find<SynchronousService>(serviceId, null, true) != null;
        }

        public bool SynchronousServiceRegistered(string serviceId, IServiceOwner serviceOwner)
        {
            return Find<SynchronousService>(serviceId, serviceOwner, false) != null;
        }

        public bool AsynchronousServiceRegistered(string serviceId)
        {
            return Find<AsynchronousService>(serviceId, null, true) != null;
        }

        public bool AsynchronousServiceRegistered(string serviceId, IServiceOwner serviceOwner)
        {
            return Find<AsynchronousService>(serviceId, serviceOwner, false) != null;
        }

        public bool InitInternalService(string serviceId, params object[] arguments)
        {
            return Get<SynchronousService>(serviceId, null, true).Init();
        }

        public bool InitInternalService(string serviceId, IServiceOwner serviceOwner, params object[] arguments)
        {
            return Get<SynchronousService>(serviceId, serviceOwner, false).Init();
        }

        public object[] ExecuteInternalService(string serviceId, params object[] arguments)
        {
            return Get<SynchronousService>(serviceId, null, true).Execute(arguments);
        }

        public object[] ExecuteInternalService(string serviceId, IServiceOwner serviceOwner, params object[] arguments)
        {
            return Get<SynchronousService>(serviceId, serviceOwner, false).Execute(arguments);
        }

        public void EndInternalService(string serviceId, params object[] arguments)
        {
            Get<SynchronousService>(serviceId, null, true).EndExecute();
        }

        public void EndInternalService(string serviceId, IServiceOwner serviceOwner, params object[] arguments)
        {
            Get<SynchronousService>(serviceId, serviceOwner, false).EndExecute();
        }

        public object[] ExecuteExternalService(string serviceId, params object[] arguments)
        {
            Func<string, object[], object[]> handler = ExternalServicesHandler;
            if (handler == null)
            {
                throw new ServiceNotFoundException(serviceId);
            }
            return handler(serviceId, arguments);
        }

        public bool Start(string serviceId, IAsynchronousServiceLauncher launcher, params object[] arguments)
        {
            return Start(Get<AsynchronousService>(serviceId, null, true), launcher, arguments);
        }

        public bool Start(string serviceId, IServiceOwner serviceOwner, IAsynchronousServiceLauncher launcher, params object[] arguments)
        {
            return Start(Get<AsynchronousService>(serviceId, serviceOwner, false), launcher, arguments);
        }

        private bool Start(AsynchronousService service, IAsynchronousServiceLauncher launcher, object[] arguments)
        {
            if (service.checkAuthorization && !Authorized(service.Id, arguments))
            {
                return false;
            }
            ServiceRun run;
            lock (sync)
            {
                if (runs.Any(r => r.Service == service))
                {
                    return false;
                }
                run = new ServiceRun(service, launcher, arguments, EndRun);
                runs.Add(run);
            }
            bool accepted = false;
            try
            {
                accepted = service.BeforeRun(arguments);
            }
            finally
            {
                if (!accepted)
                {
                    EndRun(run);
                }
            }
            if (accepted)
            {
                run.Begin();
            }
            return accepted;
        }

        /// <summary>
        /// Asks the "CheckIsServiceAuthorized" service, when one is registered, whether a service
        /// may start: it answers { true, ServiceResult } for { serviceId, arguments }.
        /// </summary>
        private bool Authorized(string serviceId, object[] arguments)
        {
            SynchronousService authorization = Find<SynchronousService>("CheckIsServiceAuthorized", null, true);
            object[] answer = authorization?.Execute(serviceId, arguments);
            return answer == null || answer.Length < 2 || !(answer[1] is ServiceResult) || (ServiceResult)answer[1] == ServiceResult.ServiceAccepted;
        }

        private void EndRun(ServiceRun run)
        {
            lock (sync)
            {
                runs.Remove(run);
            }
        }

        private List<ServiceRun> RunsOf(string serviceId)
        {
            lock (sync)
            {
                return runs.Where(r => r.Service.Id == serviceId).ToList();
            }
        }

        public bool IsRunning(string serviceId)
        {
            return RunsOf(serviceId).Count > 0;
        }

        public void Stop(string serviceId)
        {
            foreach (ServiceRun run in RunsOf(serviceId))
            {
                run.Interrupt();
            }
        }

        public void Abort(string serviceId)
        {
            foreach (ServiceRun run in RunsOf(serviceId))
            {
                run.Abort();
            }
        }

        public bool Pause(string serviceId)
        {
            List<ServiceRun> serviceRuns = RunsOf(serviceId);
            foreach (ServiceRun run in serviceRuns)
            {
                run.Pause();
            }
            return serviceRuns.Count > 0;
        }

        public bool Continue(string serviceId)
        {
            Continue(serviceId, null);
            return RunsOf(serviceId).Count > 0;
        }

        public void Continue(string serviceId, EventWaitHandle stepDone)
        {
            List<ServiceRun> serviceRuns = RunsOf(serviceId);
            if (serviceRuns.Count == 0)
            {
                // Nothing runs under this id, so there is no step to wait for.
                stepDone?.Set();
            }
            foreach (ServiceRun run in serviceRuns)
            {
                run.Continue(stepDone);
            }
        }

        public void NotifyError(ErrorLevel errorLevel, string message)
        {
            ErrorNotified?.Invoke(errorLevel, message);
        }

        public void NotifyEvent(string eventId, string eventArguments = null)
        {
            EventNotified?.Invoke(eventId, eventArguments);
        }

        public CultureInfo GetUICulture()
        {
            return UICulture;
        }
    }
}
