namespace SYSATIX.PrintManager.Services
{
    /// <summary>Holds the printing context the print manager screen shows.</summary>
    public class PrintableDataSetContextManager
    {
        /// <summary>The context in use; null when nothing is offered for printing.</summary>
        public PrintableDataSetContext ActivatedContext { get; set; }
    }
}
