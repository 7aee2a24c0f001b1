namespace RENLAVO.SysDev.Architecture
{
    /// <summary>
    /// The system device: the root of the devices tree and the owner of the system services. Its
    /// applicative states are attributes of its extra data parameters model.
    /// </summary>
    public class SystemDeviceBrick : DeviceBrick
    {
        private const string SynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private const string TopologyCreatedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated";
        private const string Synchronized = "YES";

        /// <summary>Whether the DTM is connected to the device and its data are synchronized.</summary>
        public bool IsInSynchroMode
        {
            get { return ExtraDataParametersManager.GetAttribute(SynchronizedPath).AsString() == Synchronized; }
        }

        /// <summary>Whether the topology of the devices has been created.</summary>
        public bool TopologyCreated
        {
            get { return ExtraDataParametersManager.GetAttribute(TopologyCreatedPath).AsBoolean(); }
        }

        /// <summary>The system device is under no other device.</summary>
        protected override DeviceBrick FindParentDevice()
        {
            return null;
        }
    }
}
