using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using QuaveFen;
using Xunit;
using static QuaveFen.ModbusSecurityManager;

namespace Dtm.Tests.Parts
{
    /// <summary>
    /// 120's ModbusSecurityManager on the record-layer stand-in (stubs/QuaveFen), against a peer
    /// that answers each frame in the stand-in's plain format.
    /// </summary>
    public class QuaveFenTests
    {
        private const string Password = "Adm1n!pass";
        private static readonly byte[] Certificate = { 0x00, 0x35, 1, 2, 3 };

        /// <summary>The drive's end of the secure session, with the one user ADMIN.</summary>
        private sealed class Peer
        {
            private readonly bool resumption;
            private readonly byte[] salt = Random(16);
            private readonly List<byte> transcript = new List<byte>();
            private string password = Password;
            private byte[] key, clientRandom, serverRandom;
            private bool loggedIn;
            /// <summary>Header byte 2 of each application data frame: 1 when it came under the session key.</summary>
            public readonly List<byte> Protections = new List<byte>();

            public Peer(bool resumption)
            {
                this.resumption = resumption;
            }

            public bool Send(byte[] request, out byte[] reply, byte functionCode)
            {
                Assert.Equal(0x53, functionCode);
                byte[][] f = Fields(request, key);
                reply = Answer(request[0] << 4 | request[1], f);
                if (request[0] == 1 && request[1] <= 3)
                {
                    transcript.AddRange(request.Skip(6));
                    transcript.AddRange(reply.Skip(6));
                }
                if (request[0] == 4)
                {
                    Protections.Add(request[2]);
                }
                return true;
            }

            private byte[] Answer(int record, byte[][] f)
            {
                byte[] secret = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), salt, 100).GetBytes(32);
                switch (record)
                {
                    case 0x11:
                        transcript.Clear();
                        key = null;
                        loggedIn = false;
                        return Frame(1, 1, null, Random(32), new[] { (byte)(resumption ? 1 : 0) }, new byte[] { 0, 0, 0, 1 });
                    case 0x12:
                        return Frame(1, 2, null, new byte[] { 9, 9 });
                    case 0x13:
                        byte[] sessionKey = Random(16);
                        byte[] keyExchange = Frame(1, 3, null, sessionKey);
                        key = sessionKey;
                        return keyExchange;
                    case 0x20:
                        return Frame(2, 0, key, f[0]);
                    case 0x14:
                        var sha1 = SHA1.Create();
                        if (!f[0].SequenceEqual(sha1.ComputeHash(transcript.ToArray())))
                        {
                            return Frame(3, 0, key, new byte[] { 1 }, new byte[] { 0x21 });
                        }
                        return Frame(1, 4, key, sha1.ComputeHash(transcript.Concat(new byte[] { 20 }).Concat(f[0]).ToArray()));
                    case 0x15:
                        clientRandom = f[1];
                        serverRandom = Random(32);
                        return Frame(1, 5, key, serverRandom, new byte[] { 0, 100 }.Concat(salt).Concat(new byte[14]).ToArray(), new byte[] { 0, 32 });
                    case 0x16:
                        if (Encoding.UTF8.GetString(f[0]) != "ADMIN" || !f[1].SequenceEqual(Digest(1, secret)))
                        {
                            return Frame(1, 6, key, new byte[] { 1 });
                        }
                        if (f[2].Length > 0)
                        {
                            string next = Encoding.UTF8.GetString(Cipher(Digest(3, secret).Take(16).ToArray(), f[2], false));
                            if (next.Length < 8)
                            {
                                return Frame(1, 6, key, new byte[] { 2 });
                            }
                            password = next;
                        }
                        loggedIn = true;
                        return Frame(1, 6, key, new byte[] { 0 }, f[0], Digest(2, secret));
                    case 0x30:
                        byte[] goodbye = Frame(3, 0, key, new byte[] { 1 }, new byte[] { 0 });
                        key = null;
                        loggedIn = false;
                        return goodbye;
                    default:
                        if (!loggedIn)
                        {
                            return Frame(3, 0, key, new byte[] { 1 }, new byte[] { 0x30 });
                        }
                        // A logout (operation 0x20) ends the session; a channel policy is answered enabled.
                        loggedIn = f[0][0] != 0x20;
                        return Frame(4, 0, key, f[0].Take(7).Concat(new byte[] { 1, 1, 1 }).ToArray());
                }
            }

