namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// A port a brick provides to the bricks that consume it under the port's name.
    /// </summary>
    public interface IFunctionalPort
    {
        /// <summary>The element that created the port and answers its calls.</summary>
        IArchitectureElement PortOwner { get; }

        /// <summary>True once Release ran; the port must not be used any more.</summary>
        bool Released { get; }

        void Release();
    }
}
