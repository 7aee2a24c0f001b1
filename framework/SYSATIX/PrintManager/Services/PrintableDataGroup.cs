namespace SYSATIX.PrintManager.Services
{
    /// <summary>The root element of a printable data set, grouping the set's items.</summary>
    public class PrintableDataGroup : PrintableDataElement
    {
        public PrintableDataGroup(string id, string title, PrintableDataSet owner) : base(id, title, owner)
        {
        }
    }
}
