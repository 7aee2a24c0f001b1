namespace ParametersManager.Valorizations
{
    using System.Collections.Generic;

    /// <summary>
    /// Base of every model element: keeps its id, its parent and its children by "KIND#id" key.
    /// </summary>
    public abstract class Element : IElement
    {
        public const char PathSeparator = '|';
        public const char KindSeparator = '#';

        private readonly Dictionary<string, IElement> children = new Dictionary<string, IElement>();
        private readonly List<IElement> orderedChildren = new List<IElement>();

        protected Element(string id)
        {
            this.Id = id;
        }

        public string Id { get; }

        public IElement Parent { get; internal set; }

        /// <summary>The kind written before '#' in paths: MDL, CFG, GRP, PRM, ATB or PPT.</summary>
        public abstract string Kind { get; }

        public string Key => this.Kind + KindSeparator + this.Id;

        public string Path => this.Parent == null ? this.Key : this.Parent.Path + PathSeparator + this.Key;

        public virtual string PMId => this.Parent?.PMId;

        protected IList<IElement> Children => this.orderedChildren;

        /// <summary>This element and every element below it.</summary>
        internal IEnumerable<IElement> SelfAndDescendants()
        {
            List<IElement> all = new List<IElement> { this };
            for (int index = 0; index < all.Count; index++)
            {
                if (all[index] is Element element)
                {
                    lock (element.children)
                    {
                        all.AddRange(element.orderedChildren);
                    }
                }
            }
            return all;
        }

        public virtual IElement GetChild(string childKey)
        {
            IElement child;
            lock (this.children)
            {
                this.children.TryGetValue(childKey ?? string.Empty, out child);
            }
            return child;
        }

        /// <summary>Adds a child, replacing one that has the same key.</summary>
        internal void AddChild(Element child)
        {
            lock (this.children)
            {
                if (this.children.TryGetValue(child.Key, out IElement old))
                {
                    this.orderedChildren.Remove(old);
                }
                this.children[child.Key] = child;
                this.orderedChildren.Add(child);
            }
            child.Parent = this;
        }

        internal bool RemoveChild(IElement child)
        {
            lock (this.children)
            {
                this.orderedChildren.Remove(child);
                return child is Element e && this.children.Remove(e.Key);
            }
        }

        protected IEnumerable<T> ChildrenOf<T>() where T : class
        {
            List<T> result = new List<T>();
            lock (this.children)
            {
                foreach (IElement child in this.orderedChildren)
                {
                    if (child is T typed)
                    {
                        result.Add(typed);
                    }
                }
            }
            return result;
        }

        public override string ToString()
        {
            return this.Path;
        }
    }
}
