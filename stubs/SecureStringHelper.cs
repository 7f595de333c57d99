// Stand-in for the maker's DLC.ConfigUtility library, which can't be had: turns characters into a
// SecureString and back.
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace DLC.ConfigUtility.Common
{
    public class SecureStringHelper
    {
        public static SecureString GetSecureString(char[] chars)
        {
            SecureString secure = new SecureString();
            foreach (char c in chars)
            {
                secure.AppendChar(c);
            }
            secure.MakeReadOnly();
            return secure;
        }

        public static char[] ConvertToUnsecureString(SecureString secure)
        {
            IntPtr buffer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                char[] chars = new char[secure.Length];
                Marshal.Copy(buffer, chars, 0, chars.Length);
                return chars;
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(buffer);
            }
        }
    }
}
