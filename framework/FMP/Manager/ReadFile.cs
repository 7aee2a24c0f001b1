using ArchitectureLayer.Architecture;
using FMP.FileTransfert;
using RENLAVO.DTSProtocol;

namespace FMP.Manager
{
    /// <summary>
    /// Reads the next bytes of an open file (handle, then the most bytes wanted). Answers
    /// { true, the bytes read } (none at the end of the file) or { false, null }.
    /// </summary>
    public class ReadFile : FileRequest
    {
        public ReadFile(IKernel kernel, DTSProtocol ownerProtocol, FileManager fileManager)
            : base(FileManagerRequest.ReadFile, kernel, ownerProtocol, fileManager)
        {
        }

        protected override byte[] EncodeFields(object[] arguments)
        {
            byte[] handle = Handle(arguments);
            if (handle == null || arguments.Length < 2)
            {
                return null;
            }
            ushort count = System.Convert.ToUInt16(arguments[1]);
            return new[] { handle[0], (byte)(count >> 8), (byte)count };
        }

        protected override object[] DecodeFields(byte[] data)
        {
            return new object[] { true, data };
        }
    }
}
