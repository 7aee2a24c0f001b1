namespace CommonDtmShared.Utilities
{
    /// <summary>
    /// The active level of an input or output: the parameter that holds it, its Modbus address
    /// (0 until read from the model) and the level last read.
    /// </summary>
    public class IOActiveLevel
    {
        public IOActiveLevel(string id, bool activeLevel)
        {
            ID = id;
            ActiveLevel = activeLevel;
        }

        public string ID { get; set; }

        public short Address { get; set; }

        public bool ActiveLevel { get; set; }
    }
}
