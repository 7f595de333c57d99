using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security;

namespace utils
{
    /// <summary>
    /// Impersonates a Windows account through LogonUser and DuplicateToken. Pair each successful
    /// impersonate call with impersonateUserUndo.
    /// </summary>
    public class ImpersonationV2
    {

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int LogonUser(String lpszUserName,String lpszDomain,String lpszPassword,int dwLogonType,int dwLogonProvider,ref IntPtr phToken);
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int DuplicateToken(IntPtr hToken, int impersonationLevel, ref IntPtr hNewToken);
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool RevertToSelf();
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        public const int LOGON32_LOGON_INTERACTIVE = 2;
        public const int LOGON32_LOGON_NETWORK     = 3;
        public const int LOGON32_LOGON_SERVICE     = 5;

        public const int LOGON32_PROVIDER_DEFAULT  = 0;


        /// <summary>
        /// encapsulation belongs to object which encapslates impersonation.
        /// This is basically tagging this execution to enable tracking, not an ownership like encapsulation 
        /// </summary>
        private int m_lastErrorCode;
        private WindowsImpersonationContext m_impersonationContext;
        private string m_tag;   



        public ImpersonationV2()
        {
            m_tag = String.Empty;
        }

        public ImpersonationV2(string tag)
        {
             m_tag = "(" + tag + "): ";
         
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns>true if impersonate successful</returns>
        public bool impersonateConsoleAdmin()
        {

            //Get username pw, domain name from registry
            string adminUserName    = RegistryRef.getRegistryRef().CIUserID;
            // CIPassword is assumed to be non-null; a null value throws here before the user ID is
            // checked.
            SecureString adminPW    = DLC.ConfigUtility.Common.SecureStringHelper.GetSecureString(RegistryRef.getRegistryRef().CIPassword.ToCharArray());
            string CIDomainName     = RegistryRef.getRegistryRef().CIDomain;

            // An empty domain is allowed; only the user name is required.
            if (String.IsNullOrEmpty(adminUserName))
            {
                Logger.getLogger().Error(m_tag + "impersonateConsoleAdmin(): Admin User ID NOT DEFINED.");
                return false;
            }

            bool success = impersonateUser(adminUserName, CIDomainName, adminPW);

            if (success)
            {
                // The account name is logged only when extended debug is on.
                string username = WindowsIdentity.GetCurrent().Name;
                if (RegistryRef.getRegistryRef().ExtendedDebugEnabled)
                {
                    Logger.getLogger().Info(m_tag + "impersonateConsoleAdmin(): SUCCESSFUL: " + username);
                }
                else
                {
                    Logger.getLogger().Info(m_tag + "impersonateConsoleAdmin(): SUCCESSFUL.");
                }
            }
            else
            {
                Logger.getLogger().Error(m_tag + "impersonateConsoleAdmin(): NOT SUCCESSFUL: Error Code: " + getLastErrorCode());
            }
            return success;
        }
        /// <summary>
        /// This method will impersonate the user.
        /// The trick is that we don't want to impersonate the user until we hit the db.  When you impersonate,
        /// that means all dlc and mpf action is impersonated.  This is bad because the user does not have permission to do many things.
        /// Therefore, make sure you encapsulate any database connection calls with this class.
        /// Once we return from the database we want to revert back.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="domain"></param>
        /// <param name="password"></param>
        /// <returns>true if impersonation successful</returns>
        public bool impersonateUser(string userName, string domain, SecureString password)
        {
            // Locking on the type serializes impersonation across all instances, because
            // RevertToSelf and Impersonate change the calling thread's identity.
            lock (typeof (ImpersonationV2))
            {
                IntPtr tokenHandle  =  IntPtr.Zero;
                IntPtr dupeTokenHandle = IntPtr.Zero;

                // To start impersonation, make sure we are using the security context
                // of the process itself we will be called in.
                if (RevertToSelf())
                {
                    // The password is turned back into a managed string here, and that plain copy
                    // stays in memory until collected.
                    int rVal = LogonUser(
                            userName
                            , domain
                            , new string(DLC.ConfigUtility.Common.SecureStringHelper.ConvertToUnsecureString(password))
                            , LOGON32_LOGON_INTERACTIVE
                            , LOGON32_PROVIDER_DEFAULT
                            , ref tokenHandle
                            );
                    // The error code is read right after LogonUser, before logging can overwrite it.
                    int lastErrorCode = Marshal.GetLastWin32Error();
                    Logger.getLogger().Info("LogonUser: returnValue=" + rVal);

                    // LogonUser returns nonzero on success.
                    if (rVal != 0)
                    {
                        // The constant value 2 is passed as the impersonation level, which selects
                        // SecurityImpersonation.
                        if (DuplicateToken(tokenHandle, LOGON32_LOGON_INTERACTIVE, ref dupeTokenHandle) != 0)
                        {
                            WindowsIdentity impersonatedIdentity = new WindowsIdentity(dupeTokenHandle);
                            m_impersonationContext = impersonatedIdentity.Impersonate();
                            if (m_impersonationContext != null)
                            {
                                // The impersonation keeps its own reference, so both handles can
                                // be closed once it has started.
                                CloseHandle(tokenHandle);
                                CloseHandle(dupeTokenHandle);
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // only set error code if the logon failed.
                        m_lastErrorCode = lastErrorCode;
                    }
                }
                // Failure path: closes whichever handles were opened. If RevertToSelf fails, no
                // logon is attempted and the error code is left unchanged.
                if (tokenHandle != IntPtr.Zero)
                    CloseHandle(tokenHandle);
                if (dupeTokenHandle != IntPtr.Zero)
                    CloseHandle(dupeTokenHandle);

                return false;
            }
        }

        public void impersonateUserUndo()
        {
            lock (typeof(ImpersonationV2))
            {
                // Calling this without an active impersonation is harmless and only logs.
                if (m_impersonationContext == null)
                {
                    string username = WindowsIdentity.GetCurrent().Name;
                    Logger.getLogger().Info(m_tag + "impersonateUserUndo(): Impersonation context did not exist: Identity: " + username);
                    return;
                }
                // The context is not cleared, so a second Undo call runs again.
                m_impersonationContext.Undo();
                string userNameCurrent = WindowsIdentity.GetCurrent().Name;
                Logger.getLogger().Info(m_tag + "impersonateUserUndo(): Executed. Identity: " + userNameCurrent);
            }
        }


        /// <summary>
        /// Holds the Win32 error from the last failed LogonUser call. It is 0 if none has failed.
        /// </summary>
        public int getLastErrorCode()
        {
            return m_lastErrorCode;
        }

        public static bool isCurrentUserAdmin()
        {

            //Principal object allows access to check if the current user has administrative permissions.
            // This sets the policy for the whole AppDomain, so Thread.CurrentPrincipal becomes a
            // WindowsPrincipal and the cast below holds. The policy has no effect if a principal
            // was already attached to the thread.
            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            WindowsPrincipal currentProcess = (WindowsPrincipal)System.Threading.Thread.CurrentPrincipal;
            return currentProcess.IsInRole(WindowsBuiltInRole.Administrator);
        }


    }
}