            private byte[] Digest(byte label, byte[] secret)
            {
                return SHA256.Create().ComputeHash(new[] { label }.Concat(clientRandom).Concat(serverRandom).Concat(secret).ToArray());
            }
        }

        private static byte[] Frame(byte type, byte message, byte[] key, params byte[][] fields)
        {
            byte[] body = fields.SelectMany(f => new[] { (byte)(f.Length >> 8), (byte)f.Length }.Concat(f)).ToArray();
            body = key == null ? body : Cipher(key, body, true);
            return new[] { type, message, (byte)(key == null ? 0 : 1), (byte)fields.Length, (byte)(body.Length >> 8), (byte)body.Length }.Concat(body).ToArray();
        }

        private static byte[][] Fields(byte[] frame, byte[] key)
        {
            byte[] body = frame.Skip(6).ToArray();
            body = frame[2] == 1 ? Cipher(key, body, false) : body;
            var fields = new List<byte[]>();
            for (int i = 0; i < body.Length; i += 2 + fields.Last().Length)
            {
                fields.Add(body.Skip(i + 2).Take(body[i] << 8 | body[i + 1]).ToArray());
            }
            return fields.ToArray();
        }

        private static byte[] Cipher(byte[] key, byte[] data, bool encipher)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = encipher ? Random(16) : data.Take(16).ToArray();
                return encipher
                    ? aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length)).ToArray()
                    : aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
            }
        }

        private static byte[] Random(int size)
        {
            byte[] bytes = new byte[size];
            RandomNumberGenerator.Create().GetBytes(bytes);
            return bytes;
        }

        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            text.ToList().ForEach(secure.AppendChar);
            return secure;
        }

        private static ModbusSecurityManager Handshake(ModbusSecurityManager manager, Peer peer)
        {
            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_OK, manager.RecordHandshake(peer.Send, Certificate, new byte[] { 7 }, new byte[] { 1 }, null));
            return manager;
        }

        private static E_SECURITY_CODE ReadChannelPolicy(ModbusSecurityManager manager, Peer peer)
        {
            E_SECURITY_CODE code = manager.GetSecurityChannelPolicy(peer.Send, 1, out bool enabled);
            Assert.Equal(code == E_SECURITY_CODE.MODBUS_CODE_OK, enabled);
            return code;
        }

        [Fact]
        public void HandshakeThenLoginOpensASecuredSessionThatCarriesApplicationData()
        {
            var peer = new Peer(resumption: true);
            var manager = Handshake(new ModbusSecurityManager(), peer);
            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_OK, manager.PasswordLogin(peer.Send, "ADMIN", Secure(Password)));

            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_OK, ReadChannelPolicy(manager, peer));
            Assert.Equal(new byte[] { 1 }, peer.Protections);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndOpensNoSession()
        {
            var peer = new Peer(resumption: false);
            var manager = Handshake(new ModbusSecurityManager(), peer);

            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED, manager.PasswordLogin(peer.Send, "ADMIN", Secure("wrong")));
            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_ACCESS_DENIED, ReadChannelPolicy(manager, peer));
        }

        [Fact]
        public void PasswordChangeThenLoginWithTheNewPasswordSucceeds()
        {
            var peer = new Peer(resumption: true);
            var manager = Handshake(new ModbusSecurityManager(), peer);

            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_SECURITY_PASSWORD_ERROR, manager.PasswordLoginChange(peer.Send, "ADMIN", Secure(Password), Secure("short")));
            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_OK, manager.PasswordLoginChange(peer.Send, "ADMIN", Secure(Password), Secure("N3w!password")));
            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_OK, manager.RecordGoodbye(peer.Send));

            Handshake(manager, peer);
            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED, manager.PasswordLogin(peer.Send, "ADMIN", Secure(Password)));
            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_OK, manager.PasswordLogin(peer.Send, "ADMIN", Secure("N3w!password")));
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            var peer = new Peer(resumption: true);
            var manager = Handshake(new ModbusSecurityManager(), peer);
            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_OK, manager.PasswordLogin(peer.Send, "ADMIN", Secure(Password)));

            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_OK, manager.PasswordLogout(peer.Send, "ADMIN"));
            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_SECURITY_ERROR_ACCESS_DENIED, ReadChannelPolicy(manager, peer));
        }

        [Fact]
        public void SecuritySupportIsReadFromTheDrivesAnswer()
        {
            var manager = new ModbusSecurityManager();
            // A drive without security answers function 0x53 with the Modbus exception 1.
            SendRequestCallback plainDrive = (byte[] request, out byte[] reply, byte code) => (reply = new byte[] { 1 }) != null;

            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_OK, manager.GetSecuritySupport(plainDrive, out bool supported));
            Assert.False(supported);
            Assert.Equal(E_SECURITY_CODE.MODBUS_CODE_OK, manager.GetSecuritySupport(new Peer(false).Send, out supported));
            Assert.True(supported);
        }
    }
}
