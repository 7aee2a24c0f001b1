namespace CommonDtmShared
{
    /// <summary>
    /// The state of an import to the device, shared between the transfer thread and the status
    /// dialog that waits on it: the dialog closes once ImportCompleted is set, showing Status.
    /// </summary>
    public class ImportStatusData
    {
        public string Status { get; set; }

        private volatile bool importCompleted;

        public bool ImportCompleted
        {
            get { return importCompleted; }
            set { importCompleted = value; }
        }
    }
}
