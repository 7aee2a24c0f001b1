using System;
using System.Collections.Generic;
using System.Timers;
using ParametersManager.Valorizations.Parameters;

namespace AtvK2ProtocolServices.Write
{
  /// <summary>
  /// Async writer to write data request to to drive on polling.
  /// </summary>
  public class AsyncWriter<T1, T2> : IAysncWriter<T1, T2> where T1 : class where T2 : class
  {
    /// <summary>
    /// Milliseconds between timer ticks, so queued edits are flushed at most every 1.2 seconds.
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

    private const int _countZero = 0;

    /// <summary>
    /// Upper bound for one WritePendingParameters drain; queue entries still waiting after 3.5
    /// seconds are dropped by the Close that follows.
    /// </summary>
    private const double TimeOutSeconds = 3.5;

    /// <summary>
    /// Initialize async writer
    /// </summary>
    /// <param name="writeParameters">Write parameter callback</param>
    /// <param name="canWriteParameter">Can write parameter callback</param>
    /// <param name="statusBarUpdate">Status bar update callback. Called to activate/deactivate loading bar.</param>
    /// <param name="connectionStatusChanged">Connection status changed callback. Called to activate/deactivate connection image.</param> 
    public AsyncWriter(Func<T2, T2, bool> writeParameters, Func<bool> canWriteParameter, Action<bool> statusBarUpdate, Action<bool> connectionStatusChanged)
    {
      // Construction errors are swallowed; a failure before the timer is created leaves _timer
      // null and later calls throw NullReferenceException inside their own try blocks.
      try
      {
        this.WriteParametersCallBack = writeParameters;
        this.CanWriteParameterToDrive = canWriteParameter;
        this.StatusBarUpdateCallBack = statusBarUpdate;
        this.ConnectionStatusChangedCallBack = connectionStatusChanged;

        _thisLock = new object();
        _messageQueue = new Queue<T2>();

        this.InitializeTimer();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    ///  Count to denote the pending data request count
    /// </summary>
    public int PendingWriteMessageCount
    {
      get
      {
        lock (_thisLock)
        {
          return _messageQueue != null ? _messageQueue.Count : _countZero;
        }
      }
    }




    /// <summary>
    /// Write parameter to drive
    /// </summary>
    /// <param name="args">Parameter list</param>
    /// <returns>class object</returns>
    public T1 WriteParametersToDrive(T2 args)
    {
      // The caller always gets { true, null } cast to T1; since T1 is a class, the result is null
      // unless T1 is object or object[].
      object[] returnValue = { true, null };
      try
      {
        lock (_thisLock)
        {
          _messageQueue.Enqueue(args);
        }

        // Only the first queued edit starts the timer and turns on the status callbacks; later
        // edits ride on the running timer.
        if (!_timer.Enabled)
        {
          SetAsyncWriterStatus();
        }
      }
      catch (Exception)
      {
      }

      return returnValue as T1;
    }

    /// <summary>
    /// Writes pending write data request on raising the times tick event.
    /// </summary>
    public void WritePendingParameters()
    {
      try
      {
        _startTime = System.DateTime.Now;
        lock (_thisLock)
        {
          // The lock is held during the writes, so enqueuing callers block until the drain
          // finishes or times out.
          while (_messageQueue.Count > 0 && !this.IsTimeOut)
          {
            WriteParameters();
          }
        }

        // Clears any unsent entries and stops the timer, so requests left after the timeout are
        // lost.
        this.Close();
      }
      catch (Exception)
      {
      }

    }

    /// <summary>
    /// Get pending messaged from any edit
    /// </summary>
    /// <returns>List</returns>
    public List<T2> GetPendingMessages()
    {
      List<T2> pendingMessages = new List<T2>();
      try
      {
        lock (_thisLock)
        {
          if (_messageQueue.Count > 0)
          {
            pendingMessages.AddRange(_messageQueue.ToArray());
          }
        }
      }
      catch (Exception)
      {
      }

      return pendingMessages;
    }

    /// <summary>
    /// Closes the writer
    /// </summary>
    public void Close()
    {
      try
      {
        // Disable timer
        this.SetAsyncWriterStatus(false);
        lock (_thisLock)
        {
          _messageQueue.Clear();
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Check whether max time comes
    /// </summary>
    private bool IsTimeOut
    {
      get
      {
        return (System.DateTime.Now - _startTime).TotalSeconds > AsyncWriter<T1, T2>.TimeOutSeconds ? true : false;
      }
    }

    /// <summary>
    /// Enable/Disable the timer and set the satus of async writer
    /// </summary>
    /// <param name="activeFlag">Flag to set and reset async writer conditions</param> 
    private void SetAsyncWriterStatus(bool activeFlag = true)
    {
      // Callbacks are invoked without null checks; passing a null delegate makes every status
      // change throw.
      this.ConnectionStatusChangedCallBack(activeFlag);
      _timer.Enabled = activeFlag;
      this.StatusBarUpdateCallBack(activeFlag);
    }

    /// <summary>
    /// Initializes the timer with required interval and set the call back to the for each 1200MS.
    /// </summary>
    private void InitializeTimer()
    {
      _timer = new Timer();
      _timer.Elapsed += new ElapsedEventHandler(Timer_Tick);
      _timer.Interval = AsyncWriter<T1, T2>.TimerInterval;
    }

    /// <summary>
    /// The event which executes to write the parameters to the device. 
    /// </summary>
    /// <param name="sender">Sender of event</param>
    /// <param name="e">Event argument</param>
    private void Timer_Tick(object sender, EventArgs e)
    {
      WriteParameters();
    }

    /// <summary>
    /// Writes parameters to drive
    /// </summary>
    private void WriteParameters()
    {
      // When writing is not allowed the timer stays enabled and the next tick tries again.
      if (CanWriteParameterToDrive())
      {
        // The timer is stopped before the queue is drained, so a new edit during the write
        // restarts it.
        this.SetAsyncWriterStatus(false);
        List<IParameter> parametersToWrite = new List<IParameter>();
        lock (_thisLock)
        {
          while (_messageQueue.Count > 0)
          {
            // Entries that are not List<IParameter> are discarded without being written.
            List<IParameter> fetchedparameters = _messageQueue.Dequeue() as List<IParameter>;
            if (fetchedparameters != null)
            {
              parametersToWrite.AddRange(fetchedparameters);
            }
          }
        }

        if (parametersToWrite.Count > 0)
        {
          List<IParameter> objError = new List<IParameter>();
          // objError is created for the callback to fill and is not read afterwards; the
          // callback's bool result is ignored.
          WriteParametersCallBack(parametersToWrite as T2, objError as T2);
        }
      }

    }
  }
}
