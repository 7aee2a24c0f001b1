using System;
using System.Collections.Generic;
using System.Linq;

namespace ArchitectureLayer.Architecture.ElementsProvider
{
    /// <summary>
    /// The kernel's elements provider: elements by id, in registration order, safe to use from
    /// the services' threads.
    /// </summary>
    public class ElementsRegistry : IElementsProvider
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, object> elements = new Dictionary<string, object>();
        private readonly List<string> order = new List<string>();

        public object GetElement(string id)
        {
            lock (sync)
            {
                object element;
                return id != null && elements.TryGetValue(id, out element) ? element : null;
            }
        }

        public T GetElement<T>(string id) where T : class
        {
            return GetElement(id) as T;
        }

        public IList<T> GetElements<T>() where T : class
        {
            lock (sync)
            {
                return order.Select(id => elements[id]).OfType<T>().ToList();
            }
        }

        public bool ContainsElement(string id)
        {
            lock (sync)
            {
                return id != null && elements.ContainsKey(id);
            }
        }

        public void RegisterElement(string id, object element)
        {
            if (id == null || element == null)
            {
                throw new ArgumentNullException(id == null ? "id" : "element");
            }
            lock (sync)
            {
                if (elements.ContainsKey(id))
                {
                    throw new ArgumentException("An element is already registered under the id '" + id + "'.", "id");
                }
                elements.Add(id, element);
                order.Add(id);
            }
        }

        public bool UnregisterElement(string id)
        {
            lock (sync)
            {
                order.Remove(id);
                return id != null && elements.Remove(id);
            }
        }
    }
}
