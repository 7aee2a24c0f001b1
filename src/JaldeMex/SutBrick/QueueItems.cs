/*
 * Command objects for writes that SutConnect queues and sends later. Each subclass holds the
 * arguments of one service write call and replays that call through the shared SutConnect.Proxy in
 * SetQueueItemOnService. The method returns true only when the call returned without an exception;
 * any exception is logged and turned into false, so SutConnect's sender decides whether to reset
 * the channel and retry. The base class always returns false, so a plain QueueItems instance never
 * counts as sent.
 */
using JaldeMex.SutContracts;
using System;
using System.ServiceModel;

namespace JaldeMex.SutBrick
{
    public class QueueItems
    {
        /// <summary>
        /// Passed as the first argument of every service call made by the subclasses.
        /// </summary>
        public GroupSelector GroupSelector;
        /// <summary>
        /// Base version does nothing; SutConnect's retry loop would keep retrying an item that does
        /// not override it.
        /// </summary>
        public virtual bool SetQueueItemOnService()
        {
            return false;
        }
    }
    public class ApplicationValueQueueItem : QueueItems
    {
        public string ApplicationId;
        public double Value;
        public string ValueName;
        public override bool SetQueueItemOnService()
        {
            // Stays false unless the call returns normally.
            bool isSent = false;

            try
            {
                // If Proxy is null because the channel could not be created, the call throws
                // NullReferenceException, which the catch below reports as not sent.
                SutConnect.Proxy.SetApplicationValue(GroupSelector, ApplicationId, ValueName, Value);
                isSent = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception when trying to set application value on service " + ex.Message);
            }

            return isSent;
        }
    }
    public class ApplicationCharacteristicQueueItem : QueueItems
    {
        public string ApplicationId;
        public string CharacteristicName;
        public string Value;
        public override bool SetQueueItemOnService()
        {
            bool isSent = false;

            try
            {
                // Value is sent as a string, unlike the numeric application values.
                SutConnect.Proxy.SetApplicationCharacteristic(GroupSelector, ApplicationId, CharacteristicName, Value);
                isSent = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception when trying to set characteristic on service " + ex.Message);
            }

            return isSent;
        }
    }
    /// <summary>
    /// Carries only the increment handed to SutConnect.IncreaseProductCounter, which defaults it to
    /// 1, not a counter total.
    /// </summary>
    public class productCounterQueueItem : QueueItems
    {
        public string ValueName;
        public double Increment;
        public override bool SetQueueItemOnService()
        {
            bool isSent = false;

            try
            {
                SutConnect.Proxy.IncreaseProductCounter(GroupSelector, ValueName, Increment);
                isSent = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception when trying to increase a product counter on service " + ex.Message);
            }

            return isSent;
        }
    }
    /// <summary>
    /// One item per value; SutConnect's batch method creates a separate item for each name/value
    /// pair.
    /// </summary>
    public class productMinMaxAvgValueQueueItem : QueueItems
    {
        public double Value;
        public string ValueName;
        public override bool SetQueueItemOnService()
        {
            bool isSent = false;

            try
            {
                SutConnect.Proxy.UpdateProductMinMaxAvgValue(GroupSelector, ValueName, Value);
                isSent = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception when trying to update product MinMaxAvg on service " + ex.Message);
            }

            return isSent;
        }
    }
    /// <summary>
    /// String product value item; SutConnect picks this type or the numeric one through the
    /// SetProductValue overload used.
    /// </summary>
    public class StringProductValueQueueItem : QueueItems
    {
        public string Value;
        public string ValueName;
        public override bool SetQueueItemOnService()
        {
            bool isSent = false;

            try
            {
                SutConnect.Proxy.SetStringProductValue(GroupSelector, ValueName, Value);
                isSent = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception when trying to update string product value on service " + ex.Message);
            }

            return isSent;
        }
    }
    public class NumericProductValueQueueItem : QueueItems
    {
        public double Value;
        public string ValueName;
        public override bool SetQueueItemOnService()
        {
            bool isSent = false;

            try
            {
                // Same send pattern as the other items: success only if no exception.
                SutConnect.Proxy.SetNumericProductValue(GroupSelector, ValueName, Value);
                isSent = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception when trying to update numeric product value on service " + ex.Message);
            }

            return isSent;
        }
    }
}
