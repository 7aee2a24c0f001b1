namespace CommonFmkMessages
{
	/// <summary>
	/// Liste des messages de paramétrage du signaux supportant la proprité parameter_
	/// </summary>
	public static class ParameterSelectionMessages
	{
		/// <summary>
		/// Each value equals its constant's name, so renaming a constant must keep the string both
		/// sides compare against.
		/// </summary>
		public const string GetColumnList = "GetColumnList";
		public const string SupporteParameters = "SupporteParameters";
		public const string CurrentParameters = "CurrentParameters";
		public const string GetParameterByAddress = "GetParameterByAddress";
		public const string AddOrRemoveParameters = "AddOrRemoveParameters";
		public const string IsDeviceParameter = "IsDeviceParameter";
	}
}
