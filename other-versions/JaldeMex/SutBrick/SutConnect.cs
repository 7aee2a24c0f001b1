using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using JaldeMex.SutContracts;

namespace JaldeMex.SutBrick
{
    /// <summary>
    /// One entry of a batch: the name becomes the item's value name and the value becomes its
    /// value.
    /// </summary>
    public class NameValuePair
    {
        public string Name { get; set; }

        public double Value { get; set; }
    }

    /// <summary>
    /// the main class of Sutbrick; use class SutConnect to connect to OCM
    /// </summary>
    public class SutConnect : IDisposable
    {
        /// <summary>
        /// indicates that SutConnect was disposed and may not be used anymore
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// queue to store the items to handle in the Queue (off the main thread)
        /// </summary>
        private readonly Queue<QueueItems> _sutBrickQueue = new Queue<QueueItems>(500);

        /// <summary>
        /// used to lock the queue before accessing it (in add, in empty)
        /// </summary>
        private readonly object _queueLock = new object();

        /// <summary>
        /// Worker process that empties the worker queue
        /// </summary>
        private readonly BackgroundWorker _emptySutBrickQueue;

        /// <summary>
        /// controls whether thread that empties queue is active
        /// </summary>
        private bool _runEmptySutBrickQueue;

        /// <summary>
        /// this shows how many items can be in the queue. If that often is reached, an error will be written to the log
        /// </summary>
        private readonly int _maximumItemsInQueue = 10000;

        /// <summary>
        /// internal proxy for accessing SutService
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private static ISutService _proxy;

        /// <summary>
        /// allow clients to determine whether queue is empty
        /// </summary>
        /// <returns></returns>
        public bool QueueIsEmpty()
        {
            bool result;

            // The worker thread dequeues under the same lock, so the count has to be read inside
            // it.
            lock (_queueLock)
            {
                result = _sutBrickQueue.Count == 0;
            }
            return result;
        }

        /// <summary>
        /// default constructor, initializes queue handling
        /// </summary>
        public SutConnect()
        {
            // The flag is set before the worker starts, so the loop sees it as true on its first
            // check.
            _runEmptySutBrickQueue = true;
            _emptySutBrickQueue = new BackgroundWorker();
            _emptySutBrickQueue.DoWork += SendQueueItemsToService;
            // The worker runs for the whole life of the object, until Dispose clears the run flag.
            _emptySutBrickQueue.RunWorkerAsync();
        }

