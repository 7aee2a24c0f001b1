using System;

namespace ArchitectureLayer.Architecture.Attributes
{
    /// <summary>
    /// Marks a brick field that holds a port the brick provides. The kernel reads the field after
    /// Loading and hands its value to the bricks that consume a port of this id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ProvidedPortAttribute : Attribute
    {
        public ProvidedPortAttribute(string portId)
        {
            PortId = portId;
        }

        public string PortId { get; private set; }
    }
}
