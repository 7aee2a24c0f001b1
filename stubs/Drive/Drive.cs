// Stand-in for a motor drive on Modbus TCP (a device, which is not rebuilt; README, "The drive
// stand-in"). It serves on 127.0.0.1 at the port given the requests the DTM sends: Modbus register
// reads and writes (function codes 0x03, 0x06, 0x10), the device identification (0x2B / 0x0E) and
// the DTS frames (function code 0x64: session, parameters by their Modbus address, objects, file
// transfers), from a register table, an object table and a file store of its own, filled from the
// drive configuration file given on its command line.
//   Drive.exe PORT CONFIG.xml      (PORT 0 takes a free port; the first line written is "LISTENING <port>")
// CONFIG.xml: <Drive>
//   <Register address="3201" value="20" [increment="1"] />   (increment: added after each read, as a counter)
//   <Object id="1234" hex="0A0B" />                           (DTS objects)
//   <Identification id="0" value="vendor" />                  (Modbus device identification objects)
//   <File path="User:/Drive/Conf/ConfPackage.cfg" source="file beside CONFIG.xml" /> or hex="..."
//   <Security ...>                                            (the security requests, 0x53: DriveSecurity.cs)
//   <Command register="9001" />                               (the command's DTS requests: DriveCommand.cs)
// </Drive>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Drive
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Drive.exe PORT CONFIG.xml");
                return 2;
            }
            var drive = new DriveDevice(args[1]);
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0], CultureInfo.InvariantCulture));
            listener.Start();
            Console.WriteLine("LISTENING " + ((IPEndPoint)listener.LocalEndpoint).Port);
            Console.Out.Flush();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, drive)) { IsBackground = true }.Start();
            }
        }

        /// <summary>Answers each Modbus TCP request of one client (MBAP header, then the PDU) until it closes.</summary>
        private static void Serve(TcpClient client, DriveDevice drive)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var header = new byte[7];
                while (ReadAll(stream, header))
                {
                    var pdu = new byte[Math.Max(0, ((header[4] << 8) | header[5]) - 1)];
                    if (!ReadAll(stream, pdu))
                    {
                        return;
                    }
                    byte[] reply = drive.Answer(pdu);
                    byte[] frame = new byte[7 + reply.Length];
                    Array.Copy(header, frame, 4);
                    frame[4] = (byte)((reply.Length + 1) >> 8);
                    frame[5] = (byte)(reply.Length + 1);
                    frame[6] = header[6];
                    reply.CopyTo(frame, 7);
                    stream.Write(frame, 0, frame.Length);
                }
            }
        }

        private static bool ReadAll(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>The drive's tables and what it does with each request.</summary>
    public partial class DriveDevice
    {
        public const byte DtsFunctionCode = 0x64;
        private const byte ParameterUnknown = 3;
        private const byte DtsRefused = 2;
        private const byte InvalidSession = 1;

        private readonly Dictionary<ushort, ushort> registers = new Dictionary<ushort, ushort>();
        private readonly Dictionary<ushort, ushort> increments = new Dictionary<ushort, ushort>();
        private readonly Dictionary<ushort, byte[]> objects = new Dictionary<ushort, byte[]>();
        private readonly SortedDictionary<byte, byte[]> identification = new SortedDictionary<byte, byte[]>();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private readonly Dictionary<byte, OpenedFile> openedFiles = new Dictionary<byte, OpenedFile>();
        private byte session;
        private byte lastSession;
        private byte lastHandle;

        private class OpenedFile
        {
            public string Path;
            public bool Writing;
            public MemoryStream Content;
        }

        public DriveDevice(string configurationFile)
        {
            XElement drive = XElement.Load(configurationFile);
            string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(configurationFile));
            foreach (XElement register in drive.Elements("Register"))
            {
                ushort address = Number(register, "address");
                registers[address] = Number(register, "value");
                if (register.Attribute("increment") != null)
                {
                    increments[address] = Number(register, "increment");
                }
            }
            foreach (XElement item in drive.Elements("Object"))
            {
                objects[Number(item, "id")] = Hex((string)item.Attribute("hex"));
            }
            foreach (XElement item in drive.Elements("Identification"))
            {
                identification[(byte)Number(item, "id")] = Encoding.ASCII.GetBytes((string)item.Attribute("value"));
            }
            foreach (XElement file in drive.Elements("File"))
            {
                string source = (string)file.Attribute("source");
                files[(string)file.Attribute("path")] = source != null ? File.ReadAllBytes(System.IO.Path.Combine(folder, source)) : Hex((string)file.Attribute("hex"));
            }
            LoadSecurity(drive);
            LoadCommand(drive);
        }

        private static ushort Number(XElement element, string name)
        {
            string text = (string)element.Attribute(name);
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? ushort.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : unchecked((ushort)int.Parse(text, CultureInfo.InvariantCulture));
        }

        private static byte[] Hex(string text)
        {
            text = text ?? string.Empty;
            return Enumerable.Range(0, text.Length / 2).Select(i => byte.Parse(text.Substring(2 * i, 2), NumberStyles.HexNumber)).ToArray();
        }

        private static ushort Word(byte[] data, int index)
        {
            return (ushort)((data[index] << 8) | data[index + 1]);
        }

        /// <summary>The reply PDU to a request PDU; a Modbus exception for what it does not serve.</summary>
        public byte[] Answer(byte[] pdu)
        {
            lock (this)
            {
                try
                {
                    if (pdu[0] != SecurityFunctionCode && pdu[0] != 0x2B && !SessionOpen)
                    {
                        return Exception(pdu[0], 1);
                    }
                    switch (pdu[0])
                    {
                        case SecurityFunctionCode: return Security(pdu);
                        case 0x03: return ReadRegisters(Word(pdu, 1), Word(pdu, 3));
                        case 0x06: return WriteRegisters(pdu, Word(pdu, 1), 1, 3);
                        case 0x10: return WriteRegisters(pdu, Word(pdu, 1), Word(pdu, 3), 6);
                        case 0x2B: return pdu[1] == 0x0E ? ReadIdentification(pdu[2], pdu[3]) : Exception(pdu[0], 1);
                        case DtsFunctionCode:
                            byte[] reply = Dts(pdu.Skip(1).ToArray());
                            return new[] { DtsFunctionCode }.Concat(reply).ToArray();
                        default: return Exception(pdu[0], 1);
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    return Exception(pdu.Length > 0 ? pdu[0] : (byte)0, 3);
                }
            }
        }

        private static byte[] Exception(byte functionCode, byte code)
        {
            return new[] { (byte)(functionCode | 0x80), code };
        }

        /// <summary>A register's value; a counting register goes up by its increment after each read.</summary>
        private bool Read(ushort address, out ushort value)
        {
            if (!registers.TryGetValue(address, out value))
            {
                return false;
            }
            ushort step;
            if (increments.TryGetValue(address, out step))
            {
                registers[address] = (ushort)(value + step);
            }
            return true;
        }

        private byte[] ReadRegisters(ushort address, ushort count)
        {
            var reply = new List<byte> { 0x03, (byte)(2 * count) };
            for (int i = 0; i < count; i++)
            {
                ushort value;
                if (!Read((ushort)(address + i), out value))
                {
                    return Exception(0x03, 2);
                }
                reply.Add((byte)(value >> 8));
                reply.Add((byte)value);
            }
            return reply.ToArray();
        }

        /// <summary>Writes count registers from the values at index; all of them must exist.</summary>
        private byte[] WriteRegisters(byte[] pdu, ushort address, int count, int index)
        {
            for (int i = 0; i < count; i++)
            {
                if (!registers.ContainsKey((ushort)(address + i)))
                {
                    return Exception(pdu[0], 2);
                }
            }
            for (int i = 0; i < count; i++)
            {
                registers[(ushort)(address + i)] = Word(pdu, index + 2 * i);
            }
            return pdu.Take(5).ToArray();
        }

        /// <summary>The identification objects from the one asked (code 4: that one alone).</summary>
        private byte[] ReadIdentification(byte code, byte first)
        {
            var selected = identification.Where(o => code == 4 ? o.Key == first : o.Key >= first).ToList();
            if (selected.Count == 0)
            {
                return Exception(0x2B, 2);
            }
            var reply = new List<byte> { 0x2B, 0x0E, code, 0x83, 0, 0, (byte)selected.Count };
            foreach (var item in selected)
            {
                reply.Add(item.Key);
                reply.Add((byte)item.Value.Length);
                reply.AddRange(item.Value);
            }
            return reply.ToArray();
        }

        /// <summary>
        /// A DTS request: service, session, requester (3 bytes), data. The reply echoes the service,
        /// then the response code and the data. Only the open session is served.
        /// </summary>
        private byte[] Dts(byte[] frame)
        {
            byte service = frame[0];
            byte[] data = frame.Skip(5).ToArray();
            var reply = new List<byte> { service, 0 };
            if (service == 0x06)
            {
                lastSession = (byte)(lastSession % 255 + 1);
                session = lastSession;
                reply.Add(session);
                reply.Add(1);
                return reply.ToArray();
            }
            if (session == 0 || frame[1] != session)
            {
                return new[] { service, InvalidSession };
            }
            switch (service)
            {
                case 0x01:
                    reply.Add(data[0]);
                    for (int i = 0; i < data[0]; i++)
                    {
                        ushort value;
                        bool known = Read(Word(data, 1 + 2 * i), out value);
                        reply.AddRange(new[] { known ? (byte)0 : ParameterUnknown, (byte)(value >> 8), (byte)value });
                    }
                    break;
                case 0x02:
                    reply.Add(data[0]);
                    for (int i = 0, index = 1; i < data[0]; i++)
                    {
                        ushort address = Word(data, index);
                        int words = data[index + 2];
                        bool known = Enumerable.Range(0, words).All(w => registers.ContainsKey((ushort)(address + w)));
                        for (int w = 0; known && w < words; w++)
                        {
                            registers[(ushort)(address + w)] = Word(data, index + 3 + 2 * w);
                        }
                        reply.Add(known ? (byte)0 : ParameterUnknown);
                        index += 3 + 2 * words;
                    }
                    break;
                case 0x03:
                    reply.Add(data[0]);
                    for (int i = 0; i < data[0]; i++)
                    {
                        byte[] value;
                        bool known = objects.TryGetValue(Word(data, 1 + 2 * i), out value);
                        value = value ?? new byte[0];
                        reply.Add(known ? (byte)0 : (byte)1);
                        reply.Add((byte)value.Length);
                        reply.AddRange(value);
                    }
                    break;
                case 0x04:
                    reply.Add(data[0]);
                    for (int i = 0, index = 1; i < data[0]; i++)
                    {
                        objects[Word(data, index)] = data.Skip(index + 3).Take(data[index + 2]).ToArray();
                        reply.Add(0);
                        index += 3 + data[index + 2];
                    }
                    break;
                case 0x07:
                    session = 0;
                    break;
                case 0x08:
                    reply.Add(session);
                    reply.Add(1);
                    break;
                case 0x0D:
                    break;
                case 0x09:
                case 0x0A:
                case 0x0B:
                case 0x0E:
                    return Command(service, data);
                case 0x13:
                    return FileManager(service, data);
                default:
                    reply[1] = DtsRefused;
                    break;
            }
            return reply.ToArray();
        }

        /// <summary>The file manager: open (mode, path), close, read (handle, count), write (handle, bytes), delete (path).</summary>
        private byte[] FileManager(byte service, byte[] data)
        {
            byte[] refused = { service, DtsRefused };
            OpenedFile file;
            switch (data[0])
            {
                case 2:
                    string path = Encoding.UTF8.GetString(data, 2, data.Length - 2);
                    bool writing = data[1] == (byte)'w';
                    if (!writing && !files.ContainsKey(path))
                    {
                        return refused;
                    }
                    lastHandle = (byte)(lastHandle % 255 + 1);
                    openedFiles[lastHandle] = new OpenedFile { Path = path, Writing = writing, Content = writing ? new MemoryStream() : new MemoryStream(files[path], false) };
                    return new[] { service, (byte)0, lastHandle };
                case 4:
                    if (!openedFiles.TryGetValue(data[1], out file))
                    {
                        return refused;
                    }
                    openedFiles.Remove(data[1]);
                    if (file.Writing)
                    {
                        files[file.Path] = file.Content.ToArray();
                    }
                    return new[] { service, (byte)0 };
                case 6:
                    if (!openedFiles.TryGetValue(data[1], out file) || file.Writing)
                    {
                        return refused;
                    }
                    var chunk = new byte[Word(data, 2)];
                    int read = file.Content.Read(chunk, 0, chunk.Length);
                    return new[] { service, (byte)0 }.Concat(chunk.Take(read)).ToArray();
                case 7:
                    if (!openedFiles.TryGetValue(data[1], out file) || !file.Writing)
                    {
                        return refused;
                    }
                    file.Content.Write(data, 2, data.Length - 2);
                    return new[] { service, (byte)0, (byte)((data.Length - 2) >> 8), (byte)(data.Length - 2) };
                case 10:
                    return files.Remove(Encoding.UTF8.GetString(data, 1, data.Length - 1)) ? new[] { service, (byte)0 } : refused;
                default:
                    return refused;
            }
        }
    }
}
