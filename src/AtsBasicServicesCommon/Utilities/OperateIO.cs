/*
 * Holds an ID and a path string as a plain mutable pair; neither value is checked.
 */
namespace AtsBasicServicesCommon.Utilities
{
    public class OperateIO
    {
        /// <summary>
        /// Null or empty arguments are stored unchanged.
        /// </summary>
        public OperateIO(string newid, string newPath)
        {
            _id = newid;
            _path = newPath;
        }

        private string _id;
        private string _path;

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }
    }
}
