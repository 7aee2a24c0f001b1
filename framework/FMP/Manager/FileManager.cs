using System;
using System.Collections.Generic;
using FMP.FileTransfert;
using RENLAVO.ProtMgr.Communication;

namespace FMP.Manager
{
    /// <summary>
    /// Moves whole files with the device through the protocol's file requests: an upload opens
    /// the file for reading and reads it chunk by chunk until the device gives an empty chunk, a
    /// download opens it for writing and writes DataToTransfer chunk by chunk; the file is closed
    /// in every case.
    /// </summary>
    public class FileManager
    {
        /// <summary>The most file bytes one frame carries.</summary>
        public const ushort MaxChunkSize = 200;

        private readonly Protocol protocol;

        public FileManager(Protocol protocol)
        {
            this.protocol = protocol;
        }

        /// <summary>{ true, the file's bytes, null }, or { false, null, the reason }.</summary>
        public object[] Upload(FileTransferArgs args)
        {
            var data = new List<byte>();
            string error = Transfer(args, "r", handle =>
            {
                while (true)
                {
                    object[] read = protocol.ExecuteCommunicationRequest("ReadFile", handle, MaxChunkSize);
                    byte[] chunk = Succeeded(read) ? read[1] as byte[] : null;
                    if (chunk == null)
                    {
                        return "ReadFile failed";
                    }
                    if (chunk.Length == 0)
                    {
                        return null;
                    }
                    data.AddRange(chunk);
                    args.NumberOfByteTransferred = (uint)data.Count;
                }
            });
            return error == null ? new object[] { true, data.ToArray(), null } : new object[] { false, null, error };
        }

        /// <summary>{ true, null }, or { false, the reason }.</summary>
        public object[] Download(FileTransferArgs args)
        {
            if (args?.DataToTransfer == null)
            {
                return new object[] { false, "No data to transfer" };
            }
            string error = Transfer(args, "w", handle =>
            {
                byte[] data = args.DataToTransfer;
                int sent = 0;
                while (sent < data.Length)
                {
                    byte[] chunk = new byte[Math.Min(MaxChunkSize, data.Length - sent)];
                    Array.Copy(data, sent, chunk, 0, chunk.Length);
                    object[] written = protocol.ExecuteCommunicationRequest("WriteFile", handle, chunk);
                    if (!Succeeded(written) || !(written[1] is ushort) || (ushort)written[1] == 0)
                    {
                        return "WriteFile failed";
                    }
                    sent += (ushort)written[1];
                    args.NumberOfByteTransferred = (uint)sent;
                }
                return null;
            });
            return new object[] { error == null, error };
        }

        /// <summary>{ true } when the device deleted the file.</summary>
        public object[] Delete(FileTransferArgs args)
        {
            object[] deleted = args?.FilePath == null ? null : protocol.ExecuteCommunicationRequest("DeleteFile", args.FilePath);
            return new object[] { Succeeded(deleted) };
        }

        private string Transfer(FileTransferArgs args, string mode, Func<byte, string> move)
        {
            if (args?.FilePath == null)
            {
                return "No file path";
            }
            args.NumberOfByteTransferred = 0;
            args.OperationAborted = false;
            object[] opened = protocol.ExecuteCommunicationRequest("OpenFile", args.FilePath, mode);
            if (!Succeeded(opened) || !(opened[1] is byte))
            {
                args.OperationAborted = true;
                return "OpenFile failed: " + args.FilePath;
            }
            byte handle = (byte)opened[1];
            string error = move(handle);
            object[] closed = protocol.ExecuteCommunicationRequest("CloseFile", handle);
            if (error == null && !Succeeded(closed))
            {
                error = "CloseFile failed";
            }
            args.OperationAborted = error != null;
            return error;
        }

        private static bool Succeeded(object[] result)
        {
            return result != null && result.Length > 0 && result[0] is bool && (bool)result[0];
        }
    }
}
