// Stand-in for the native Modbus security library (the TLS-like record, handshake and login
// encoders that ModbusSecurityManager calls). The library is outside code that cannot be had, so
// every encoder and decoder answers MODBUS_CODE_LIBRARY_NOT_FOUND, which ModbusSecurityManager
// hands on to its callers as the result of each secure exchange.
namespace QuaveFen
{
    using System;

    public class NativeModbusSecurity
    {
        public enum E_HANDSHAKE_EXCHANGE_TYPE
        {
            HANDSHAKE_CERTIFICATE_EXCHANGE = 1,
            HANDSHAKE_KEY_EXCHANGE = 2
        }

        private const uint LIBRARY_NOT_FOUND = (uint)ModbusSecurityManager.E_SECURITY_CODE.MODBUS_CODE_LIBRARY_NOT_FOUND;

        private static readonly NativeModbusSecurity instance = new NativeModbusSecurity();

        public static NativeModbusSecurity Instance()
        {
            return instance;
        }

        public uint encode_MdbSecurity_Handshake_Hello(byte[] clientRandom, byte[] sessionId, byte sessionIdLength, byte[] cipherSuites, byte cipherSuitesCount,
            byte[] extensions, byte extensionsCount, byte[] frame, ref uint frameSize)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint decode_MdbSecurity_Handshake_Hello(byte[] frame, uint frameSize, byte[] serverRandom, ref byte serverRandomLength, out byte isResumption,
            byte[] clientId, ref byte clientIdLength)
        {
            isResumption = 0;
            return LIBRARY_NOT_FOUND;
        }

        public uint encode_MdbSecurity_Handshake_Exchange(E_HANDSHAKE_EXCHANGE_TYPE type, byte[] certificate, uint certificateLength, byte[] frame, ref uint frameSize)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint decode_MdbSecurity_Handshake_Exchange(byte[] frame, uint frameSize, E_HANDSHAKE_EXCHANGE_TYPE type, byte[] privateCertificate, uint privateCertificateLength,
            byte[] output, ref byte outputLength)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint encode_MdbSecurity_ChangeCipherState(byte state, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint decode_MdbSecurity_ChangeCipherState(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, byte state)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint encode_MdbSecurity_Handshake_Finished(byte[] hash, byte hashLength, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint decode_MdbSecurity_Handshake_Finished(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, byte[] verifyData, ref ushort verifyDataLength)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint encode_MdbSecurity_Alert(byte level, byte description, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint decode_MdbSecurity_Alert(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, out byte level, out byte description)
        {
            level = 0;
            description = 0;
            return LIBRARY_NOT_FOUND;
        }

        public uint encode_MdbSecurity_Login(string login, byte[] clientRandom, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint decode_MdbSecurity_Login(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, byte[] serverRandom, byte[] loginHash,
            out ushort dataLength)
        {
            dataLength = 0;
            return LIBRARY_NOT_FOUND;
        }

        public uint encode_MdbSecurity_Password(string login, string currentPassword, string newPassword, byte[] clientRandom, byte[] serverRandom, byte[] loginHash,
            ushort dataLength, byte[] message, ref uint messageSize, byte[] dataResult, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint decode_MdbSecurity_Password(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, byte[] message, uint messageSize, byte[] dataResult)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint encode_MdbSecurity_SelectSecurityProfile(string password, byte profileType, ushort iterationCount, byte[] key, byte[] signKey, uint signKeyLength,
            byte[] frame, ref uint frameSize)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint decode_MdbSecurity_SelectSecurityProfile(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint encode_MdbSecurity_ApplicationData(byte[] data, ushort dataLength, byte[] key, byte[] signKey, uint signKeyLength, byte[] frame, ref uint frameSize)
        {
            return LIBRARY_NOT_FOUND;
        }

        public uint decode_MdbSecurity_ApplicationData(byte[] frame, uint frameSize, byte[] key, byte[] signKey, uint signKeyLength, byte[] data, ref ushort dataLength)
        {
            return LIBRARY_NOT_FOUND;
        }
    }
}
