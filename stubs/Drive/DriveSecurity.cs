// Stand-in for a motor drive on Modbus TCP (README, "The drive stand-in"): its Modbus security
// server, answering function code 0x53 in the plain record format of stubs/QuaveFen (the top
// comment of stubs/QuaveFen/NativeModbusSecurity.cs gives it), from the <Security> element of the
// drive configuration file. A drive configured without one answers 0x53 with the Modbus exception
// 1, as a drive without security.
//   <Security enabled="1" withPassword="0x3E" withoutPassword="0" passwordRules="000000000008">
//     <Channel uid="1" slot="1" model="ATS430" protocol="ModbusTCP" />   (the channels listed)
//     <User login="ADMIN" password="..." role="255" flags="0" />       (role 0 root, 255 admin; flags 2: default password)
//   </Security>
// enabled: the channel policy (1: a secured session is required). withPassword / withoutPassword:
// the masks of the client (CET) ids allowed with and without a password (bit n for id n, the id
// being the first two bytes of the client certificate, shifted right by 4). passwordRules: the
// six bytes of the user policy (mode, history, special, numeric, alpha, minimum size); a new
// password shorter than the minimum size is refused.
// One session at a time: the hello starts it and the drive always goes on to the key exchange, so
// the rest of the session is carried under its session key. The application data (operation,
// channel TLV, then TLVs) are the same requests whether they come in a session or not: the
// channel and client policies and the channel list are answered to anyone, the other requests
// only in a session that is logged in (or that needs no password), else with the alert "access
// denied". While the channel policy is enabled, the register and DTS requests are served only in
// such a session (else the Modbus exception 1).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Drive
{
    public partial class DriveDevice
    {
        public const byte SecurityFunctionCode = 0x53;
        private const byte Handshake = 1, ChangeCipher = 2, Alert = 3, ApplicationData = 4;
        private const byte AccessDenied = 0x30, DecryptionFailed = 0x11, UnsupportedService = 0x52;
        private const int IterationCount = 1000;

        private SecurityServer security;

        /// <summary>Whether the request came under the session key: its reply does too.</summary>
        private bool protectedRequest;

        private byte[] Key => protectedRequest ? security.Key : null;

        private class SecurityUser
        {
            public string Login;
            public string Password;
            public byte Role;
            public byte Flags;
            public byte[] Salt;
        }

        private class SecurityServer
        {
            public bool Enabled;
            public byte WithPassword, WithoutPassword;
            public byte[] PasswordRules;
            public List<XElement> Channels;
            public List<SecurityUser> Users;
            // The session.
            public bool Started, Finished;
            public byte[] Key, ClientRandom, ServerRandom;
            public int ClientId;
            public readonly List<byte> Transcript = new List<byte>();
            public SecurityUser LoginUser, LoggedIn;
        }

        private void LoadSecurity(XElement drive)
        {
            XElement element = drive.Element("Security");
            if (element == null)
            {
                return;
            }
            security = new SecurityServer
            {
                Enabled = (string)element.Attribute("enabled") == "1",
                WithPassword = Byte(element, "withPassword"),
                WithoutPassword = Byte(element, "withoutPassword"),
                PasswordRules = Hex((string)element.Attribute("passwordRules") ?? "000000000000"),
                Channels = element.Elements("Channel").ToList(),
                Users = element.Elements("User").Select(u => new SecurityUser
                {
                    Login = (string)u.Attribute("login"),
                    Password = (string)u.Attribute("password"),
                    Role = Byte(u, "role"),
                    Flags = Byte(u, "flags"),
                    Salt = RandomBytes(16)
                }).ToList()
            };
        }

        private static byte Byte(XElement element, string name)
        {
            return element.Attribute(name) == null ? (byte)0 : (byte)Number(element, name);
        }

        /// <summary>Whether the register and DTS requests are served: always, unless the channel policy asks for a secured session.</summary>
        private bool SessionOpen => security == null || !security.Enabled || Authorized;

        private bool Authorized => security.Finished && (security.LoggedIn != null || (security.WithoutPassword & (1 << security.ClientId)) != 0);

        /// <summary>A 0x53 request: a record of the security layer; the reply is a record too.</summary>
        private byte[] Security(byte[] pdu)
        {
            if (security == null)
            {
                return Exception(SecurityFunctionCode, 1);
            }
            byte[] record = pdu.Skip(1).ToArray();
            protectedRequest = record[2] == 1;
            byte[][] f = Fields(record, protectedRequest ? security.Key : null);
            byte[] reply = f == null ? AlertRecord(DecryptionFailed) : SecurityAnswer(record[0], record[1], f);
            if (record[0] == Handshake && record[1] >= 1 && record[1] <= 3)
            {
                security.Transcript.AddRange(record.Skip(6));
                security.Transcript.AddRange(reply.Skip(6));
            }
            return new[] { SecurityFunctionCode }.Concat(reply).ToArray();
        }

        private byte[] SecurityAnswer(byte type, byte message, byte[][] f)
        {
            SecurityServer s = security;
            switch (type << 4 | message)
            {
                case Handshake << 4 | 1:
                    s.Transcript.Clear();
                    s.Key = null;
                    s.LoggedIn = null;
                    s.Finished = false;
                    s.Started = true;
                    return Record(Handshake, 1, null, RandomBytes(32), new byte[] { 1 }, new byte[] { 0, 0, 0, 1 });
                case Handshake << 4 | 2:
                    s.ClientId = f[0].Length >= 2 ? (f[0][0] << 8 | f[0][1]) >> 4 : 0;
                    return s.Started ? Record(Handshake, 2, null, Encoding.ASCII.GetBytes("DRIVE")) : AlertRecord(AccessDenied);
                case Handshake << 4 | 3:
                    byte[] sessionKey = RandomBytes(16);
                    byte[] keyExchange = Record(Handshake, 3, null, sessionKey);
                    s.Key = sessionKey;
                    return keyExchange;
                case ChangeCipher << 4:
                    return Record(ChangeCipher, 0, s.Key, f[0]);
                case Handshake << 4 | 4:
                    using (SHA1 sha1 = SHA1.Create())
                    {
                        if (!s.Started || !f[0].SequenceEqual(sha1.ComputeHash(s.Transcript.ToArray())))
                        {
                            return AlertRecord(0x21);
                        }
                        s.Finished = true;
                        return Record(Handshake, 4, Key, sha1.ComputeHash(s.Transcript.Concat(new byte[] { 20 }).Concat(f[0]).ToArray()));
                    }
                case Handshake << 4 | 5:
                    s.LoginUser = s.Finished ? s.Users.FirstOrDefault(u => u.Login == Encoding.UTF8.GetString(f[0])) : null;
                    if (s.LoginUser == null)
                    {
                        return AlertRecord(AccessDenied);
                    }
                    s.ClientRandom = f[1];
                    s.ServerRandom = RandomBytes(32);
                    return Record(Handshake, 5, Key, s.ServerRandom,
                        new byte[] { IterationCount >> 8, IterationCount & 0xFF }.Concat(s.LoginUser.Salt).Concat(new byte[14]).ToArray(), new byte[] { 0, 32 });
                case Handshake << 4 | 6:
                    return Password(f);
                case Alert << 4:
                    byte[] goodbye = Record(Alert, 0, Key, f[0], f[1]);
                    s.Key = null;
                    s.LoggedIn = null;
                    s.Started = s.Finished = false;
                    return goodbye;
                case ApplicationData << 4:
                    return Operation(f[0]);
                default:
                    return AlertRecord(UnsupportedService);
            }
        }

        /// <summary>The password record: the proof of the user's password, and a new password when one is given.</summary>
        private byte[] Password(byte[][] f)
        {
            SecurityServer s = security;
            SecurityUser user = s.LoginUser;
            if (user == null || Encoding.UTF8.GetString(f[0]) != user.Login)
            {
                return AlertRecord(AccessDenied);
            }
            byte[] secret;
            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(user.Password), user.Salt, IterationCount))
            {
                secret = pbkdf2.GetBytes(32);
            }
            if (!f[1].SequenceEqual(Digest(1, secret).Take(32)))
            {
                return Record(Handshake, 6, Key, new byte[] { 1 });
            }
            if (f[2].Length > 0)
            {
                byte[] next = Cipher(Digest(3, secret).Take(16).ToArray(), f[2], false);
                if (next == null || Encoding.UTF8.GetString(next).Length < s.PasswordRules[5])
                {
                    return Record(Handshake, 6, Key, new byte[] { 2 });
                }
                user.Password = Encoding.UTF8.GetString(next);
                user.Flags &= 0xFC;
            }
            s.LoggedIn = user;
            return Record(Handshake, 6, Key, new byte[] { 0 }, f[0], Digest(2, secret));
        }

        /// <summary>
        /// Application data: the operation and the channel TLV (7 bytes, echoed), then its TLVs.
        /// Get policy (1: the channel, client and user policies), set policy (2: the channel policy
        /// and the password rules), the channel list (3) and the user's logout (29).
        /// </summary>
        private byte[] Operation(byte[] data)
        {
            SecurityServer s = security;
            byte operation = data[0];
            byte[] header = data.Take(7).ToArray();
            if (operation == 3)
            {
                var channels = s.Channels.Select(c => Tlv(7, Tlv(8, BitConverter.GetBytes(uint.Parse((string)c.Attribute("uid"), CultureInfo.InvariantCulture)).Reverse().ToArray())
                    .Concat(Tlv(9, Encoding.ASCII.GetBytes((string)c.Attribute("slot")))).Concat(Tlv(10, Encoding.ASCII.GetBytes((string)c.Attribute("model"))))
                    .Concat(Tlv(11, Encoding.ASCII.GetBytes((string)c.Attribute("protocol")))).ToArray()));
                return Record(ApplicationData, 0, Key, new byte[] { 3, 0, 0 }.Concat(Tlv(6, channels.SelectMany(c => c).ToArray())).ToArray());
            }
            byte policy = data.Length > 7 ? data[7] : (byte)0;
            bool open = operation == 1 && (policy == 1 || policy == 2);
            if (!open && !Authorized)
            {
                return AlertRecord(AccessDenied);
            }
            byte[] value;
            switch (operation)
            {
                case 1:
                    value = policy == 1 ? new[] { (byte)(s.Enabled ? 1 : 0) }
                        : policy == 2 ? Tlv(4, s.WithoutPassword).Concat(Tlv(5, s.WithPassword)).ToArray()
                        : policy == 3 && s.LoggedIn != null ? UserPolicy(s.LoggedIn)
                        : null;
                    return value == null ? AlertRecord(UnsupportedService) : Record(ApplicationData, 0, Key, header.Concat(Tlv(policy, value)).ToArray());
                case 2:
                    // The channel policy's value, or the user policy's password rules (its first TLV, 12).
                    value = data.Skip(9).Take(data[8]).ToArray();
                    if (policy == 1)
                    {
                        s.Enabled = value[0] == 1;
                    }
                    else if (policy == 3 && value[0] == 12 && value[1] == 6)
                    {
                        s.PasswordRules = value.Skip(2).Take(6).ToArray();
                    }
                    else
                    {
                        return AlertRecord(UnsupportedService);
                    }
                    return Record(ApplicationData, 0, Key, header);
                case 29:
                    s.LoggedIn = null;
                    return Record(ApplicationData, 0, Key, header);
                default:
                    return AlertRecord(UnsupportedService);
            }
        }

        /// <summary>The password rules, the permissions (none), role and flags, and the login of the user.</summary>
        private byte[] UserPolicy(SecurityUser user)
        {
            return Tlv(12, security.PasswordRules).Concat(Tlv(13, 0, user.Role, user.Flags)).Concat(Tlv(15, Encoding.UTF8.GetBytes(user.Login))).ToArray();
        }

        private static byte[] Tlv(byte tag, params byte[] value)
        {
            return new[] { tag, (byte)value.Length }.Concat(value).ToArray();
        }

        private byte[] AlertRecord(byte description)
        {
            return Record(Alert, 0, Key, new byte[] { 1 }, new[] { description });
        }

        private byte[] Digest(byte label, byte[] secret)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(new[] { label }.Concat(security.ClientRandom).Concat(security.ServerRandom).Concat(secret).ToArray());
            }
        }

        /// <summary>A record: header, then the fields (each with its 2-byte length), enciphered under the key when one is given.</summary>
        private static byte[] Record(byte type, byte message, byte[] key, params byte[][] fields)
        {
            byte[] body = fields.SelectMany(f => new[] { (byte)(f.Length >> 8), (byte)f.Length }.Concat(f)).ToArray();
            body = key == null ? body : Cipher(key, body, true);
            return new[] { type, message, (byte)(key == null ? 0 : 1), (byte)fields.Length, (byte)(body.Length >> 8), (byte)body.Length }.Concat(body).ToArray();
        }

        /// <summary>The fields of a record; null when its body does not decipher under the key.</summary>
        private static byte[][] Fields(byte[] record, byte[] key)
        {
            byte[] body = record.Skip(6).ToArray();
            if (record[2] == 1 && (key == null || (body = Cipher(key, body, false)) == null))
            {
                return null;
            }
            var fields = new List<byte[]>();
            for (int i = 0; i < body.Length; i += 2 + fields.Last().Length)
            {
                fields.Add(body.Skip(i + 2).Take(body[i] << 8 | body[i + 1]).ToArray());
            }
            return fields.ToArray();
        }

        /// <summary>AES-128-CBC with PKCS7 padding, the IV first; null when the data does not decipher.</summary>
        private static byte[] Cipher(byte[] key, byte[] data, bool encipher)
        {
            if (!encipher && (data.Length < 32 || data.Length % 16 != 0))
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                try
                {
                    if (encipher)
                    {
                        aes.IV = RandomBytes(16);
                        return aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length)).ToArray();
                    }
                    aes.IV = data.Take(16).ToArray();
                    return aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
                }
                catch (CryptographicException)
                {
                    return null;
                }
            }
        }

        private static byte[] RandomBytes(int size)
        {
            byte[] bytes = new byte[size];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return bytes;
        }
    }
}