        /// <summary>
        /// gets the service proxy or null
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public static ISutService Proxy
        {
            get
            {
                // The proxy is created lazily and shared by all SutConnect instances, because it
                // is static; a reset from any instance affects all of them.
                if (_proxy == null)
                {
                    try
                    {
                        const string endpointAddress = "net.pipe://localhost/SutService";

                        // Transport security over a named pipe restricts the channel to the local
                        // machine.
                        var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport);
                        var endpoint = new EndpointAddress(endpointAddress);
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
        /// reset the service proxy; so if proxy is called new.
        /// </summary>
        /// <returns></returns>
        public void ResetServiceProxy()
        {
            // The next access to Proxy builds a new channel; the old one is dropped without being
            // closed.
            _proxy = null;
        }


        /// <summary>
        /// this function tries to get an application value from OCM Service.
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="applicationId">the Id of the application to be checked</param>
        /// <param name="valueName">the name of the wanted application value</param>
        /// <param name="value">the result or the wanted application value</param>
        /// <returns>true if the value is found; false if not</returns>
        public bool GetApplicationValue(GroupSelector groupSelector, string applicationId, string valueName, out double value)
        {
            var result = false;
            // The out value stays 0 when the proxy is missing or the call throws; only the return
            // value tells whether it was found.
            value = 0;

            if (Proxy != null)
            {
                try
                {
                    result = Proxy.GetApplicationValue(groupSelector, applicationId, valueName, ref value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetApplicationValue: " + ex.Message);
                    // After a failure the proxy is discarded, because a faulted channel cannot be
                    // used again; the next call builds a new one.
                    _proxy = null;
                }
            }
            return result;
        }

        /// <summary>
        /// this function tries to get an application characteristic from OCM Service.
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="applicationId">the Id of the application to be checked</param>
        /// <param name="charactersisticName">the name of the wanted application value</param>
        /// <param name="value">the result or the wanted application characteristic</param>
        /// <returns>true if the value is found; false if not</returns>
        public bool GetApplicationCharacteristic(GroupSelector groupSelector, string applicationId, string charactersisticName, out string value)
        {
            var result = false;
            value = null;

            if (Proxy != null)
            {
                try
                {
                    result = Proxy.GetApplicationCharacteristic(groupSelector, applicationId, charactersisticName, ref value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetApplicationCharacteristic: " + ex.Message);
                    _proxy = null;
                }
            }
            return result;
        }

        /// <summary>
        /// this function tries to get a product counter from OCM Service.
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="valueName">the name of the wanted product counter</param>
        /// <param name="value">the result or the wanted product counter</param>
        /// <returns>true if the value is found; false if not</returns>
        public bool GetProductCounter(GroupSelector groupSelector, string valueName, out double value)
        {
            var result = false;
            value = 0;

            if (Proxy != null)
            {
                try
                {
                    result = Proxy.GetProductCounter(groupSelector, valueName, ref value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetProductCounter: " + ex.Message);
                    _proxy = null;
                }
            }
            return result;
        }

        /// <summary>
        /// this function tries to get a product MinMax value from OCM Service.
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="valueName">the name of the wanted product counter</param>
        /// <param name="MinMaxAvg">the result or the MinMaxAvg structure</param>
        /// <returns></returns>
        public bool GetProductMinMaxAvgValue(GroupSelector groupSelector, string valueName, out MinMaxAvgNou MinMaxAvg)
        {
            var result = false;
            // On failure MinMaxAvg stays null, so callers have to check the return value before
            // using it.
            MinMaxAvg = null;

            if (Proxy != null)
            {
                try
                {
                    result = Proxy.GetProductMinMaxAvgValue(groupSelector, valueName, ref MinMaxAvg);
                }
                catch (Exception ex)
                {
                    // The log text names GetProductCounter although this method calls
                    // GetProductMinMaxAvgValue.
                    Logger.Error("exception when calling GetProductCounter: " + ex.Message);
                    _proxy = null;
                }
            }
            return result;
        }

        /// <summary>
        /// this function tries to get a product value from OCM Service.
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="valueName">the name of the wanted product counter</param>
        /// <param name="value">the result or the wanted value</param>
        /// <returns>true if value is found</returns>
        public bool GetProductValue(GroupSelector groupSelector, string valueName, out double value)
        {
            var result = false;
            value = 0;

            if (Proxy != null)
            {
                try
                {
                    result = Proxy.GetNumericProductValue(groupSelector, valueName, ref value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetNumericProductValue: " + ex.Message);
                    _proxy = null;
                }
            }
            return result;
        }

        /// <summary>
        /// this function tries to get a product value from OCM Service.
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="valueName">the name of the wanted product counter</param>
        /// <param name="value">the result or the wanted value</param>
        /// <returns>true if value is found</returns>
        public bool GetProductValue(GroupSelector groupSelector, string valueName, out string value)
        {
            var result = false;
            // The string overload starts from an empty string, not null, when nothing is returned.
            value = string.Empty;

            if (Proxy != null)
            {
                try
                {
                    result = Proxy.GetStringProductValue(groupSelector, valueName, ref value);
                }
                catch (Exception ex)
                {
                    Logger.Error("exception when calling GetStringProductValue: " + ex.Message);
                    _proxy = null;
                }
            }
            return result;
        }

        /// <summary>
        /// ping the service an gets error message if success is false
        /// </summary>
        /// <param name="errorMessage">the error message is will be returned here</param>
        /// <returns>true if ping was successful, false if not</returns>
        public bool PingService(out string errorMessage)
        {
            var result = false;
            // This message is kept only when no proxy could be created; a successful call clears
            // it, even if Ping returns false.
            errorMessage = "Proxy is null";

            if (Proxy != null)
            {
                try
                {
                    // The caller's process id is sent with the ping.
                    int processId = Process.GetCurrentProcess().Id;
                    result = Proxy.Ping(processId);
                    errorMessage = string.Empty;
                }
                catch (Exception ex)
                {
                    Logger.Error("exception during Ping: " + ex.Message);
                    errorMessage = ex.Message;
                    _proxy = null;
                }
            }

            return result;
        }

        /// <summary>
        /// this function shoiuld store the set value to a Queue to be executed later
        /// </summary>
        /// <param name="QueueItem"></param>
        private void AddItemToQueue(QueueItems QueueItem)
        {
            try
            {
                lock (_queueLock)
                {
                    // When the queue holds 10000 items, new items are dropped with a warning
                    // rather than blocking the caller.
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
        /// this function is the "Worker" and will send the items from the queue to the service
        /// </summary>
        private void SendQueueItemsToService(object sender, DoWorkEventArgs e)
        {
            // MinValue makes the first pass refresh the upload setting at once.
            var lastItemProcessed = DateTime.MinValue;
            while (_runEmptySutBrickQueue)
            {
                // The item is taken out under the lock but sent outside it, so producers are not
                // blocked during slow calls or retries.
                QueueItems qi = null;
                lock (_queueLock)
                {
                    if (_sutBrickQueue.Count > 0)
                    {
                        qi = _sutBrickQueue.Dequeue();
                    }
                }

                if (qi != null)
                {
                    // An item dequeued while upload is not allowed is dropped and logged, not
                    // requeued.
                    if (ImprovementProgramWatcher.IsSutUploadAllowed)
                    {
                        SetQueueItemOnService(qi, true);
                    }
                    else
                    {
                        Logger.Info("queue item " + qi + " was not sent to SUT service as Upload is currently not allowed");
                    }
                }
                else
                {
                    // Polls every 500 ms when the queue is empty.
                    Thread.Sleep(500);
                }
                // a mechanism to check every 20 seconds whether SUT upload is allowed always -- even if queue is empty
                if ((DateTime.Now - lastItemProcessed).TotalSeconds >= 20)
                {
                    lastItemProcessed = DateTime.Now;
                    ImprovementProgramWatcher.RefreshSutUploadAllowed();
                }
            }
        }

        /// <summary>
        /// calls the SetQueueItemOnService-function of the queue item
        /// </summary>
        /// <param name="qi"></param>
        private void SetQueueItemOnService(QueueItems qi, bool withRetry)
        {
            // although empty function calls as of now we do a last check here
            if (ImprovementProgramWatcher.IsSutUploadAllowed)
            {
                // With retry, a failing item is retried until sent or the worker is stopped and
                // blocks all later items, and the upload flag is not checked again during the
                // retries.
                var queueItemSendSuccessful = false;
                int retryCount = 0;
                while (!queueItemSendSuccessful && (!withRetry || _runEmptySutBrickQueue))
                {
                    queueItemSendSuccessful = qi.SetQueueItemOnService();
                    if (!queueItemSendSuccessful)
                    {
                        if (withRetry)
                        {
                            retryCount++;
                            ResetServiceProxy();
                            // Retries 1 to 10 are logged every 5 s; after that, one retry in 60 is
                            // logged, and each of those retries waits 60 s.
                            if (retryCount <= 10 || retryCount % 60 == 0) // in max 55min w/o retry = 10 times every 5s, then every minute
                            {
                                Logger.Warn("Set queue item on service failed. Proxy was reset, we'll try again in 5s or 60s, retryCount=" + retryCount);
                            }
                            // Example: the first 10 retries take 50 s in total, and each later
                            // retry waits 60 s.
                            Thread.Sleep(retryCount <= 10 ? 5000 : 60000);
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
                Logger.Info("SetQueueItemOnService: queue item " + qi + " was not sent to SUT service because Upload is currently not allowed");
            }
        }

        /// <summary>
        /// this function clears the queue and will send all leftovers to the Service
        /// </summary>
        public void FlushQueue()
        {
            Logger.Info("SutConnect: FlushQueue was called ...");
            // Drains the queue on the caller's thread, one send per item with no retry, so items
            // that fail are lost.
            while (true)
            {
                QueueItems qi = null;

                lock (_queueLock)
                {
                    if (_sutBrickQueue.Count > 0)
                    {
                        qi = _sutBrickQueue.Dequeue();
                    }
                }

                if (qi == null)
                {
                    break;
                }

                // The worker may be dequeuing at the same time, so items can be sent from both
                // threads in no fixed order.
                SetQueueItemOnService(qi, false);
            }

        }

        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once MemberCanBeMadeStatic.Global
        /// <summary>
        /// this function will increase the product counter on the OCM Service.
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="valueName">the name of the wanted product counter</param>
        public void IncreaseProductCounter(GroupSelector groupSelector, string valueName, double increment = 1)
        {
            var qi = new productCounterQueueItem
            {
                GroupSelector = groupSelector,
                ValueName = valueName,
                Increment = increment
            };

            // This method only queues the item; when the call returns, nothing has reached the
            // service yet.
            AddItemToQueue(qi);
        }

        // ReSharper disable once MemberCanBePrivate.Global
        /// <summary>
        /// this function will set the application value on the OCM Service.
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="applicationId">the Id of the application to be checked</param>
        /// <param name="valueName">the name of the wanted application value</param>
        /// <param name="value">the value of the wanted application value</param>
        public void SetApplicationValue(GroupSelector groupSelector, string applicationId, string valueName,
            double value)
        {
            var qi = new ApplicationValueQueueItem
            {
                GroupSelector = groupSelector,
                ApplicationId = applicationId,
                ValueName = valueName,
                Value = value
            };


            AddItemToQueue(qi);
        }

        public void SetApplicationValues(GroupSelector groupSelector, string applicationId, string valueName,
    List<NameValuePair> values)
        {
            // The valueName parameter is not used; each pair supplies its own name.
            foreach (NameValuePair nvp in values)
            {
                var qi = new ApplicationValueQueueItem
                {
                    GroupSelector = groupSelector,
                    ApplicationId = applicationId,
                    ValueName = nvp.Name,
                    Value = nvp.Value
                };


                AddItemToQueue(qi);
            }
        }

        /// <summary>
        /// this function will set the application characteristic on the OCM Service.
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="applicationId">the Id of the application to be checked</param>
        /// <param name="characteristicName">the name of the wanted application value</param>
        /// <param name="value">the value of the wanted application value</param>
        public void SetApplicationCharacteristic(GroupSelector groupSelector, string applicationId, string characteristicName,
            string value)
        {
            var qi = new ApplicationCharacteristicQueueItem
            {
                GroupSelector = groupSelector,
                ApplicationId = applicationId,
                CharacteristicName = characteristicName,
                Value = value
            };


            AddItemToQueue(qi);
        }

        /// <summary>
        /// this function will update the Min/Max/Avg-value on the OCM Service
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="valueName">the name of the wanted product counter</param>
        /// <param name="value">the new value of update</param>

        public void UpdateProductMinMaxAvgValue(GroupSelector groupSelector, string valueName, double value)
        {
            var qi = new productMinMaxAvgValueQueueItem
            {
                GroupSelector = groupSelector,
                ValueName = valueName,
                Value = value
            };


            AddItemToQueue(qi);
        }

        /// <summary>
        /// Each pair becomes a separate queue item, so the 10000-item limit can drop part of a
        /// batch.
        /// </summary>
        public void UpdateProductMinMaxAvgValues(GroupSelector groupSelector, List<NameValuePair> values)
        {
            foreach (NameValuePair nvp in values)
            {
                var qi = new productMinMaxAvgValueQueueItem
                {
                    GroupSelector = groupSelector,
                    ValueName = nvp.Name,
                    Value = nvp.Value
                };


                AddItemToQueue(qi);
            }
        }
        /// <summary>
        /// this function will set a string product value on the OCM Service.
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="valueName">the name of the wanted product counter</param>
        /// <param name="value">the string value of the wanted string product value</param>
        public void SetProductValue(GroupSelector groupSelector, string valueName, string value)
        {
            var qi = new StringProductValueQueueItem
            {
                GroupSelector = groupSelector,
                ValueName = valueName,
                Value = value
            };


            AddItemToQueue(qi);
        }

        /// <summary>
        /// this function will set a numeric product value on the OCM Service.
        /// </summary>
        /// <param name="groupSelector">the group selector identifies the Equipment to be checked</param>
        /// <param name="valueName">the name of the wanted product counter</param>
        /// <param name="value">the numeric value of the wanted numeric product value</param>
        public void SetProductValue(GroupSelector groupSelector, string valueName, double value)
        {
            var qi = new NumericProductValueQueueItem
            {
                GroupSelector = groupSelector,
                ValueName = valueName,
                Value = value
            };
            AddItemToQueue(qi);
        }


        /// <summary>
        /// implements IDisposable interface, dispose stuff we were holding.
        /// </summary>
        /// <seealso cref="Dispose(bool)"/> contains more information about how the method is implemented.
        // ReSharper disable once MemberCanBePrivate.Global
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// this method is a helper method for implementing IDisposable, the method should
        /// dispose resources this object is holding, if <paramref name="disposing"/> equals true.
        /// </summary>
        /// <remarks>
        /// If <paramref name="disposing"/> is equal to false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference other objects. Only
        /// unmanaged resources can be disposed.
        /// </remarks>
        /// <param name="disposing">
        /// a value of true indicates that the method is called by the user's code and that managed
        /// and unmanaged resources will be disposed, a value of false indicates that the method is
        /// called by the runtime from inside the finalizer and only unmanaged resources can be disposed.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // free resources (managed objects) here
                    // The queue is flushed whether or not a proxy exists yet; sending creates one.
                    FlushQueue();
                    if (_proxy != null)
                    {
                        // this section of code follows MSDN (http://msdn.microsoft.com/en-us/library/aa355056.aspx)
                        var proxyChannel = _proxy as IClientChannel;
                        if (proxyChannel != null)
                        {
                            try
                            {
                                proxyChannel.Close();
                            }
                            catch (FaultException)
                            {
                                Logger.Error("CloseServiceProxy: FaultException during Close");
                                proxyChannel.Abort();
                            }
                            catch (CommunicationException)
                            {
                                Logger.Error("CloseServiceProxy: CommunicationException during Close");
                                proxyChannel.Abort();
                            }
                            catch (TimeoutException)
                            {
                                Logger.Error("CloseServiceProxy: TimeoutException during Close");
                                proxyChannel.Abort();
                            }
                        }
                    }

                    if (_runEmptySutBrickQueue)
                    {
                        // Clearing the flag ends the worker loop after its current pass; Dispose
                        // does not wait for it, and a retry in progress can still run.
                        _runEmptySutBrickQueue = false;
                    }
                }
                // The static proxy is cleared for every instance, including other SutConnect
                // objects still in use.
                _proxy = null;
                _disposed = true;
            }
        }
    }


    /// <summary>
    /// event args for SutUploadAllowed change event
    /// </summary>
    public class SutUploadAllowedChangedEventArgs : EventArgs
    {
        public SutUploadAllowedChangedEventArgs(bool uploadAllowed)
        {
            UploadAllowed = uploadAllowed;
        }

        public bool UploadAllowed { get; private set; }
    }

}
