/*
 * Client for the SUT service over a local named pipe. Reads go straight to the service, while
 * writes are wrapped in QueueItems objects and queued for a background worker that the constructor
 * starts. The worker takes items one at a time under _queueLock and sends them with retries while
 * uploads are allowed. It discards items while ImprovementProgramWatcher says uploads are
 * forbidden and re-reads that permission about every 20 seconds. The WCF channel sits in a static
 * field shared by every instance; Proxy creates it lazily, and a failed call sets it to null so
 * the next access builds a new one. Dispose sends the remaining items once each, closes the
 * channel and stops the worker loop.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using JaldeMex.SutContracts;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace JaldeMex.SutBrick
{
    public class SutConnect : IDisposable
    {
        private bool _disposed;
        /// <summary>
        /// Keeps the worker loop and the retry loop running; only Dispose clears it.
        /// </summary>
        private bool _runEmptySutBrickQueue;
        /// <summary>
        /// Static, so all SutConnect instances and all QueueItems share one channel.
        /// </summary>
        private static ISutService _proxy;
        private BackgroundWorker _emptySutBrickQueue;
        /// <summary>
        /// Hard cap; further items are logged and discarded, not blocked.
        /// </summary>
        private int _maximumItemsInQueue = 10000;
        /// <summary>
        /// 500 is only the starting capacity; the limit is _maximumItemsInQueue.
        /// </summary>
        private Queue<QueueItems> _sutBrickQueue = new Queue<QueueItems>(500);
        /// <summary>
        /// Guards _sutBrickQueue between the callers that add items, FlushQueue and the worker.
        /// </summary>
        private readonly object _queueLock = new object();
        
        /// <summary>
        /// True can be returned while the worker still holds a dequeued item that is not yet sent,
        /// so it does not mean everything was delivered.
        /// </summary>
        public bool QueueIsEmpty()
        {
            bool isEmpty;
            lock (_queueLock)
            {
                isEmpty = _sutBrickQueue.Count == 0;
            }
            return isEmpty;
        }

        /// <summary>
        /// The worker starts right away and runs SendQueueItemsToService on a thread-pool thread
        /// until Dispose clears the flag.
        /// </summary>
        public SutConnect()
        {
            _runEmptySutBrickQueue = true;
            _emptySutBrickQueue = new BackgroundWorker();
            _emptySutBrickQueue.DoWork += SendQueueItemsToService;
            _emptySutBrickQueue.RunWorkerAsync();
        }

        /// <summary>
        /// Created on first access or after a reset; if creation throws, the error is logged, null
        /// is returned and the next access tries again.
        /// </summary>
        public static ISutService Proxy
        {
            get
            {
                if (_proxy == null)
                {
                    try
                    {
                        Uri serviceEndpoint = new Uri("net.pipe://localhost/SutService");
                        NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport);
                        EndpointAddress endpoint = new EndpointAddress(serviceEndpoint.ToString());

                        _proxy = ChannelFactory<ISutService>.CreateChannel(binding, endpoint);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("exception when creating proxy: " + ex.Message);
                    }
                }
                return _proxy;
            }
        }

        /// <summary>
        /// Only drops the reference, without closing the old channel; the next Proxy access builds
        /// a new one.
        /// </summary>
        public void ResetServiceProxy()
        {
            _proxy = null;
        }

        #region "service get methods"
        /// <summary>
        /// Read methods share one pattern: false with a default out value when no proxy is
        /// available or the call throws, otherwise the service's own result; any exception also
        /// drops the shared proxy.
        /// </summary>
        public bool GetApplicationValue(GroupSelector groupSelector, string applicationId, string valueName, out double value)
        {
            bool executedOnService = false;
            value = 0;

            if (SutConnect.Proxy != null)
            {
                try
                {
                    executedOnService = SutConnect.Proxy.GetApplicationValue(groupSelector, applicationId, valueName, out value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetApplicationValue: " + ex.Message);
                    // Dropping the proxy makes the next call on any instance build a new channel.
                    SutConnect._proxy = null;
                }
            }
            return executedOnService;
        }

        /// <summary>
        /// Out value stays null when the service is not reached.
        /// </summary>
        public bool GetApplicationCharacteristic(GroupSelector groupSelector, string applicationId, string charactersisticName, out string value)
        {
            bool executedOnService = false;
            value = null;

            if (SutConnect.Proxy != null)
            {
                try
                {
                    executedOnService = SutConnect.Proxy.GetApplicationCharacteristic(groupSelector, applicationId, charactersisticName, out value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetApplicationCharacteristic: " + ex.Message);
                    SutConnect._proxy = null;
                }
            }
            return executedOnService;
        }

        public bool GetProductCounter(GroupSelector groupSelector, string valueName, out double value)
        {
            bool executedOnService = false;
            value = 0;

            if (SutConnect.Proxy != null)
            {
                try
                {
                    executedOnService = SutConnect.Proxy.GetProductCounter(groupSelector, valueName, out value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetProductCounter: " + ex.Message);
                    SutConnect._proxy = null;
                }
            }
            return executedOnService;
        }

        /// <summary>
        /// Out object stays null when the service is not reached.
        /// </summary>
        public bool GetProductMinMaxAvgValue(GroupSelector groupSelector, string valueName, out MinMaxAvgNou MinMaxAvg)
        {
            bool executedOnService = false;
            MinMaxAvg = null;

            if (SutConnect.Proxy != null)
            {
                try
                {
                    executedOnService = SutConnect.Proxy.GetProductMinMaxAvgValue(groupSelector, valueName, out MinMaxAvg);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetProductCounter: " + ex.Message);
                    SutConnect._proxy = null;
                }
            }
            return executedOnService;
        }

        /// <summary>
        /// Numeric and string product reads differ only in the type of the out parameter, which
        /// selects the overload.
        /// </summary>
        public bool GetProductValue(GroupSelector groupSelector, string valueName, out double value)
        {
            bool executedOnService = false;
            value = 0;

            if (SutConnect.Proxy != null)
            {
                try
                {
                    executedOnService = SutConnect.Proxy.GetNumericProductValue(groupSelector, valueName, out value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetNumericProductValue: " + ex.Message);
                    SutConnect._proxy = null;
                }
            }
            return executedOnService;
        }

        public bool GetProductValue(GroupSelector groupSelector, string valueName, out string value)
        {
            bool executedOnService = false;
            // Empty string, not null, when the service is not reached.
            value = string.Empty;

            if (SutConnect.Proxy != null)
            {
                try
                {
                    executedOnService = SutConnect.Proxy.GetStringProductValue(groupSelector, valueName, out value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetStringProductValue: " + ex.Message);
                    SutConnect._proxy = null;
                }
            }
            return executedOnService;
        }
        #endregion
        #region "ping"
        /// <summary>
        /// errorMessage stays "Proxy is null" when no channel exists, is emptied when the call
        /// returns, and holds the exception text on failure; the return value is whatever the
        /// service answers for this process id.
        /// </summary>
        public bool PingService(out string errorMessage)
        {
            bool executedOnService = false;
            errorMessage = "Proxy is null";

            if (SutConnect.Proxy != null)
            {
                try
                {
                    var processId = Process.GetCurrentProcess().Id;
                    executedOnService = SutConnect.Proxy.Ping(processId);
                    errorMessage = string.Empty;
                }
                catch (Exception ex)
                {
                    Logger.Error("exception during Ping: " + ex.Message);
                    errorMessage = ex.Message;
                    SutConnect._proxy = null;
                }
            }
            return executedOnService;
        }
        #endregion
        #region "set methods"
        /// <summary>
        /// Caller is not told when an item is dropped, for example when 10000 items are already
        /// queued.
        /// </summary>
        private void AddItemToQueue(QueueItems QueueItem)
        {
            try
            {
                lock (_queueLock)
                {
                    if (_sutBrickQueue.Count < _maximumItemsInQueue)
                    {
                        _sutBrickQueue.Enqueue(QueueItem);
                    }
                    else
                    {
                        Logger.Warn("AddItemToQueue: _sutBrickQueue reached maximum of stored objects");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("AddItemToQueue: exception caught " + ex.Message);
            }
        }

        /// <summary>
        /// Dequeues under the lock but sends outside it, so callers can keep adding items while a
        /// send sleeps between retries. Starting from DateTime.MinValue makes the first pass
        /// refresh the permission at once.
        /// </summary>
        private void SendQueueItemsToService(object sender, DoWorkEventArgs e)
        {
            DateTime LastSutUploadPermissionRefresh = DateTime.MinValue;
            while (_runEmptySutBrickQueue)
            {
                QueueItems currentItem = null;
                lock (_queueLock)
                {
                    if (_sutBrickQueue.Count > 0)
                    {
                        currentItem = _sutBrickQueue.Dequeue();
                    }
                }
                if (currentItem != null)
                {
                    // Items dequeued while uploads are forbidden are discarded, not put back.
                    if (ImprovementProgramWatcher.IsSutUploadAllowed)
                    {
                        SetQueueItemOnService(currentItem, true);
                    }
                    else
                    {
                        Logger.Info("queue item " + currentItem.ToString() + " was not sent to SUT service as Upload is currently not allowed");
                    }
                }
                else
                {
                    // Idle poll interval when the queue is empty.
                    Thread.Sleep(500);
                }

                TimeSpan diff = DateTime.Now - LastSutUploadPermissionRefresh;
                // This check runs only between items, so a send stuck in retries also delays the
                // permission refresh.
                if (diff.TotalSeconds >= 20)
                {
                    LastSutUploadPermissionRefresh = DateTime.Now;
                    ImprovementProgramWatcher.RefreshSutUploadAllowed(true);
                }
            }
        }
        /// <summary>
        /// With retry it loops until sent or the worker is stopped: 5-second waits for the first
        /// 10 failures, then 60 seconds each, with no upper limit.
        /// </summary>
        private void SetQueueItemOnService(QueueItems qi, bool withRetry)
        {
            // The permission is checked once per item, before the first attempt.
            if (ImprovementProgramWatcher.IsSutUploadAllowed)
            {
                bool isSent = false;
                int retryCount = 0;
                // Without retry the loop exits after one attempt, by success or by the return
                // below; with retry it also ends when Dispose clears the flag, but a sleep in
                // progress (up to 60 s) finishes first.
                while (isSent == false && (!withRetry || _runEmptySutBrickQueue))
                {
                    isSent = qi.SetQueueItemOnService();
                    if (isSent == false)
                    {
                        if (withRetry)
                        {
                            retryCount++;
                            // Forces a new channel for the next attempt instead of reusing one
                            // that just failed.
                            ResetServiceProxy();
                            // For example, failures 1 to 10 are logged, 11 to 59 are not, and 60,
                            // 120 and so on are logged again.
                            if ((retryCount <= 10) || (retryCount % (60) == 0))
                            {
                                // to keep log overload low, warning is written for the first 10 retries (5s interval), then every 60th retry 
                                Logger.Warn("Set queue item on service failed. Proxy was reset, we'll try again in 5s or 60s, retryCount=" + retryCount);
                            }
                            Thread.Sleep(retryCount <= (10) ? 5000 : 60000);  // first 5.000 then every 60 seconds
                        }
                        else
                        {
                            Logger.Warn("Set queue item on service failed. No retry wanted.");
                            return;
                        }
                    }
                }
            }
            else
            {
                Logger.Info("SetQueueItemOnService: queue item " + qi.ToString() + " was not sent to SUT service because Upload is currently not allowed");
            }
        }

        /// <summary>
        /// tries to set all items currently in the queue to the service
        /// </summary>
        public void FlushQueue()
        {
            // Runs on the caller's thread alongside the worker; both take items under the lock, so
            // each item is sent by only one of them.
            Logger.Info("SutConnect: FlushQueue was called ...");
            while (true)
            {
                QueueItems currentItem = null;
                lock (_queueLock)
                {
                    if (_sutBrickQueue.Count > 0)
                    {
                        currentItem = _sutBrickQueue.Dequeue();
                    }
                }
                if (currentItem == null)
                {
                    // Stops once the queue is seen empty; items added while flushing are still
                    // taken if they arrive before that.
                    break;
                }
                SetQueueItemOnService(currentItem, false); // make sure we have no endless loop here, because the queue will not get empty, as new items are added by ondatachange from the brick
            }
        }
        /// <summary>
        /// Only queues the item and returns at once; delivery happens later on the worker.
        /// </summary>
        public void IncreaseProductCounter(GroupSelector groupSelector, string valueName, double increment = 1)
        {
            productCounterQueueItem productCounter = new productCounterQueueItem();
            productCounter.GroupSelector = groupSelector;
            productCounter.ValueName = valueName;
            productCounter.Increment = increment;
            this.AddItemToQueue(productCounter);
        }
        public void SetApplicationValue(GroupSelector groupSelector, string applicationId, string valueName, double value)
        {
            ApplicationValueQueueItem appValue = new ApplicationValueQueueItem();
            appValue.GroupSelector = groupSelector;
            appValue.ApplicationId = applicationId;
            appValue.ValueName = valueName;
            appValue.Value = value;
            this.AddItemToQueue(appValue);
        }
        /// <summary>
        /// Creates one queue item per pair, each counted against the cap on its own; a null list
        /// throws in foreach.
        /// </summary>
        public void SetApplicationValues(GroupSelector groupSelector, string applicationId, string valueName,
            List<NameValuePair> values)
        {
            foreach (NameValuePair pair in values)
            {
                ApplicationValueQueueItem appValue = new ApplicationValueQueueItem();
                appValue.GroupSelector = groupSelector;
                appValue.ApplicationId = applicationId;
                appValue.ValueName = pair.Name;
                appValue.Value = pair.Value;
                this.AddItemToQueue(appValue);
            }
        }

        /// <summary>
        /// will always overwrites the current characteristic name / value pairs in the given application ID
        /// </summary>
        /// <param name="groupSelector"></param>
        /// <param name="applicationId"></param>
        /// <param name="characteristicName"></param>
        /// <param name="value"></param>
        public void SetApplicationCharacteristic(GroupSelector groupSelector, string applicationId, string characteristicName, string value)
        {
            // Queued like other writes, so the service only sees the new value when the worker
            // sends it.
            ApplicationCharacteristicQueueItem charItem = new ApplicationCharacteristicQueueItem();
            charItem.GroupSelector = groupSelector;
            charItem.ApplicationId = applicationId;
            charItem.CharacteristicName = characteristicName;
            charItem.Value = value;
            this.AddItemToQueue(charItem);
        }

        public void UpdateProductMinMaxAvgValue(GroupSelector groupSelector, string valueName, double value)
        {
            productMinMaxAvgValueQueueItem minMax = new productMinMaxAvgValueQueueItem();
            minMax.GroupSelector = groupSelector;
            minMax.ValueName = valueName;
            minMax.Value = value;
            this.AddItemToQueue(minMax);
        }
        /// <summary>
        /// One item per pair, using the pair's Name as the value name.
        /// </summary>
        public void UpdateProductMinMaxAvgValues(GroupSelector groupSelector, 
            List<NameValuePair> values)
        {
            foreach (NameValuePair pair in values)
            {
                productMinMaxAvgValueQueueItem minMaxAvgValue = new productMinMaxAvgValueQueueItem();
                minMaxAvgValue.GroupSelector = groupSelector;
                minMaxAvgValue.ValueName = pair.Name;
                minMaxAvgValue.Value = pair.Value;
                this.AddItemToQueue(minMaxAvgValue);
            }
        }

        public void SetProductValue(GroupSelector groupSelector, string valueName, string value)
        {
            StringProductValueQueueItem productValue = new StringProductValueQueueItem();
            productValue.GroupSelector = groupSelector;
            productValue.ValueName = valueName;
            productValue.Value = value;
            this.AddItemToQueue(productValue);
        }

        /// <summary>
        /// Overload chosen by the value's type: a double here gives a numeric item, a string gives
        /// a string item.
        /// </summary>
        public void SetProductValue(GroupSelector groupSelector, string valueName, double value)
        {
            NumericProductValueQueueItem valueItem = new NumericProductValueQueueItem();
            valueItem.GroupSelector = groupSelector;
            valueItem.ValueName = valueName;
            valueItem.Value = value;
            this.AddItemToQueue(valueItem);
        }
        #endregion
        #region "destructor"
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Order matters: flush first while a channel can still be created, then close the channel,
        /// then stop the worker. Because _proxy is static, this closes the channel every other
        /// instance uses; their next call creates a new one.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The queue is flushed whether or not a proxy exists yet; sending creates one.
                    this.FlushQueue();
                    if (SutConnect._proxy != null)
                    {
                        IClientChannel clientChannel = SutConnect._proxy as IClientChannel;
                        if (clientChannel != null)
                        {
                            try
                            {
                                // Close may throw; for the three exception types caught below,
                                // Abort is used to tear the channel down.
                                clientChannel.Close();
                            }
                            catch (FaultException)
                            {
                                Logger.Error("CloseServiceProxy: FaultException during Close");
                                clientChannel.Abort();
                            }
                            catch (CommunicationException)
                            {
                                Logger.Error("CloseServiceProxy: CommunicationException during Close");
                                clientChannel.Abort();
                            }
                            catch (TimeoutException)
                            {
                                Logger.Error("CloseServiceProxy: TimeoutException during Close");
                                clientChannel.Abort();
                            }
                        }
                    }
                    // The worker exits after its current pass; Dispose does not wait for it.
                    if (_runEmptySutBrickQueue)
                    {
                        _runEmptySutBrickQueue = false;
                    }
                }

                // Cleared even when disposing is false.
                _proxy = null;
                _disposed = true;
            }
        }
        #endregion
    }

    #region "Helper"
    /// <summary>
    /// Element of the lists accepted by the batch set methods; Name becomes the item's value name.
    /// </summary>
    public class NameValuePair
    {
        public string Name { get; set; }
        public double Value { get; set; }
    }
    #endregion
}
