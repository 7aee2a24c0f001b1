using JaldeMex.SutContracts;

namespace JaldeMex.SutBrick
{
    // ReSharper disable once MemberCanBeProtected.Global
    /// <summary>
    /// QueueItems contains elements that are needed at the service 
    /// </summary>
    public class QueueItems
    {
        /// <summary>
        /// Every queue item carries the group selector that it passes to the service call.
        /// </summary>
        public GroupSelector GroupSelector;

        /// <summary>
        /// this function sets the queue item on the service
        /// </summary>
        /// <returns></returns>
        public virtual bool SetQueueItemOnService()
        {
            // The base item always reports failure; with retry enabled the sender would loop on it
            // forever, so every queued type has to override this.
            var result = false;
            return result;
        }
    }

    /// <summary>
    /// a queue item for an application value; contains group selector, application id, value name and value 
    /// </summary>
    public class ApplicationValueQueueItem : QueueItems
    {
        public string ApplicationId;

        public double Value;

        public string ValueName;

        public override bool SetQueueItemOnService()
        {
            // Each item returns true only when the service call completes without an exception,
            // and that result drives the sender's retry.
            var result = false;
            try
            {
                // The call goes through the shared static proxy, which is created on demand; a
                // failed creation leaves it null, and the resulting exception is caught and logged
                // here.
                SutConnect.Proxy.SetApplicationValue(GroupSelector, ApplicationId, ValueName, Value);
                result = true;
            }
            catch (System.Exception ex)
            {
                Logger.Error("Exception when trying to set application value on service " + ex.Message);
            }
            return result;
        }
    }

    /// <summary>
    /// a queue item for an application characteristic; contains group selector, application id, characteristic name and value 
    /// </summary>
    public class ApplicationCharacteristicQueueItem : QueueItems
    {
        public string ApplicationId;

        public string CharacteristicName;
        public string Value;

        public override bool SetQueueItemOnService()
        {
            // A null characteristic value is passed to the service as it is.
            var result = false;
            try
            {
                SutConnect.Proxy.SetApplicationCharacteristic(GroupSelector, ApplicationId, CharacteristicName, Value);
                result = true;
            }
            catch (System.Exception ex)
            {
                Logger.Error("Exception when trying to set characteristic on service " + ex.Message);
            }
            return result;
        }
    }

    /// <summary>
    /// a queue item for a product counter; contains group selector, value name and increment
    /// </summary>
    public class productCounterQueueItem : QueueItems
    {
        public double Increment;
        public string ValueName;

        public override bool SetQueueItemOnService()
        {
            // The increment is sent as it is, so a negative or zero increment reaches the service
            // unchanged.
            var result = false;
            try
            {
                SutConnect.Proxy.IncreaseProductCounter(GroupSelector, ValueName, Increment);
                result = true;
            }
            catch (System.Exception ex)
            {
                Logger.Error("Exception when trying to increase a product counter on service " + ex.Message);
            }
            return result;
        }
    }

    /// <summary>
    /// a queue item for a product value; contains group selector, value name and min/max/avg value
    /// </summary>
    public class productMinMaxAvgValueQueueItem : QueueItems
    {
        public double Value;
        public string ValueName;

        public override bool SetQueueItemOnService()
        {
            var result = false;
            try
            {
                // The service receives one sample per call; the min, max and average are computed
                // there, not here.
                SutConnect.Proxy.UpdateProductMinMaxAvgValue(GroupSelector, ValueName, Value);
                result = true;
            }
            catch (System.Exception ex)
            {
                Logger.Error("Exception when trying to update product MinMaxAvg on service " + ex.Message);
            }
            return result;
        }
    }

    /// <summary>
    /// a queue item for a string product value; contains group selector, value name and value
    /// </summary>
    public class StringProductValueQueueItem : QueueItems
    {
        public string Value;
        public string ValueName;

        public override bool SetQueueItemOnService()
        {
            // This item carries a string; the numeric product value uses
            // NumericProductValueQueueItem and a different service operation.
            var result = false;
            try
            {
                SutConnect.Proxy.SetStringProductValue(GroupSelector, ValueName, Value);
                result = true;
            }
            catch (System.Exception ex)
            {
                Logger.Error("Exception when trying to update string product value on service " + ex.Message);
            }
            return result;
        }
    }

    /// <summary>
    /// a queue item for a numeric product value; contains group selector, value name and value
    /// </summary>
    public class NumericProductValueQueueItem : QueueItems
    {
        public double Value;
        public string ValueName;

        public override bool SetQueueItemOnService()
        {
            var result = false;
            try
            {
                SutConnect.Proxy.SetNumericProductValue(GroupSelector, ValueName, Value);
                result = true;
            }
            catch (System.Exception ex)
            {
                Logger.Error("Exception when trying to update numeric product value on service " + ex.Message);
            }
            return result;
        }
    }

    

}
