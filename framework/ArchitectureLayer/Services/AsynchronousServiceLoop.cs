using System.Threading;

namespace ArchitectureLayer.Services
{
    /// <summary>
    /// An asynchronous service that repeats DoOneStep, waiting between two steps, until it calls
    /// Stop itself or the services manager stops it. While paused it waits before the next step.
    /// A loop that sets no pause of its own (ChangeWaitTime) waits a second between two steps,
    /// as the monitoring loops that set one mostly do.
    /// </summary>
    public abstract class AsynchronousServiceLoop : AsynchronousService
    {
        private const int DefaultWaitTime = 1000;
        private int waitTime = DefaultWaitTime;
        private volatile bool stopRequested;

        protected AsynchronousServiceLoop(string serviceId, IServiceOwner serviceOwner)
            : base(serviceId, serviceOwner)
        {
        }

        /// <summary>Sets the pause between two steps, in milliseconds.</summary>
        protected void ChangeWaitTime(int milliseconds)
        {
            waitTime = milliseconds;
        }

        /// <summary>Ends the loop once the current step returns; the run is not counted as interrupted.</summary>
        public void Stop()
        {
            stopRequested = true;
            CurrentRun?.Wake();
        }

        /// <summary>True once the loop is to end: Stop was called or the services manager stopped the run.</summary>
        protected bool StopRequired()
        {
            return stopRequested || CurrentRun?.Interrupted == true;
        }

        protected abstract void DoOneStep();

        protected sealed override void OnRun(params object[] arguments)
        {
            stopRequested = false;
            ServiceRun run = CurrentRun;
            while (!stopRequested && run.WaitWhilePaused())
            {
                DoOneStep();
                run.StepDone();
                if (!stopRequested)
                {
                    run.Sleep(waitTime);
                }
            }
        }
    }
}
