using System;
using System.Collections.Generic;
using System.Timers;
using ParametersManager.Valorizations.Parameters;

namespace Ats48PlusProtocolServices.Write
{
    public class AsyncWriter<T1, T2> : IAysncWriter<T1, T2> where T1 : class where T2 : class
    {
        /// <summary>
        /// Interval in milliseconds between background writes, which works out to about 1.2 s.
        /// </summary>
        private const int TimerInterval = 1200;
        private readonly Func<T2, T2, bool> WriteParametersCallBack;
        private readonly Func<bool> CanWriteParameterToDrive;
        private readonly Action<bool> StatusBarUpdateCallBack;
        private readonly Action<bool> ConnectionStatusChangedCallBack;
        private readonly object _thisLock;
        private readonly Queue<T2> _messageQueue;
        private Timer _timer;
        private DateTime _startTime;
        /// <summary>
        /// Upper limit on the time WritePendingParameters spends draining the queue.
        /// </summary>
        private const double TimeOutSeconds = 3.5;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncWriter{T1, T2}"/> class.
        /// </summary>
        /// <param name="writeParameters">The write parameters.</param>
        /// <param name="canWriteParameter">Determines whether parameters can be written to the drive.</param>
        /// <param name="statusBarUpdate">The status bar update.</param>
        /// <param name="connectionStatusChanged">The connection status changed.</param>
        public AsyncWriter(Func<T2, T2, bool> writeParameters, Func<bool> canWriteParameter, 
                        Action<bool> statusBarUpdate, Action<bool> connectionStatusChanged)
        {
            this.WriteParametersCallBack = writeParameters;
            this.CanWriteParameterToDrive = canWriteParameter;
            this.StatusBarUpdateCallBack = statusBarUpdate;
            this.ConnectionStatusChangedCallBack = connectionStatusChanged;
            this._thisLock = new object();
            this._messageQueue = new Queue<T2>();
            this.InitializeTimer();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is time out.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is time out; otherwise, <c>false</c>.
        /// </value>
        private bool IsTimeOut
        {
            get
            {
                // DateTime.Now is used, so a change to the system clock shortens or lengthens the
                // timeout.
                return (DateTime.Now - this._startTime).TotalSeconds > TimeOutSeconds;
            }
        }

        #region IAysncWriter Impl.

        /// <summary>
        /// Gets the count of the pending write messages.
        /// </summary>
        public int PendingWriteMessageCount
        {
            get
            {
                lock (_thisLock) // DOC_2_14437 - Part 2 Starts
                {
                    return this._messageQueue != null ? this._messageQueue.Count : 0;
                }
                // DOC_2_14437 - Part 2 Ends
            }
        }

        /// <summary>
        /// Writes the parameters to drive.
        /// </summary>
        /// <param name="args">The parameters.</param>
        /// <returns></returns>
        public T1 WriteParametersToDrive(T2 args)
        {
            lock (_thisLock)
            {
                // Messages queue up under the lock; the timer thread takes them all out at once in
                // WriteParameters.
                this._messageQueue.Enqueue(args);
            }

            // Enabled is read outside the lock, so two callers can both start the writer; doing so
            // only raises the same callbacks twice.
            if (!_timer.Enabled)
            {
                this.SetAsyncWriterStatus();
            }

            // Always reports success right away; the real write happens later on the timer.
            return new object[] { true, null } as T1;
        }
        
        /// <summary>
        /// Writes all the pending parameters to drive.
        /// </summary>
        public void WritePendingParameters()
        {
            // DOC_2_14682- Starts
             _startTime = DateTime.Now;
             lock (_thisLock)
             {
                 // The lock is held for the whole drain, so new enqueues block until it finishes;
                 // leftovers after 3.5 s are dropped by Close.
                 while (this._messageQueue.Count > 0 && !this.IsTimeOut)
                 {
                     this.WriteParameters();
                 }
             }
             this.Close();
            // DOC_2_14682-Ends
        }

        /// <summary>
        /// Gets the pending messages to save to drive.
        /// </summary>
        /// <returns>The pending messages to save to drive</returns>
        public List<T2> GetPendingMessages()
        {
            List<T2> pendingMessages = new List<T2>();
            lock (_thisLock)
            {
                if (_messageQueue.Count > 0)
                {
                    pendingMessages.AddRange(_messageQueue.ToArray());
                }
            }

            return pendingMessages;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // Clearing the queue throws away any writes not yet sent.
            this.SetAsyncWriterStatus(false);
            lock (_thisLock)
            {
                _messageQueue.Clear();
            }
        }

        #endregion IAysncWriter Impl.

        /// <summary>
        /// Sets the async writer status.
        /// </summary>
        /// <param name="activeFlag">if set to <c>true</c> [active flag].</param>
        private void SetAsyncWriterStatus(bool activeFlag = true)
        {
            // Order matters to the UI: the connection state is reported first, then the timer
            // switches, then the status bar updates.
            this.ConnectionStatusChangedCallBack(activeFlag);
            this._timer.Enabled = activeFlag;
            this.StatusBarUpdateCallBack(activeFlag);
        }

        /// <summary>
        /// Initializes the timer.
        /// </summary>
        private void InitializeTimer()
        {
            this._timer = new Timer();
            this._timer.Elapsed += Timer_Tick;
            this._timer.Interval = TimerInterval;
        }

        /// <summary>
        /// Handles the Tick event of the timerEvent control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>

        private void Timer_Tick(Object sender, EventArgs e)
        {
            this.WriteParameters();
        }

        /// <summary>
        /// Writes the pending messages to device.
        /// </summary>
        private void WriteParameters()
        {
            // When writing is not allowed the timer stays enabled and the queue is kept, so the
            // next tick retries.
            if (!this.CanWriteParameterToDrive())
            {
                return;
            }

            // Stops the timer before draining, so one batch is written per enqueue cycle; a later
            // WriteParametersToDrive starts it again.
            this.SetAsyncWriterStatus(false);
            List<IParameter> parameterList = new List<IParameter>();
            lock (_thisLock)
            {
                while (_messageQueue.Count > 0)
                {
                    // Only List<IParameter> messages are merged into the batch; anything else is
                    // dequeued and dropped.
                    List<IParameter> queueMessage = _messageQueue.Dequeue() as List<IParameter>;
                    if (queueMessage != null)
                    {
                        parameterList.AddRange(queueMessage);
                    }
                }
            }

            if (parameterList.Count <= 0)
            {
                return;
            }

            var modifiedParameterList = new List<IParameter>();
            // The modified list is built here, and the callback's return value is ignored.
            this.WriteParametersCallBack(parameterList as T2, modifiedParameterList as T2);
        }
    }
}
