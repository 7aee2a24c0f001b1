using System.Collections.Generic;

namespace SYSATIX.PrintManager.Services
{
    /// <summary>The printable data sets offered for one printing.</summary>
    public class PrintableDataSetContext
    {
        public IList<PrintableDataSet> RootPrintableDataSetList { get; } = new List<PrintableDataSet>();
    }
}
