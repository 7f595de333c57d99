// Stand-in for the maker's DPAPI library, which can't be had: Encrypt and Decrypt protect text
// with the Windows data protection API (ProtectedData, machine scope) and the InstallData value as
// entropy.
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace DPAPI
{
    public class DPAPI
    {
        private const string RepositoryKey = "SOFTWARE\\TORRITIX\\Provisioning Service\\Repository";
        private const string Wow64RepositoryKey = "SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository";

        /// <summary>
        /// The InstallData value of the Repository key, native view first. When it is missing, a
        /// random one is made and stored in the view that RegistryRef's setters write to.
        /// </summary>
        public static string EntropyString
        {
            get
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(RepositoryKey) ?? Registry.LocalMachine.OpenSubKey(Wow64RepositoryKey);
                string entropy = rk == null ? null : (string)rk.GetValue("InstallData");
                if (String.IsNullOrEmpty(entropy))
                {
                    byte[] random = new byte[32];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(random);
                    }
                    entropy = Convert.ToBase64String(random);
                    Registry.LocalMachine.CreateSubKey(DPAPIUtils.Is64BitMachine ? Wow64RepositoryKey : RepositoryKey).SetValue("InstallData", entropy);
                }
                return entropy;
            }
        }

        public static string Encrypt(string text)
        {
            if (text == null)
            {
                return null;
            }
            byte[] cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), Encoding.UTF8.GetBytes(EntropyString), DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(cipher);
        }

        public static string Decrypt(string text)
        {
            if (text == null)
            {
                return null;
            }
            byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(text), Encoding.UTF8.GetBytes(EntropyString), DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(plain);
        }
    }

    public class DPAPIUtils
    {
        public static bool Is64BitMachine
        {
            get { return Environment.Is64BitOperatingSystem; }
        }
    }
}

// utils.cs names this namespace and uses nothing from it.
namespace DLC.DPAPI
{
}
