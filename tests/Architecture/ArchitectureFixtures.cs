using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;

namespace Dtm.Tests.Architecture
{
    /// <summary>A brick that records the kernel's calls, in order, into a shared log.</summary>
    public abstract class RecordingBrick : Brick, IServiceOwner
    {
        public static readonly List<string> Log = new List<string>();
        public XmlDocument Definition;
        public XmlElement Context;
        public XmlElement Data;

        private void Record(string call) { lock (Log) { Log.Add(Id + "." + call); } }
        protected override void Loading(XmlDocument architectureElementConfiguration) { Definition = architectureElementConfiguration; Record("Loading"); }
        protected override void OnLoadContext(XmlElement elementContext) { Context = elementContext; Record("OnLoadContext"); }
        protected override void Initializing() => Record("Initializing");
        protected override void LoadingData(XmlElement dataElement) { Data = dataElement; Record("LoadingData"); }
        protected override void Saving(XmlElement savedDataElement) { savedDataElement.InnerText = Id + "-data"; }
        protected override void Releasing() => Record("Releasing");
        protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort) => Record("PortInitialized:" + consumedPortId);
        protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort) => Record("PortReleasing:" + consumedPortId);
        protected override void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations) => Record("DomainInformationsListChanged");
        protected override void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList) => Record("RemoteDomainAdded");
        protected override void RemoteDomainRemoved(string removedRemoteDomainId) => Record("RemoteDomainRemoved");
        public override void BeforeRelease() => Record("BeforeRelease");
        public override void Start() => Record("Start");
        public override void Stop() => Record("Stop");
    }

    public interface ICounterPort : IFunctionalPort
    {
        int Next();
    }

    public class CounterPort : FunctionalPort, ICounterPort
    {
        private int count;
        public CounterPort(IArchitectureElement owner) : base(owner) { }
        public int Next() => ++count;
        protected override void DoRelease() => RecordingBrick.Log.Add("CounterPort.DoRelease");
    }

    public class ProviderBrick : RecordingBrick
    {
        [ProvidedPort("Counter")]
        public ICounterPort counterPort;

        protected override void Loading(XmlDocument architectureElementConfiguration)
        {
            counterPort = new CounterPort(this);
            base.Loading(architectureElementConfiguration);
        }
    }

    public class ConsumerBrick : RecordingBrick
    {
        [ConsumedPort("Counter", InitializationRequired.Required)]
        public ICounterPort counter;

        public int FirstCount;

        protected override void Initializing()
        {
            FirstCount = counter.Next();
            base.Initializing();
        }
    }

    public class LoopLauncher : IAsynchronousServiceLauncher
    {
        public readonly ManualResetEvent Finished = new ManualResetEvent(false);
        public string ServiceId;
        public IServiceOwner Owner;
        public object[] Result;

        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner serviceOwner, object[] result)
        {
            ServiceId = serviceId;
            Owner = serviceOwner;
            Result = result;
            Finished.Set();
        }
    }

    internal static class Modules
    {
        public static ArchitectureKernel Load(string xml)
        {
            ArchitectureKernel kernel = new ArchitectureKernel("DOM", ".", null);
            XmlDocument configuration = new XmlDocument();
            configuration.LoadXml(xml);
            kernel.LoadModules(configuration);
            return kernel;
        }
    }
}

namespace Dtm.Tests.Architecture.SampleServices
{
    /// <summary>Answers its arguments joined, prefixed by its owner's id.</summary>
    [DefaultService(true)]
    public class JoinService : SynchronousService
    {
        public JoinService(IServiceOwner owner) : base("Join", owner) { }
        protected override object[] DoExecute(params object[] arguments) => new object[] { ServiceOwner.Id + ":" + string.Join(",", arguments) };
    }

    /// <summary>Registered only when the configuration names it.</summary>
    [DefaultService(false)]
    public class OptInService : SynchronousService
    {
        public OptInService(IServiceOwner owner) : base("OptIn", owner) { }
        protected override object[] DoExecute(params object[] arguments) => new object[] { true };
    }

    /// <summary>Counts its steps and stops itself after the number it is started with.</summary>
    [DefaultService(true)]
    public class CountingLoop : AsynchronousServiceLoop
    {
        private int steps;
        private int limit;
        private object[] arguments;
        public CountingLoop(IServiceOwner owner) : base("Counting", owner) { }

        public override bool BeforeRun(params object[] arguments)
        {
            this.arguments = arguments;
            steps = 0;
            limit = (int)arguments[0];
            ChangeWaitTime(1);
            return limit >= 0;
        }

        protected override void DoOneStep()
        {
            if (arguments.Length > 1)
            {
                throw (Exception)arguments[1];
            }
            if (++steps == limit)
            {
                Stop();
            }
        }

        public override object[] AfterRun(bool interupted, params object[] arguments) => new object[] { steps, interupted };
    }
}
