namespace CommonDtmShared.ImportExport
{
    /// <summary>
    /// One parameter row read from an import sheet: the id and value given, the parameter's label
    /// and value in the project, and why the row was refused, if it was.
    /// </summary>
    public class ImportData
    {
        public string ImportParamId { get; set; }

        public string ImportValue { get; set; }

        public string LongLabel { get; set; }

        public string ParameterValue { get; set; }

        public bool InValidEntry { get; set; }

        public bool IsInRagne { get; set; }

        public bool IsDuplicate { get; set; }

        public string Remark { get; set; }
    }
}
