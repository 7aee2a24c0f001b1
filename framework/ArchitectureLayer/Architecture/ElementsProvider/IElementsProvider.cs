using System.Collections.Generic;

namespace ArchitectureLayer.Architecture.ElementsProvider
{
    /// <summary>
    /// The kernel's registry of elements: the bricks it loaded, under their full id, and the shared
    /// objects that services register under a name of their own.
    /// </summary>
    public interface IElementsProvider
    {
        /// <summary>The element registered under id, or null when there is none.</summary>
        object GetElement(string id);

        /// <summary>The element registered under id if it is a T, else null.</summary>
        T GetElement<T>(string id) where T : class;

        /// <summary>Every registered element that is a T, in registration order (never null).</summary>
        IList<T> GetElements<T>() where T : class;

        bool ContainsElement(string id);

        /// <summary>Registers element under id; an id already taken throws ArgumentException.</summary>
        void RegisterElement(string id, object element);

        /// <summary>Removes the element registered under id; returns false when there was none.</summary>
        bool UnregisterElement(string id);
    }
}
