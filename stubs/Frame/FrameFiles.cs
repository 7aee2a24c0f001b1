// Part of the stand-in for the FDT frame program: what the frame keeps for a DTM in its project, a
// DTM's property bag (the properties the DTM saves, kept in a file of the frame's own) and the
// COM stream the frame hands to the DTM's Import and Export (over a file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Jigfdt.COMInterop;

namespace Frame
{
    /// <summary>A DTM's property bag, read from and written to a file: &lt;PropertyBag&gt;&lt;Property name=".."&gt;text&lt;/Property&gt;.</summary>
    public class FilePropertyBag : UCOMIPropertyBag
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public void Read(string propertyName, out object value, UCOMIErrorLog errorLog) => properties.TryGetValue(propertyName, out value);

        public void Write(string propertyName, ref object value) => properties[propertyName] = value;

        public void SaveTo(string file)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("PropertyBag");
            document.AppendChild(root);
            foreach (KeyValuePair<string, object> property in properties)
            {
                XmlElement element = document.CreateElement("Property");
                element.SetAttribute("name", property.Key);
                element.InnerText = Convert.ToString(property.Value);
                root.AppendChild(element);
            }
            document.Save(file);
        }

        public static FilePropertyBag LoadFrom(string file)
        {
            XmlDocument document = new XmlDocument();
            document.Load(file);
            FilePropertyBag bag = new FilePropertyBag();
            foreach (XmlElement element in document.DocumentElement.SelectNodes("Property"))
            {
                bag.properties[element.GetAttribute("name")] = element.InnerText;
            }
            return bag;
        }
    }

    /// <summary>The COM stream over a file that the frame gives to Import (to read) and Export (to write).</summary>
    public class FileComStream : UCOMIStream, IDisposable
    {
        private readonly FileStream file;

        public FileComStream(string path, bool write)
        {
            file = write ? new FileStream(path, FileMode.Create, FileAccess.ReadWrite) : new FileStream(path, FileMode.Open, FileAccess.Read);
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = file.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, read);
            }
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            file.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long position = file.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, position);
            }
        }

        public void SetSize(long libNewSize) => file.SetLength(libNewSize);

        public void CopyTo(UCOMIStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) => throw new NotSupportedException();

        public void Commit(int grfCommitFlags) => file.Flush();

        public void Revert() => throw new NotSupportedException();

        public void LockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();

        public void UnlockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG { cbSize = file.Length, type = 2 };
        }

        public void Clone(out UCOMIStream ppstm) => throw new NotSupportedException();

        public void Dispose() => file.Dispose();
    }
}
