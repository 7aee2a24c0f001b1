/*
 * Specializes the parameter-based var file encoder with the protection var layout enums, whose
 * only entry LAC sits at byte 0 with size 1, and reports a fixed item count.
 */
using System.Collections.Generic;
using ParametersManager.Valorizations.Files;
using static CfgParametersProtectionVarFileEncoder.CfgParametersProtectionVar;
using Ats48PlusVariableFileEncoder;

namespace CfgParametersProtectionVarFileEncoder {
	public class CfgParametersProtectionVarFileEncoder : ParameterBasedVarFilesEncoder<CfgParametersProtectionVar.CfgParametersProtectionVarBytePosition, CfgParametersProtectionVar.CfgParametersProtectionVarByteSize> {
		private const ushort NumberOfItemsInFile = 1;
		/// <summary>
		/// Returns 1 whatever the list holds, empty or null included, because the argument is never
		/// read.
		/// </summary>
		protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements) => NumberOfItemsInFile;
	}
}
