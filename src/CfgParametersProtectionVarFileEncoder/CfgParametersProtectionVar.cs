namespace CfgParametersProtectionVarFileEncoder {
	public class CfgParametersProtectionVar {
		// ReSharper disable once InconsistentNaming
		public enum CfgParametersProtectionVarBytePosition {
			/// <summary>
			/// LAC starts at byte 0 and is one byte long, matching its size entry below.
			/// </summary>
			LAC          = 0
		}

		// ReSharper disable once InconsistentNaming
		public enum CfgParametersProtectionVarByteSize {
			LAC          = 1
		}
	}
}
