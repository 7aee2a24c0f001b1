namespace ParametersManager.Operations
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Names an operation by its name and the data type ids of its arguments.
    /// </summary>
    public sealed class OperationSignature
    {
        public OperationSignature(string name, params string[] argumentTypeIds)
        {
            this.Name = name;
            this.ArgumentTypeIds = argumentTypeIds ?? new string[0];
        }

        public string Name { get; }

        public IList<string> ArgumentTypeIds { get; }

        public override bool Equals(object obj)
        {
            return obj is OperationSignature other && other.Name == this.Name && other.ArgumentTypeIds.SequenceEqual(this.ArgumentTypeIds);
        }

        public override int GetHashCode()
        {
            return this.ArgumentTypeIds.Aggregate(this.Name?.GetHashCode() ?? 0, (hash, id) => hash * 31 + (id?.GetHashCode() ?? 0));
        }

        public override string ToString()
        {
            return this.Name + "(" + string.Join(",", this.ArgumentTypeIds) + ")";
        }
    }
}
