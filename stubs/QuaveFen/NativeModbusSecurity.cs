// Stand-in for the native Modbus security library: the record layer under 120's
// ModbusSecurityManager (handshake, cipher state, alerts, login, password, security profile and
// application data). The library is outside code that cannot be had. This plain stand-in follows
// no published format: it writes and reads a format of its own, which a peer (the drive stand-in)
// speaks too.
//
// A record is a 6-byte header, then its body:
//   [0] record type: 1 handshake, 2 change cipher state, 3 alert, 4 application data
//   [1] message of a handshake record: 1 hello, 2 certificate exchange, 3 key exchange,
//       4 finished, 5 login, 6 password, 7 security profile; 0 for the other records
//   [2] 1 when the body is carried with a session key, else 0
//   [3] number of fields
//   [4..5] body length, big-endian
// The body is the fields, each a 2-byte big-endian length then its bytes. Under a session key
// (16 bytes) the body is a random 16-byte IV, then the fields enciphered by AES-128-CBC with
// PKCS7 padding. The sign key is not used (ModbusSecurityManager passes none).
//
// Fields, request / reply:
//   hello: client random, session id, cipher suites, extension suites /
//          server random, resumption flag (1 byte), client id
//   certificate exchange: the certificate / the server's certificates, one field each
//   key exchange: an empty field / the session key (16 bytes, or empty for none), in plain
//   change cipher state: the state (1 byte) / the same state, under the session key
//   finished: SHA-1 of the handshake records so far, each without its header /
//             SHA-1 of those records, the hash's length byte and the client's hash
//   login: login (UTF-8), client random / server random, login hash (32 bytes: iteration count
//          (2), salt (16), zeros), proof length (2)
//   password: login, proof, new password (enciphered as a body is, under the password key; empty
//             when not changing) / status (0 accepted, 1 wrong password, 2 new password refused),
//             then, when accepted, the login and the server proof.
//             With K = PBKDF2-SHA1(password, salt, iteration count, 32 bytes) and
//             D(n) = SHA-256(n | client random | server random | K): the proof is D(1) cut to the
//             proof length, the server proof D(2), the password key the first 16 bytes of D(3).
//   security profile: profile type (1 byte), the password as iteration count (2), salt (16) and
//                     K (32), or empty for none / no field
//   alert: level (0 warning, else error), description / the same
//   application data: the data / the data
// A reply of one byte is a Modbus exception code (the function code is taken off before); an
// alert where another record is expected gives the alert's security code.
namespace QuaveFen
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Code = QuaveFen.ModbusSecurityManager.E_SECURITY_CODE;

    public class NativeModbusSecurity
    {
        public enum E_HANDSHAKE_EXCHANGE_TYPE
        {
            HANDSHAKE_CERTIFICATE_EXCHANGE = 1,
            HANDSHAKE_KEY_EXCHANGE = 2
        }

        private const byte HANDSHAKE = 1, CHANGE_CIPHER_STATE = 2, ALERT = 3, APPLICATION_DATA = 4;
        private const byte HELLO = 1, FINISHED = 4, LOGIN = 5, PASSWORD = 6, SECURITY_PROFILE = 7;
        private const int HEADER_SIZE = 6, KEY_SIZE = 16, SALT_SIZE = 16, SECRET_SIZE = 32;

        /// <summary>Alert descriptions in the order of their warning codes (800 on) and error codes (818 on).</summary>
        private static readonly byte[] alertDescriptions = { 0, 1, 2, 3, 0x10, 0x11, 0x20, 0x21, 0x22, 0x23, 0x30, 0x40, 0x41, 0x42, 0x50, 0x51, 0x52, 0x80 };

        private static readonly NativeModbusSecurity instance = new NativeModbusSecurity();

        public static NativeModbusSecurity Instance()
        {
            return instance;
        }

        public uint encode_MdbSecurity_Handshake_Hello(byte[] clientRandom, byte[] sessionId, byte sessionIdLength, byte[] cipherSuites, byte cipherSuitesCount,
            byte[] extensions, byte extensionsCount, byte[] frame, ref uint frameSize)
        {
            return write(HANDSHAKE, HELLO, null, frame, ref frameSize, clientRandom, take(sessionId, sessionIdLength),
                take(cipherSuites, cipherSuitesCount), take(extensions, extensionsCount));
        }

        public uint decode_MdbSecurity_Handshake_Hello(byte[] frame, uint frameSize, byte[] serverRandom, ref byte serverRandomLength, out byte isResumption,
            byte[] clientId, ref byte clientIdLength)
        {
            isResumption = 0;
            byte[][] fields;
            uint ret = read(frame, frameSize, HANDSHAKE, HELLO, null, 3, out fields);
            if (ret == 0 && fields[1].Length != 1)
            {
                ret = (uint)Code.MODBUS_CODE_SECURITY_UNEXPECTED_TLV_LENGTH;
            }
            if (ret == 0 && (ret = copyOut(fields[0], serverRandom, ref serverRandomLength)) == 0)
            {
                isResumption = fields[1][0];
                ret = copyOut(fields[2], clientId, ref clientIdLength);
            }
            return ret;
        }

        public uint encode_MdbSecurity_Handshake_Exchange(E_HANDSHAKE_EXCHANGE_TYPE type, byte[] certificate, uint certificateLength, byte[] frame, ref uint frameSize)
        {
            return write(HANDSHAKE, exchangeMessage(type), null, frame, ref frameSize, take(certificate, certificateLength));
        }

        /// <summary>
        /// Without an output buffer, gives the number of certificates the reply holds; with one,
        /// copies the reply's single field (the session key of a key exchange) into it.
        /// </summary>
        public uint decode_MdbSecurity_Handshake_Exchange(byte[] frame, uint frameSize, E_HANDSHAKE_EXCHANGE_TYPE type, byte[] privateCertificate, uint privateCertificateLength,
            byte[] output, ref byte outputLength)
        {
            byte[][] fields;
            uint ret = read(frame, frameSize, HANDSHAKE, exchangeMessage(type), null, -1, out fields);
            if (ret != 0 || output == null)
            {
                outputLength = ret == 0 ? (byte)fields.Length : outputLength;
                return ret;
            }
            return fields.Length != 1 ? (uint)Code.MODBUS_CODE_SECURITY_UNEXPECTED_TLV_LENGTH : copyOut(fields[0], output, ref outputLength);
        }

        public uint encode_MdbSecurity_ChangeCipherState(byte state, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            return write(CHANGE_CIPHER_STATE, 0, key, frame, ref frameSize, new[] { state });
        }

        public uint decode_MdbSecurity_ChangeCipherState(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, byte state)
        {
            byte[][] fields;
            uint ret = read(frame, frameSize, CHANGE_CIPHER_STATE, 0, key, 1, out fields);
            if (ret == 0 && (fields[0].Length != 1 || fields[0][0] != state))
            {
                ret = (uint)Code.MODBUS_CODE_SECURITY_CHANGE_CIPHER_FAILED;
            }
            return ret;
        }

        public uint encode_MdbSecurity_Handshake_Finished(byte[] hash, byte hashLength, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            return write(HANDSHAKE, FINISHED, key, frame, ref frameSize, take(hash, hashLength));
        }

        public uint decode_MdbSecurity_Handshake_Finished(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, byte[] verifyData, ref ushort verifyDataLength)
        {
            byte[][] fields;
            uint ret = read(frame, frameSize, HANDSHAKE, FINISHED, key, 1, out fields);
            if (ret == 0)
            {
                if (verifyData == null || fields[0].Length != verifyDataLength || fields[0].Length > verifyData.Length)
                {
                    return (uint)Code.MODBUS_CODE_SECURITY_UNEXPECTED_TLV_LENGTH;
                }
                Array.Copy(fields[0], verifyData, fields[0].Length);
            }
            return ret;
        }

        public uint encode_MdbSecurity_Alert(byte level, byte description, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            return write(ALERT, 0, key, frame, ref frameSize, new[] { level }, new[] { description });
        }

        public uint decode_MdbSecurity_Alert(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, out byte level, out byte description)
        {
            level = 0;
            description = 0;
            byte[][] fields;
            uint ret = read(frame, frameSize, ALERT, 0, key, 2, out fields);
            if (ret == 0)
            {
                if (fields[0].Length != 1 || fields[1].Length != 1)
                {
                    return (uint)Code.MODBUS_CODE_SECURITY_UNEXPECTED_TLV_LENGTH;
                }
                level = fields[0][0];
                description = fields[1][0];
            }
            return ret;
        }

        public uint encode_MdbSecurity_Login(string login, byte[] clientRandom, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            return write(HANDSHAKE, LOGIN, key, frame, ref frameSize, login == null ? null : Encoding.UTF8.GetBytes(login), clientRandom);
        }

        public uint decode_MdbSecurity_Login(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, byte[] serverRandom, byte[] loginHash,
            out ushort dataLength)
        {
            dataLength = 0;
            byte[][] fields;
            uint ret = read(frame, frameSize, HANDSHAKE, LOGIN, key, 3, out fields);
            if (ret == 0)
            {
                if (serverRandom == null || loginHash == null || fields[0].Length != serverRandom.Length || fields[1].Length != loginHash.Length || fields[2].Length != 2)
                {
                    return (uint)Code.MODBUS_CODE_SECURITY_UNEXPECTED_TLV_LENGTH;
                }
                fields[0].CopyTo(serverRandom, 0);
                fields[1].CopyTo(loginHash, 0);
                dataLength = (ushort)(fields[2][0] << 8 | fields[2][1]);
            }
            return ret;
        }

        /// <summary>
        /// Writes the password frame, and keeps for its decoder the login sent (in message) and
        /// the server proof that a server knowing the password answers (in dataResult).
        /// </summary>
        public uint encode_MdbSecurity_Password(string login, string currentPassword, string newPassword, byte[] clientRandom, byte[] serverRandom, byte[] loginHash,
            ushort dataLength, byte[] message, ref uint messageSize, byte[] dataResult, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            if (login == null || currentPassword == null || clientRandom == null || serverRandom == null || loginHash == null || loginHash.Length < 2 + SALT_SIZE
                || dataLength == 0 || dataLength > SECRET_SIZE || (loginHash[0] | loginHash[1]) == 0)
            {
                return (uint)Code.MODBUS_CODE_INVALID_PARAMETER;
            }
            byte[] loginBytes = Encoding.UTF8.GetBytes(login);
            if (message == null || dataResult == null || loginBytes.Length > Math.Min(messageSize, message.Length) || dataResult.Length < SECRET_SIZE)
            {
                return (uint)Code.MODBUS_CODE_BUFFER_TOO_SHORT;
            }
            byte[] salt = new byte[SALT_SIZE];
            Array.Copy(loginHash, 2, salt, 0, SALT_SIZE);
            byte[] secret = derive(currentPassword, salt, loginHash[0] << 8 | loginHash[1]);
            byte[] proof = take(digest(1, clientRandom, serverRandom, secret), dataLength);
            byte[] passwordKey = take(digest(3, clientRandom, serverRandom, secret), KEY_SIZE);
            loginBytes.CopyTo(message, 0);
            messageSize = (uint)loginBytes.Length;
            digest(2, clientRandom, serverRandom, secret).CopyTo(dataResult, 0);
            byte[] next = newPassword == null ? new byte[0] : protect(passwordKey, Encoding.UTF8.GetBytes(newPassword));
            return write(HANDSHAKE, PASSWORD, key, frame, ref frameSize, loginBytes, proof, next);
        }

        public uint decode_MdbSecurity_Password(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, byte[] message, uint messageSize, byte[] dataResult)
        {
            byte[][] fields;
            uint ret = read(frame, frameSize, HANDSHAKE, PASSWORD, key, -1, out fields);
            if (ret != 0)
            {
                return ret;
            }
            if (fields.Length == 1 && fields[0].Length == 1 && (fields[0][0] == 1 || fields[0][0] == 2))
            {
                return (uint)(fields[0][0] == 1 ? Code.MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED : Code.MODBUS_CODE_SECURITY_PASSWORD_ERROR);
            }
            if (fields.Length != 3 || fields[0].Length != 1 || fields[0][0] != 0 || !same(fields[1], message, messageSize))
            {
                return (uint)Code.MODBUS_CODE_INVALID_REPLY;
            }
            // A server that does not know the password cannot give the proof kept by the encoder.
            return same(fields[2], dataResult, SECRET_SIZE) ? 0 : (uint)Code.MODBUS_CODE_SECURITY_PASSWORD_VERIFICATION_FAILED;
        }

        public uint encode_MdbSecurity_SelectSecurityProfile(string password, byte profileType, ushort iterationCount, byte[] key, byte[] signKey, uint signKeyLength,
            byte[] frame, ref uint frameSize)
        {
            byte[] secret = new byte[0];
            if (password != null)
            {
                if (iterationCount == 0)
                {
                    return (uint)Code.MODBUS_CODE_INVALID_PARAMETER;
                }
                byte[] salt = random(SALT_SIZE);
                secret = concat(new[] { (byte)(iterationCount >> 8), (byte)iterationCount }, salt, derive(password, salt, iterationCount));
            }
            return write(HANDSHAKE, SECURITY_PROFILE, key, frame, ref frameSize, new[] { profileType }, secret);
        }

        public uint decode_MdbSecurity_SelectSecurityProfile(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength)
        {
            return read(frame, frameSize, HANDSHAKE, SECURITY_PROFILE, key, 0, out _);
        }

        public uint encode_MdbSecurity_ApplicationData(byte[] data, ushort dataLength, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            return write(APPLICATION_DATA, 0, key, frame, ref frameSize, take(data, dataLength));
        }

        public uint decode_MdbSecurity_ApplicationData(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, byte[] data, ref ushort dataLength)
        {
            byte[][] fields;
            uint ret = read(frame, frameSize, APPLICATION_DATA, 0, key, 1, out fields);
            if (ret == 0)
            {
                if (data == null || fields[0].Length > Math.Min(dataLength, data.Length))
                {
                    return (uint)Code.MODBUS_CODE_BUFFER_TOO_SHORT;
                }
                fields[0].CopyTo(data, 0);
                dataLength = (ushort)fields[0].Length;
            }
            return ret;
        }

        private static byte exchangeMessage(E_HANDSHAKE_EXCHANGE_TYPE type)
        {
            return (byte)(type == E_HANDSHAKE_EXCHANGE_TYPE.HANDSHAKE_KEY_EXCHANGE ? 3 : 2);
        }

        /// <summary>Writes the header and the fields (a null field is a bad argument) into the frame; frameSize is its capacity, then its length.</summary>
        private static uint write(byte recordType, byte message, byte[] key, byte[] frame, ref uint frameSize, params byte[][] fields)
        {
            if ((key != null && key.Length != KEY_SIZE) || Array.Exists(fields, f => f == null || f.Length > ushort.MaxValue))
            {
                return (uint)Code.MODBUS_CODE_INVALID_PARAMETER;
            }
            var body = new List<byte>();
            foreach (byte[] field in fields)
            {
                body.Add((byte)(field.Length >> 8));
                body.Add((byte)field.Length);
                body.AddRange(field);
            }
            byte[] bytes = key == null ? body.ToArray() : protect(key, body.ToArray());
            if (frame == null || bytes.Length > ushort.MaxValue || HEADER_SIZE + bytes.Length > Math.Min(frameSize, frame.Length))
            {
                return (uint)Code.MODBUS_CODE_BUFFER_TOO_SHORT;
            }
            byte[] header = { recordType, message, (byte)(key == null ? 0 : 1), (byte)fields.Length, (byte)(bytes.Length >> 8), (byte)bytes.Length };
            header.CopyTo(frame, 0);
            bytes.CopyTo(frame, HEADER_SIZE);
            frameSize = (uint)(HEADER_SIZE + bytes.Length);
            return 0;
        }

        /// <summary>
        /// Reads the fields of the expected record (fieldCount -1: any number), after checking
        /// its header, its lengths and its session key.
        /// </summary>
        private static uint read(byte[] frame, uint frameSize, byte recordType, byte message, byte[] key, int fieldCount, out byte[][] fields)
        {
            fields = null;
            if (frame == null || frameSize > frame.Length || (key != null && key.Length != KEY_SIZE))
            {
                return (uint)Code.MODBUS_CODE_INVALID_PARAMETER;
            }
            if (frameSize == 1)
            {
                return exceptionCode(frame[0]);
            }
            if (frameSize < HEADER_SIZE || (frame[4] << 8 | frame[5]) != frameSize - HEADER_SIZE || frame[2] > 1
                || (frame[2] == 0 && key != null && frame[0] != ALERT))
            {
                return (uint)Code.MODBUS_CODE_SECURITY_INVALID_RECORD_LAYER;
            }
            byte[] body = new byte[frameSize - HEADER_SIZE];
            Array.Copy(frame, HEADER_SIZE, body, 0, body.Length);
            if (frame[2] == 1 && (key == null || (body = unprotect(key, body)) == null))
            {
                return (uint)Code.MODBUS_CODE_SECURITY_ERROR_DECRYPTION_FAILED;
            }
            var list = new List<byte[]>();
            for (int i = 0; i < body.Length; i += 2 + list[list.Count - 1].Length)
            {
                if (i + 2 > body.Length || i + 2 + (body[i] << 8 | body[i + 1]) > body.Length)
                {
                    return (uint)Code.MODBUS_CODE_SECURITY_UNEXPECTED_TLV_LENGTH;
                }
                list.Add(take(body, i + 2, body[i] << 8 | body[i + 1]));
            }
            if (list.Count != frame[3])
            {
                return (uint)Code.MODBUS_CODE_SECURITY_UNEXPECTED_TLV_LENGTH;
            }
            if (frame[0] == ALERT && recordType != ALERT)
            {
                return list.Count == 2 && list[0].Length == 1 && list[1].Length == 1 ? alertCode(list[0][0], list[1][0]) : (uint)Code.MODBUS_CODE_SECURITY_UNEXPECTED_TLV_LENGTH;
            }
            if (frame[0] != recordType || frame[1] != message)
            {
                return (uint)Code.MODBUS_CODE_SECURITY_UNEXPECTED_TLV_TYPE;
            }
            if (fieldCount >= 0 && list.Count != fieldCount)
            {
                return (uint)Code.MODBUS_CODE_SECURITY_UNEXPECTED_TLV_LENGTH;
            }
            fields = list.ToArray();
            return 0;
        }

        private static uint alertCode(byte level, byte description)
        {
            int index = Array.IndexOf(alertDescriptions, description);
            if (index < 0)
            {
                return (uint)Code.MODBUS_CODE_SECURITY_UNKNOWN_ALERT_CODE;
            }
            return (uint)(level == 0 ? Code.MODBUS_CODE_SECURITY_WARNING_CLOSE_NOTIFY : Code.MODBUS_CODE_SECURITY_ERROR_CLOSE_NOTIFY) + (uint)index;
        }

        /// <summary>Modbus exception codes 1 to 8, 0x0A and 0x0B, in the order of their security codes.</summary>
        private static uint exceptionCode(byte exception)
        {
            if (exception >= 1 && exception <= 8)
            {
                return (uint)Code.MODBUS_CODE_MDB_EXCEPTION_ILLEGAL_FUNCTION + exception - 1u;
            }
            if (exception == 0x0A || exception == 0x0B)
            {
                return (uint)Code.MODBUS_CODE_MDB_EXCEPTION_GATEWAY_PATH_ERROR + exception - 0x0Au;
            }
            return (uint)Code.MODBUS_CODE_MDB_EXCEPTION_UNKNOWN_ERROR;
        }

        private static uint copyOut(byte[] field, byte[] output, ref byte outputLength)
        {
            if (output == null || field.Length > Math.Min(outputLength, output.Length))
            {
                return (uint)Code.MODBUS_CODE_SECURITY_UNEXPECTED_TLV_LENGTH;
            }
            field.CopyTo(output, 0);
            outputLength = (byte)field.Length;
            return 0;
        }

        /// <summary>The first length bytes of data (none of a null array); null when data is shorter.</summary>
        private static byte[] take(byte[] data, uint length)
        {
            return data == null ? (length == 0 ? new byte[0] : null) : length > data.Length ? null : take(data, 0, (int)length);
        }

        private static byte[] take(byte[] data, int start, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, start, part, 0, length);
            return part;
        }

        private static bool same(byte[] field, byte[] expected, uint length)
        {
            if (expected == null || field.Length != length || length > expected.Length)
            {
                return false;
            }
            for (int i = 0; i < length; i++)
            {
                if (field[i] != expected[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static byte[] derive(string password, byte[] salt, int iterationCount)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), salt, iterationCount))
            {
                return pbkdf2.GetBytes(SECRET_SIZE);
            }
        }

        private static byte[] digest(byte label, byte[] clientRandom, byte[] serverRandom, byte[] secret)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(concat(new[] { label }, clientRandom, serverRandom, secret));
            }
        }

        private static byte[] protect(byte[] key, byte[] plain)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = random(KEY_SIZE);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    return concat(aes.IV, encryptor.TransformFinalBlock(plain, 0, plain.Length));
                }
            }
        }

        /// <summary>The deciphered bytes, or null when they cannot be read under this key.</summary>
        private static byte[] unprotect(byte[] key, byte[] body)
        {
            if (body.Length < 2 * KEY_SIZE || body.Length % KEY_SIZE != 0)
            {
                return null;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = take(body, 0, KEY_SIZE);
                try
                {
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        return decryptor.TransformFinalBlock(body, KEY_SIZE, body.Length - KEY_SIZE);
                    }
                }
                catch (CryptographicException)
                {
                    return null;
                }
            }
        }

        private static byte[] random(int size)
        {
            byte[] bytes = new byte[size];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return bytes;
        }

        private static byte[] concat(params byte[][] parts)
        {
            var all = new MemoryStream();
            foreach (byte[] part in parts)
            {
                all.Write(part, 0, part.Length);
            }
            return all.ToArray();
        }
    }
}
