using System;
using Microsoft.Win32;
using utils;

namespace Example
{
    /// <summary>
    /// Uses the library the way the provisioning service does: the installer's settings first,
    /// then registry writes as the console admin, an error code lookup and a log line.
    /// Arguments: the console admin's user ID and password (default: root and secret).
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string userId = args.Length > 0 ? args[0] : "root";
            string password = args.Length > 1 ? args[1] : "secret";

            // The installer's part, written in the view that RegistryRef's setters write to.
            Registry.LocalMachine.CreateSubKey(DPAPI.DPAPIUtils.Is64BitMachine
                    ? "SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository"
                    : "SOFTWARE\\TORRITIX\\Provisioning Service\\Repository")
                .SetValue("RepositoryDirectory", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            RegistryRef registry = RegistryRef.getRegistryRef();
            registry.EnableImpersonateUser = false;
            registry.CIUserID = userId;
            registry.CIPassword = password;

            // The service's part: these writes run as the console admin.
            registry.EnableImpersonateUser = true;
            registry.SiteServerHostName = Environment.MachineName;
            registry.CheckAuthorization = true;
            Console.WriteLine("SiteServerHostName: " + registry.SiteServerHostName);
            Console.WriteLine("CheckAuthorization: " + registry.CheckAuthorization);
            Console.WriteLine("CIDomain: " + registry.CIDomain);

            Error error = ErrorCodeDAO.getDAO().getErrorCode(Error.ErrorCode.NOT_FOUND);
            Logger.getLogger().Info("Error " + (int)error.ECode + ": " + error.ErrorDescription);
            Console.WriteLine("NOT_FOUND: " + error.ErrorDescription);
        }
    }
}
