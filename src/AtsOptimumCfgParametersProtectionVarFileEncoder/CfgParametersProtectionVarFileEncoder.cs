/*
 * Defines a one-field byte layout, LAC at offset 0 spanning 1 byte, and passes it as the position
 * and size enums to a generic parameter-based encoder that this subclass fixes at one item.
 */
using System.Collections.Generic;

using AtsOptimumVariableFileEncoder;
using ParametersManager.Valorizations.Files;

namespace AtsOptimumCfgParametersProtectionVarFileEncoder
{
	#region variable positions definitions

	public class CfgParametersProtectionVar
	{
		public enum CfgParametersProtectionVarBytePosition : int
		{
			LAC = 0,
		}

		public enum CfgParametersProtectionVarByteSize : int
		{
			LAC = 1,
		}
	}

	#endregion

	public class CfgParametersProtectionVarFileEncoder : ParameterBasedVarFilesEncoder<CfgParametersProtectionVar.CfgParametersProtectionVarBytePosition, CfgParametersProtectionVar.CfgParametersProtectionVarByteSize>
	{
		#region number of elements

		private const ushort NumberOfItemsInFile = 1; // the structure has no "actual" number of elements array, so this file has 1 element

		/// <summary>
		/// The count ignores fileContentElements, so it stays 1 whether the list is null, empty or
		/// long.
		/// </summary>
		protected override ushort GetNumberOfItemsInTheFile(IList<FileContentElement> fileContentElements)
		{
			return NumberOfItemsInFile;
		}

		#endregion
	}
}
