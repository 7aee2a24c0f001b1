using System;
using System.Collections.Generic;
using CommonTools.IO;
using JaldeMex.Cet.FrameDtm;
using Jigfdt.Fdt100;

namespace TechnologicalKernel.Information
{
    /// <summary>
    /// The DTM's CET property server: the DTM id and frame callback the frame sets, the
    /// properties the DTM answers (its own or asked from the frame), and the subscriptions of
    /// other targets to the DTM's events.
    /// </summary>
    internal class InformationManager : FdtDtmInterfaceManager
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        private const string PROPERTY_LIST = "PropertyList";
        private const string DOMAIN_ID = "DomainId";

        private readonly Dictionary<string, Dictionary<string, ICetEventable>> subscriptions =
            new Dictionary<string, Dictionary<string, ICetEventable>>();
        private string dtmId;
        private ICetFrame cetFrame;
        private string propertyList;

        public InformationManager(IFdtContainer fdt, string systemTag, FdtDtmVersion fdtVersion, FilesManager filesManagerToUse)
            : base(fdt, systemTag, fdtVersion, filesManagerToUse)
        {
        }

        public int SetFrameCallback(string dtmId, ICetFrame frameCallback)
        {
            this.dtmId = dtmId;
            this.cetFrame = frameCallback;
            this.propertyList = null;
            return frameCallback != null ? S_OK : S_FALSE;
        }

        public string GetDtmID()
        {
            return this.dtmId;
        }

        public ICetFrame GetCetFrame()
        {
            return this.cetFrame;
        }

        /// <summary>
        /// The DTM's id and system tag are answered here; any other property, the property list
        /// included (kept once read), is asked from the frame for this DTM.
        /// </summary>
        public int GetProperty(string propID, out string value)
        {
            switch (propID)
            {
                case "DtmID":
                    value = this.dtmId;
                    return value != null ? S_OK : S_FALSE;
                case "SystemTag":
                    value = this.systemTag;
                    return S_OK;
                case PROPERTY_LIST:
                    if (this.propertyList == null && this.cetFrame != null)
                    {
                        this.cetFrame.GetProperty(this.dtmId, PROPERTY_LIST, out this.propertyList);
                    }
                    value = this.propertyList;
                    return value != null ? S_OK : S_FALSE;
                default:
                    return this.GetRemoteProperty(this.dtmId, propID, out value);
            }
        }

        public int Subscribe(string targetID, string propID, ICetEventable target)
        {
            if (target == null)
            {
                return S_FALSE;
            }
            lock (this.subscriptions)
            {
                Dictionary<string, ICetEventable> targets;
                if (!this.subscriptions.TryGetValue(propID, out targets))
                {
                    targets = new Dictionary<string, ICetEventable>();
                    this.subscriptions.Add(propID, targets);
                }
                targets[targetID] = target;
            }
            return S_OK;
        }

        public int Unsubscribe(string targetID, string propID)
        {
            lock (this.subscriptions)
            {
                Dictionary<string, ICetEventable> targets;
                return this.subscriptions.TryGetValue(propID, out targets) && targets.Remove(targetID) ? S_OK : S_FALSE;
            }
        }

        /// <summary>Sends the event to every target subscribed to it; S_FALSE when none is.</summary>
        public int Event(string sourceID, string eventID, string value)
        {
            List<ICetEventable> targets;
            lock (this.subscriptions)
            {
                Dictionary<string, ICetEventable> subscribed;
                if (!this.subscriptions.TryGetValue(eventID, out subscribed) || subscribed.Count == 0)
                {
                    return S_FALSE;
                }
                targets = new List<ICetEventable>(subscribed.Values);
            }
            foreach (ICetEventable target in targets)
            {
                target.OnEvent(eventID, value);
            }
            return S_OK;
        }

        /// <summary>The id of the frame's domain this DTM belongs to; null when the frame gives none.</summary>
        public string GetFdtDomainId()
        {
            string domainId;
            this.GetRemoteProperty(this.dtmId, DOMAIN_ID, out domainId);
            return domainId;
        }

        /// <summary>A property of another domain, asked from the frame; null when it has none.</summary>
        public string GetRemoteInformation(string domainId, string informationId)
        {
            string value;
            this.GetRemoteProperty(domainId, informationId, out value);
            return value;
        }

        private int GetRemoteProperty(string sourceId, string propID, out string value)
        {
            value = null;
            if (this.cetFrame == null)
            {
                return S_FALSE;
            }
            return this.cetFrame.GetProperty(sourceId, propID, out value);
        }

        public override string ExecuteExternalService(string serviceId, string serviceArgs)
        {
            throw new NotSupportedException("The information manager runs no external service ('" + serviceId + "').");
        }

        public override void OnEvent(string eventId, string eventArgs)
        {
            this.Event(this.dtmId, eventId, eventArgs);
        }
    }
}
