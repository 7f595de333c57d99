using Microsoft.Win32;

namespace utils.Tests
{
    /// <summary>
    /// Writes the Repository key the way the service's installer does, in the view that
    /// RegistryRef's setters write to and its getters then read.
    /// </summary>
    internal static class Installer
    {
        internal static RegistryKey RepositoryKey()
        {
            return Registry.LocalMachine.CreateSubKey(DPAPI.DPAPIUtils.Is64BitMachine
                ? "SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository"
                : "SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
        }

        internal static void SetRepositoryDirectory()
        {
            RepositoryKey().SetValue("RepositoryDirectory", System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
        }
    }
}
