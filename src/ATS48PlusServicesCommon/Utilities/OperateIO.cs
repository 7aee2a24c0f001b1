/*
 * A plain mutable pair of an id string and a path string, set by the constructor and changeable
 * through ID and Path. Neither value is checked, so nulls are kept.
 */
namespace ATS48PlusServicesCommon.Utilities
{
    public class OperateIO
    {
        #region members
        private string _id;
        private string _path;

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

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        #endregion

        #region constructors
        public OperateIO(string newid, string newPath)
        {
            _id = newid;
            _path = newPath;
        }

        #endregion
    }
}
