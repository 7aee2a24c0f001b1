/*
 * Contract of the table of help parameter sets keyed by configuration id.
 */
using System.Collections.Generic;

namespace CommonDomain.HelpManager.Descriptors
{
    public interface IHelpConfigurations
    {
        Dictionary<string, IHelpParameters> HelpConfigCollection
        {
            get;
            set;
        }
    }
}
