/*
 * Table of help parameter sets keyed by configuration id; the constructor creates it empty, and
 * HelpAccessor adds one set per model configuration.
 */
using System.Collections.Generic;
using ParametersManager.Valorizations.Configurations;


namespace CommonDomain.HelpManager.Descriptors
{
    public class HelpConfigurations : IHelpConfigurations
    {

        #region IHelperConfigurations Members
        public HelpConfigurations()
        {
            HelpConfigCollection = new Dictionary<string, IHelpParameters>();
        }

        public Dictionary<string, IHelpParameters> HelpConfigCollection
        {
            get;
            set;
        }
        
        #endregion
    }
}
