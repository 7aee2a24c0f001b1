using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using FMP.FileTransfert;
using RENLAVO.DTSProtocol;

namespace FMP.Manager
{
    /// <summary>
    /// Writes bytes at the end of an open file (handle, then the bytes). Answers { true, the
    /// number of bytes the device wrote } or { false, null }.
    /// </summary>
    [WriteOperation]
    public class WriteFile : FileRequest
    {
        public WriteFile(IKernel kernel, DTSProtocol ownerProtocol, FileManager fileManager)
            : base(FileManagerRequest.WriteFile, kernel, ownerProtocol, fileManager)
        {
        }

        protected override byte[] EncodeFields(object[] arguments)
        {
            byte[] handle = Handle(arguments);
            byte[] chunk = arguments.Length > 1 ? arguments[1] as byte[] : null;
            if (handle == null || chunk == null || chunk.Length > FileManager.MaxChunkSize)
            {
                return null;
            }
            byte[] fields = new byte[1 + chunk.Length];
            fields[0] = handle[0];
            chunk.CopyTo(fields, 1);
            return fields;
        }

        protected override object[] DecodeFields(byte[] data)
        {
            return data.Length == 2 ? new object[] { true, (ushort)((data[0] << 8) | data[1]) } : new object[] { false, null };
        }
    }
}
