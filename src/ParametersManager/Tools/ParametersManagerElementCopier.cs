namespace ParametersManager.Tools
{
    using System.Collections.Generic;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Groups;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Copies attribute values from parameters to parameters, along a list of (source attribute,
    /// target attribute) ids: e.g. a factory value into the value for a factory setting.
    /// </summary>
    public class ParametersManagerElementCopier
    {
        private readonly List<KeyValuePair<string, string>> attributesToCopy = new List<KeyValuePair<string, string>>();

        /// <summary>Parameters of this group are left out of CopyConfiguration; Reset clears it.</summary>
        public IGroup groupToExclude;

        /// <summary>Forgets every attribute pair added so far.</summary>
        public void Reset()
        {
            this.attributesToCopy.Clear();
            this.groupToExclude = null;
        }

        public void AddAttributeToCopy(string sourceAttributeId, string targetAttributeId)
        {
            this.attributesToCopy.Add(new KeyValuePair<string, string>(sourceAttributeId, targetAttributeId));
        }

        public void CopyParameter(IParameter source, IParameter target)
        {
            this.CopyParameter(source, target, false);
        }

        /// <summary>Copies each pair whose source attribute the source parameter has; persist makes the copy the persisted value.</summary>
        public void CopyParameter(IParameter source, IParameter target, bool persist)
        {
            if (source == null || target == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> pair in this.attributesToCopy)
            {
                if (source.HasAttribute(pair.Key))
                {
                    string value = source.GetAttributeValue(pair.Key);
                    if (value != null)
                    {
                        target.SetAttributeValue(pair.Value, value, persist);
                    }
                }
            }
        }

        public void CopyConfiguration(IConfiguration source, IConfiguration target)
        {
            this.CopyConfiguration(source, target, false);
        }

        /// <summary>Copies every parameter of the source onto the target's parameter of the same id.</summary>
        public void CopyConfiguration(IConfiguration source, IConfiguration target, bool persist)
        {
            if (source == null || target == null)
            {
                return;
            }
            foreach (IParameter parameter in source.GetParameters())
            {
                if (this.groupToExclude?.GetParameter(parameter.Id) != null)
                {
                    continue;
                }
                this.CopyParameter(parameter, target.GetParameter(parameter.Id), persist);
            }
        }
    }
}
