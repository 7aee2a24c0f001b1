/*
 * Dispatches topology-update notifications to two overridable hooks. DoExecute reads the
 * notification kind from the first argument. For the before and after kinds it passes the two
 * device dictionaries from the next two arguments to BeforeTopologyUpdate or AfterTopologyUpdate.
 * Both hooks do nothing here, so derived services supply any behaviour, and every path returns an
 * empty array.
 */
namespace RENLAVO.SysDev.System
{
    using global::System.Collections.Generic;

    using ArchitectureLayer.Services;

    public class TopologyService : SynchronousService
    {
        public const string SERVICE_ID = "TopologyService";

        public TopologyService(IServiceOwner serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            TopologyServiceType serviceType = TopologyServiceType.None;

            // arguments must hold at least one element. A first argument of another type leaves
            // serviceType as None, which falls to default and does nothing.
            if (typeof(TopologyServiceType).IsInstanceOfType(arguments[0]))
            {
                serviceType = (TopologyServiceType)arguments[0];
            }

            switch (serviceType)
            {
                case TopologyServiceType.BeforeTopologyUpdate:
                    {
                        // arguments[1] and arguments[2] are read with 'as', so a value of another
                        // type reaches the hook as null.
                        var devicesToBeUnloaded = arguments[1] as Dictionary<string, string>;
                        var devicesToBeLoaded = arguments[2] as Dictionary<string, string>;
                        this.BeforeTopologyUpdate(devicesToBeUnloaded, devicesToBeLoaded);
                        return new object[0];
                    }
                case TopologyServiceType.AfterTopologyUpdate:
                    {
                        var unloadedDevices = arguments[1] as Dictionary<string, string>;
                        var loadedDevices = arguments[2] as Dictionary<string, string>;
                        this.AfterTopologyUpdate(unloadedDevices, loadedDevices);
                        return new object[0];
                    }
                default:
                    {
                        return new object[0];
                    }
            }
        }

        /// <summary>
        /// Overrides receive the dictionaries exactly as passed, possibly null.
        /// </summary>
        protected virtual void BeforeTopologyUpdate(Dictionary<string, string> devicesToBeUnloaded,
                                                           Dictionary<string, string> devicesToBeLoaded)
        {
        }

        protected virtual void AfterTopologyUpdate(Dictionary<string, string> unloadedDevices,
                                                                       Dictionary<string, string> loadedDevices)
        {
        }
    }
}
