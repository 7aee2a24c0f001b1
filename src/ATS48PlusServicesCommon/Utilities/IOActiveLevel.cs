/*
 * A plain mutable holder that pairs an I/O id with an active-level flag and an address. It checks
 * no values.
 */
namespace ATS48PlusServicesCommon.Utilities
{
    /// <summary>
    /// class defining association between an I/O and it's ActiveLevel
    /// this class is for HMI Logic Inputs and Logic Outputs
    /// </summary>
    public class IOActiveLevel
    {
        #region members
        private string _id;
        private short _mbAddress;
        private bool _activeLevel;
        #endregion

        #region properties and indexers
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public short Address
        {
            get
            {
                return _mbAddress;
            }
            set
            {
                _mbAddress = value;
            }
        }

        public bool ActiveLevel
        {
            get
            {
                return _activeLevel;
            }
            set
            {
                _activeLevel = value;
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Sets only the id and the level. Address stays 0 until assigned, and a null id is stored
        /// as given.
        /// </summary>
        public IOActiveLevel(string newid, bool newActiveLevel)
        {
            _id = newid;
            _activeLevel = newActiveLevel;
        }
        #endregion
    }
}
