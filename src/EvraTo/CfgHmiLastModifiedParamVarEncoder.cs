/*
 * Specializes the base file encoder so its reported item count is fixed, not derived from content.
 */
namespace EvraTo
{
    using DalteVexParameterFileEncoders;
    using ParametersManager.Valorizations.Files;
    using System.Collections.Generic;

    public class CfgHmiLastModifiedParamVarEncoder : DalteVexFileEncoder
    {
        /// <summary>
        /// The list is never read, so null, empty or any-length input all yield 2.
        /// </summary>
        protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
        {
            // Valore fisso a 2
            return 2;
        }
    }
}
