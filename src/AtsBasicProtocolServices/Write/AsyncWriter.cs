namespace AtsBasicProtocolServices.Write
{
    using System;
    using System.Collections.Generic;
    using System.Timers;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Class to write all parameters to drive asynchronously
    /// </summary>
    /// <typeparam name="T1">generic parameter T1</typeparam>
    /// <typeparam name="T2">generic parameter T2</typeparam>
    public class AsyncWriter<T1, T2> : IAysncWriter<T1, T2>
        where T1 : class
        where T2 : class
    {
        /// <summary>
        /// Nominal time period to write messages to drive
        /// </summary>
        private const int TimerInterval = 1200;

        /// <summary>
        /// Called with the parameters to write and an initially empty list for those still pending.
        /// </summary>
        private readonly Func<T2, T2, bool> WriteParametersCallBack;

        private readonly Func<bool> CanWriteParameterToDrive;

        private readonly Action<bool> StatusBarUpdateCallBack;

        private readonly Action<bool> ConnectionStatusChangedCallBack;

        /// <summary>
        /// stores an Object which will be used for lock
        /// </summary>
        private readonly object _thisLock;

        /// <summary>
        /// stores the message queue to be written
        /// </summary>
        private readonly Queue<T2> _messageQueue;

        /// <summary>
        /// Stores the timer used for asynchronous write
        /// </summary>
        private System.Timers.Timer _timer;

        /// <summary>
        /// Stores the start time of write parameter operation
        /// </summary>
        private DateTime _startTime;

        /// <summary>
        /// Time nominal time for write parameter operation
        /// </summary>
        private const double TimeOutSeconds = 3.5;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncWriter{T1, T2}" /> class
        /// </summary>
        public AsyncWriter(Func<T2, T2, bool> writeParameters, Func<bool> canWriteParameter, Action<bool> statusBarUpdate, Action<bool> connectionStatusChanged)
        {
            try
            {
                this.WriteParametersCallBack = writeParameters;
                this.CanWriteParameterToDrive = canWriteParameter;
                this.StatusBarUpdateCallBack = statusBarUpdate;
                this.ConnectionStatusChangedCallBack = connectionStatusChanged;

                this._thisLock = new object();
                this._messageQueue = new Queue<T2>();

                this.InitializeTimer();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the number of parameters to be written to Drive
        /// </summary>
        public int PendingWriteMessageCount
        {
            get
            {
                lock (this._thisLock)
                {
                    return (this._messageQueue != null) ? this._messageQueue.Count : 0;
                }
            }
        }

        /// <summary>
        /// This method adds given write parameter request to queue asynchronously and invokes write parameter to Drive.
        /// </summary>
        /// <param name="args">argument containing list of parameter to be written</param>
        /// <returns>
        /// A result containing true when operation is queued successfully, else false
        /// </returns>
        public T1 WriteParametersToDrive(T2 args)
        {
            // Always reports true once called; an enqueue failure is swallowed and not reflected
            // in the result.
            object[] result = new object[] { true, null };

            try
            {
                lock (this._thisLock)
                {
                    this._messageQueue.Enqueue(args);
                }

                ////if already not started, start timer to execute send drive messages
                if (!this._timer.Enabled)
                {
                    this.SetAsyncWriterStatus(true);
                }
            }
            catch (Exception)
            {
            }

            return result as T1;
        }

        /// <summary>
        /// Writes all pending parameters to Drive asynchronously
        /// </summary>
        public void WritePendingParameters()
        {
            try
            {
                this._startTime = DateTime.Now;

                lock (this._thisLock)
                {
                    // Draining stops after 3.5 seconds from the start; whatever remains is then
                    // discarded by Close.
                    while (this._messageQueue.Count > 0 && !this.IsTimeOut)
                    {
                        this.WriteParameters();
                    }
                }

                this.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the pending messages.
        /// </summary>
        /// <returns>Returns the pending messages to be wrritten to drive</returns>
        public List<T2> GetPendingMessages()
        {
            List<T2> pendingMessages = new List<T2>();
            try
            {
                lock (this._thisLock)
                {
                    if (this._messageQueue.Count > 0)
                    {
                        pendingMessages.AddRange(this._messageQueue.ToArray());
                    }
                }
            }
            catch (Exception)
            {
            }

            return pendingMessages;
        }

        /// <summary>
        /// Closes the async writer. This method stops the timer and clears the pending message queue
        /// </summary>
        public void Close()
        {
            try
            {
                this.SetAsyncWriterStatus(false);

                lock (this._thisLock)
                {
                    this._messageQueue.Clear();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// gets a value indicating whether time is out or not
        /// </summary>
        private bool IsTimeOut
        {
            get
            {
                return (DateTime.Now - this._startTime).TotalSeconds > TimeOutSeconds;
            }
        }

        /// <summary>
        /// Sets the Async writer status either to started or stopped
        /// </summary> 
        /// <param name="activeFlag">indicates whether to start or stop</param>
        private void SetAsyncWriterStatus(bool activeFlag = true)
        {
            // Order matters: connection status is raised before the timer changes and the status
            // bar after it.
            this.ConnectionStatusChangedCallBack.Invoke(activeFlag);
            this._timer.Enabled = activeFlag;
            this.StatusBarUpdateCallBack.Invoke(activeFlag);
        }

        /// <summary>
        /// Initializes the timer.
        /// </summary>
        private void InitializeTimer()
        {
            this._timer = new System.Timers.Timer();
            this._timer.Elapsed += new ElapsedEventHandler(this.Timer_Tick);
            this._timer.Interval = TimerInterval;
        }

        /// <summary>
        /// Callback of timer when the Set time is elapsed
        /// </summary>
        /// <param name="sender">an object which holds the sender</param>
        /// <param name="e">holds the event arguments</param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            this.WriteParameters();
        }

        /// <summary>
        /// Writes the first write parameter message in the message queue
        /// </summary>
        private void WriteParameters()
        {
            if (this.CanWriteParameterToDrive.Invoke())
            {
                // The timer is stopped before writing so a new tick cannot start another write
                // while this batch is sent; a later enqueue restarts it.
                this.SetAsyncWriterStatus(false);

                List<IParameter> parametersToWrite = new List<IParameter>();
                lock (this._thisLock)
                {
                    while (this._messageQueue.Count > 0)
                    {
                        // Each queued message is expected to be a List<IParameter>; other items
                        // are dequeued and dropped.
                        if (this._messageQueue.Dequeue() is List<IParameter> list)
                        {
                            parametersToWrite.AddRange(list);
                        }
                    }
                }

                if (parametersToWrite.Count > 0)
                {
                    List<IParameter> pendingParameters = new List<IParameter>();
                    // Queued lists are merged into one call, so parameters queued in several
                    // requests are written together.
                    this.WriteParametersCallBack.Invoke(parametersToWrite as T2, pendingParameters as T2);
                }
            }
        }
    }
}
