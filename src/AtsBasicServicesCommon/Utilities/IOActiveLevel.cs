/*
 * Pairs an input or output ID with its active level and a short address. All three values can be
 * changed after construction through the properties.
 */
namespace AtsBasicServicesCommon.Utilities
{
    /// <summary>
    /// Holds the Id and the active level for every Input/Output.
    /// </summary>
    public class IOActiveLevel
    {
        /// <summary>
        /// The address is not set here and stays 0 until Address is assigned.
        /// </summary>
        public IOActiveLevel(string newid, bool newActiveLevel)
        {
            _id = newid;
            _activeLevel = newActiveLevel;
        }

        private string _id;
        private short _mbAddress;
        private bool _activeLevel;

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public short Address
        {
            get { return _mbAddress; }
            set { _mbAddress = value; }
        }

        public bool ActiveLevel
        {
            get { return _activeLevel; }
            set { _activeLevel = value; }
        }
    }
}
