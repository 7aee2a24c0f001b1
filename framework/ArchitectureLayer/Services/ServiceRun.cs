using System;
using System.Collections.Generic;
using System.Threading;

namespace ArchitectureLayer.Services
{
    /// <summary>
    /// One run of an asynchronous service on its own thread: BeforeRun has accepted, OnRun runs,
    /// then AfterRun's result goes to the launcher. Holds the pause and stop requests of the
    /// services manager and the handles waiting for the next step.
    /// </summary>
    internal sealed class ServiceRun
    {
        private readonly object sync = new object();
        private readonly List<EventWaitHandle> stepWaiters = new List<EventWaitHandle>();
        private readonly AsynchronousService service;
        private readonly IAsynchronousServiceLauncher launcher;
        private readonly object[] arguments;
        private readonly Action<ServiceRun> ended;
        private bool paused;
        private bool interrupted;
        private Thread thread;

        internal ServiceRun(AsynchronousService service, IAsynchronousServiceLauncher launcher, object[] arguments, Action<ServiceRun> ended)
        {
            this.service = service;
            this.launcher = launcher;
            this.arguments = arguments;
            this.ended = ended;
        }

        internal AsynchronousService Service
        {
            get { return service; }
        }

        internal void Begin()
        {
            service.CurrentRun = this;
            thread = new Thread(Body) { IsBackground = true, Name = service.Id };
            thread.Start();
        }

        private void Body()
        {
            object[] result = null;
            try
            {
                try
                {
                    service.Run(arguments);
                }
                catch (ThreadAbortException)
                {
                    Thread.ResetAbort();
                    Interrupt();
                }
                catch (Exception exception)
                {
                    Interrupt();
                    Report(exception);
                }
                result = service.AfterRun(interrupted, arguments);
            }
            catch (Exception exception)
            {
                Report(exception);
            }
            finally
            {
                service.CurrentRun = null;
                ReleaseWaiters();
                ended(this);
            }
            try
            {
                launcher?.NotifyAsynchronousServiceExecutionFinished(service.Id, service.ServiceOwner, result);
            }
            catch (Exception exception)
            {
                Report(exception);
            }
        }

        /// <summary>
        /// An exception of the run's thread goes to the kernel's errors, not out of the thread. An abort
        /// that lands outside the service's Run, in AfterRun or the launcher's notice (the services
        /// manager's, or the end of the program after the release), ends the thread: it is no error.
        /// </summary>
        private void Report(Exception exception)
        {
            if (exception is ThreadAbortException)
            {
                return;
            }
            service.kernel?.ServicesManager.NotifyError(ErrorLevel.Error, service.Id + ": " + exception.Message);
        }

        /// <summary>The run is to end as soon as it can; AfterRun then learns it was interrupted.</summary>
        internal void Interrupt()
        {
            lock (sync)
            {
                interrupted = true;
                Monitor.PulseAll(sync);
            }
        }

        internal void Abort()
        {
            Interrupt();
            if (thread != null && thread.IsAlive && thread != Thread.CurrentThread)
            {
                thread.Abort();
            }
        }

        internal void Pause()
        {
            lock (sync)
            {
                paused = true;
            }
        }

        internal void Continue(EventWaitHandle stepDone)
        {
            lock (sync)
            {
                paused = false;
                if (stepDone != null)
                {
                    stepWaiters.Add(stepDone);
                }
                Monitor.PulseAll(sync);
            }
        }

        internal void Wake()
        {
            lock (sync)
            {
                Monitor.PulseAll(sync);
            }
        }

        /// <summary>True once the run is to end (the services manager stopped it).</summary>
        internal bool Interrupted
        {
            get
            {
                lock (sync)
                {
                    return interrupted;
                }
            }
        }

        /// <summary>Blocks while paused; false once the run is interrupted.</summary>
        internal bool WaitWhilePaused()
        {
            lock (sync)
            {
                while (paused && !interrupted)
                {
                    Monitor.Wait(sync);
                }
                return !interrupted;
            }
        }

        /// <summary>Waits between two steps; a stop, pause or continue request cuts the wait short.</summary>
        internal void Sleep(int milliseconds)
        {
            lock (sync)
            {
                if (!interrupted && milliseconds > 0)
                {
                    Monitor.Wait(sync, milliseconds);
                }
            }
        }

        internal void StepDone()
        {
            ReleaseWaiters();
        }

        private void ReleaseWaiters()
        {
            lock (sync)
            {
                foreach (EventWaitHandle waiter in stepWaiters)
                {
                    waiter.Set();
                }
                stepWaiters.Clear();
            }
        }
    }
}
