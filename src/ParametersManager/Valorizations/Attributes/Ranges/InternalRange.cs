namespace ParametersManager.Valorizations.Attributes.Ranges
{
    using System.Collections.Generic;

    /// <summary>
    /// The allowed and forbidden lists behind a Range; a default range shares one instance
    /// between attributes until one of them changes it.
    /// </summary>
    public class InternalRange
    {
        public InternalRange()
        {
            this.AllowedValues = new List<IValueRange>();
            this.ForbiddenValues = new List<IValueRange>();
        }

        public List<IValueRange> AllowedValues { get; }

        public List<IValueRange> ForbiddenValues { get; }

        /// <summary>Copies both lists; sets are copied too, since they can be changed.</summary>
        public InternalRange Clone()
        {
            InternalRange copy = new InternalRange();
            lock (this)
            {
                foreach (IValueRange range in this.AllowedValues)
                {
                    copy.AllowedValues.Add(Copy(range));
                }
                foreach (IValueRange range in this.ForbiddenValues)
                {
                    copy.ForbiddenValues.Add(Copy(range));
                }
            }
            return copy;
        }

        private static IValueRange Copy(IValueRange range)
        {
            return range is SetRange set ? new SetRange(set.Values.ToArray()) : range;
        }
    }
}
