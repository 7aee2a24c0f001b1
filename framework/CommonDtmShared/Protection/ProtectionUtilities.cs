using System;
using System.Runtime.InteropServices;
using System.Security;

namespace CommonDtmShared.Protection
{
    /// <summary>Conversions between the plain and the secure form of a drive password.</summary>
    public static class ProtectionUtilities
    {
        /// <summary>The plain text of a secure string; empty for null.</summary>
        public static string ToNormalString(SecureString secureString)
        {
            if (secureString == null)
            {
                return string.Empty;
            }
            IntPtr text = Marshal.SecureStringToGlobalAllocUnicode(secureString);
            try
            {
                return Marshal.PtrToStringUni(text) ?? string.Empty;
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(text);
            }
        }

        /// <summary>A read-only secure string of the text; empty for null.</summary>
        public static SecureString ToSecureString(string text)
        {
            var secure = new SecureString();
            foreach (char character in text ?? string.Empty)
            {
                secure.AppendChar(character);
            }
            secure.MakeReadOnly();
            return secure;
        }
    }
}
