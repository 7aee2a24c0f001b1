namespace SYSATIX.PrintManager.Services
{
    /// <summary>A set of printable items (e.g. the parameters of one screen) under one root group.</summary>
    public class PrintableDataSet
    {
        public bool IsEnabled { get; set; } = true;

        public PrintableDataGroup RootPrintableDataElement { get; set; }

        /// <summary>Whether the set has at least one item to print.</summary>
        public bool HasPrintableDatas => RootPrintableDataElement != null && RootPrintableDataElement.Childs.Count > 0;
    }
}
