using System;

namespace ArchitectureLayer.Architecture.Attributes
{
    /// <summary>
    /// Marks a brick field the kernel fills, before Initializing, with the port provided under
    /// this id by the brick the modules configuration binds it to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ConsumedPortAttribute : Attribute
    {
        public ConsumedPortAttribute(string portId, InitializationRequired initializationRequired)
        {
            PortId = portId;
            InitializationRequired = initializationRequired;
        }

        public string PortId { get; private set; }

        public InitializationRequired InitializationRequired { get; private set; }
    }
}
