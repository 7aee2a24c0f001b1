/*
 * Specializes the shared ATS48Plus file encoder solely by reporting a fixed item count; everything
 * else is inherited from the base class.
 */
using System.Collections.Generic;
using ATS48PlusParameterFileEncoders;
using ParametersManager.Valorizations.Files;

namespace CfgHmiConfigurationsNameVarFileEncoder
{
    public class CfgHmiConfigurationsNameVarEncoder : ATS48PlusFileEncoder
    {
        #region Protected methods
        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // The list is never read, so the count stays 4 even for empty or null input.
            return 4;
        }
        #endregion

        #region Constructors
        public CfgHmiConfigurationsNameVarEncoder()
        {
        }
        #endregion
    }
}
