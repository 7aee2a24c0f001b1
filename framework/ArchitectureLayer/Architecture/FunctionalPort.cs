using System;

namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// Base of the ports a brick publishes through a [ProvidedPort] field. The kernel releases the
    /// port when its owner is released.
    /// </summary>
    public abstract class FunctionalPort : IFunctionalPort
    {
        protected FunctionalPort(IArchitectureElement portOwner)
        {
            if (portOwner == null)
            {
                throw new ArgumentNullException("portOwner");
            }
            PortOwner = portOwner;
        }

        public IArchitectureElement PortOwner { get; private set; }

        /// <summary>The id of the brick that provides the port.</summary>
        public string BrickId
        {
            get { return PortOwner.Id; }
        }

        public bool Released { get; private set; }

        /// <summary>Runs DoRelease once; later calls do nothing.</summary>
        public void Release()
        {
            if (!Released)
            {
                Released = true;
                DoRelease();
            }
        }

        /// <summary>Drops what the port holds (subscribers, references to the brick).</summary>
        protected abstract void DoRelease();
    }
}
