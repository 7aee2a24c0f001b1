/*
 * Overrides only the item count of the shared file encoder, fixing it for this file type.
 */
using System.Collections.Generic;

using AtsOptimumParameterFileEncoders;


namespace AtsOptimumCfgHmiConfigurationsNameVarFileEncoder
{
	public class CfgHmiConfigurationsNameVarEncoder : AtsOptimumFileEncoder
	{
		protected override ushort GetNumberOfItemsInTheFile(IList<ParametersManager.Valorizations.Files.FileContentElement> fileContentElements)
		{
			// The list is never read, so empty or null input still yields four.
			return 4;
		}
	}
}
