using System.Collections.Generic;
using System.Linq;

namespace RENLAVO.DTSProtocol.Requests.Protection_Access
{
    public class PasswordEncryptionUtility
    {
        /// <summary>
        /// Encrypts the new and old password attached with the sessionID
        /// </summary>
        /// <param name="newPwd">new password</param>
        /// <param name="oldPwd">old password</param>
        /// <param name="sessionId">sessionId</param>
        /// <returns>"Encrypted word"</returns>
        public static byte[] GetEncryptedPwd(string newPwd, string oldPwd, byte sessionId)
        {
            List<byte> newPwdWord = new List<byte>();
            // Either password longer than six characters yields an empty array, not null;
            // otherwise the result is always 12 bytes, the new password before the old.
            if (newPwd.Length <= 6 && oldPwd.Length <= 6)
            {
                newPwdWord.AddRange(EncryptPassword(newPwd, sessionId));
                newPwdWord.AddRange(EncryptPassword(oldPwd, sessionId));
            }
            return newPwdWord.ToArray();
        }

        /// <summary>
        /// Encrypts the given password
        /// </summary>
        /// <param name="password">password to encrypt</param>
        /// <param name="sessionId">sessionID</param>
        /// <returns>"encrypted password word" </returns>
        public static byte[] EncryptPassword(string password, byte sessionId)
        {
            byte[] encryptedWord = new byte[6];
            // Short passwords are padded on the right with '0' characters up to six; characters
            // past the sixth are never encoded.
            while (password.Length < 6)
                password = password.Insert(password.Length, "0");
            // Even positions are XORed with the session id and odd positions with its complement,
            // keeping only the low byte. For example, id 0x12 turns '0' (0x30) into 0x22 at an
            // even position and 0xDD at an odd one.
            for (int word = 0; word < 6; word++)
                encryptedWord[word] =
                    (byte)
                        (word % 2 != 0
                            ? password[word] ^ (ushort)~sessionId
                            : password[word] ^ sessionId);
            return encryptedWord;
        }
    }
}
