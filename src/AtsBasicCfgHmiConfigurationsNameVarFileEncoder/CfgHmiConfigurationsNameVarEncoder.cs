/*
 * Specializes the shared file encoder for this file type, supplying a fixed item count when the
 * base class calls GetNumberOfItemsInTheFile.
 */
namespace AtsBasicCfgHmiConfigurationsNameVarFileEncoder
{
    using System.Collections.Generic;
    using AtsBasicParameterFileEncoders;
    using ParametersManager.Valorizations.Files;

    /// <summary>
    ///     CfgHmiConfigurationsNameVar file encoder
    /// </summary>
    public class CfgHmiConfigurationsNameVarEncoder : AtsBasicFileEncoder
    {
        #region Methods

        /// <inheritdoc />
        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // The list is ignored, so the count stays 4 whether it is empty, null or longer.
            return 4;
        }

        #endregion
    }
}
