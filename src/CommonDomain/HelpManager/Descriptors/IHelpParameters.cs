/*
 * Contract of one configuration's help entries, keyed by parameter id or custom key.
 */
using System.Collections.Generic;

namespace CommonDomain.HelpManager.Descriptors
{
    public interface IHelpParameters
    {
        #region Members
        Dictionary<string, IHelpAttributes> HelpParamterCollection
        {
            get;
            set;
        }
        #endregion
    }
}
