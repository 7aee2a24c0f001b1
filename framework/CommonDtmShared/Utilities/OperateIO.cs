namespace CommonDtmShared.Utilities
{
    /// <summary>
    /// An input or output parameter of the Operate view: its id and its path in the model.
    /// </summary>
    public class OperateIO
    {
        public OperateIO(string id, string path)
        {
            ID = id;
            Path = path;
        }

        public string ID { get; set; }

        public string Path { get; set; }
    }
}
