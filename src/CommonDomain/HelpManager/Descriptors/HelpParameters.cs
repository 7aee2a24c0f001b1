/*
 * Help entries of one configuration, keyed by parameter id or custom help key; created empty in
 * the constructor and filled by HelpAccessor.
 */
using System.Collections.Generic;

namespace CommonDomain.HelpManager.Descriptors
{
    public class HelpParameters : IHelpParameters
    {
        #region IHelpParameters Members
        public HelpParameters()
        {
            HelpParamterCollection = new Dictionary<string, IHelpAttributes>();
        }

        public Dictionary<string, IHelpAttributes> HelpParamterCollection
        {
            get;
            set;
        }
        
        #endregion
    }
}
