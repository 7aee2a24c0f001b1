/*
 * Plain data for a file API: a directory-search result that pairs an entry name with its integer
 * attributes, and seek origin codes 0, 1 and 2.
 */
namespace FMP
{

    public struct FS_Find_Data
    {
        public string strName;
        public Entry_Info info;
    }

    public enum SeekOrigin
    {
        FS_SEEK_SET = 0,
        FS_SEEK_CUR = 1,
        FS_SEEK_END = 2
    }

    public struct Entry_Info
    {
        public int Attrib;
        public int Size;
        public int DateTimeCreate;
        public int DateAccess;
        public int DateTimeWr;
        public int BlkCnt;
        public int BlckSize;
    }
}
