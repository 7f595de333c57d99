/*
 * Reads and writes configuration values kept under one registry key in HKEY_LOCAL_MACHINE, through
 * a single shared instance that getRegistryRef creates on first use. Each getter opens the key
 * read-only at the plain SOFTWARE path, falls back to the Wow6432Node path when that fails, and
 * then reads one named value; some values pass through DPAPI.Decrypt, and a missing key or value
 * usually yields null, false or an empty string. Each setter chooses one of the two paths from
 * DPAPIUtils.Is64BitMachine, creates or opens the key for writing, and stores the value, some of
 * them through DPAPI.Encrypt. All setters except CheckCertificate wrap the write in
 * impersonateConsoleAdmin and impersonateUserUndo while b_ImpersonateUser is true. init runs once
 * per instance from the constructors; it builds the impersonator and only logs what it finds in
 * the registry.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using DPAPI;
using System.Web;

namespace utils
{
    public class RegistryRef
    {
        /// <summary>
        /// The one shared instance. It stays null until the first getRegistryRef call, and that
        /// call and every later one return this same object.
        /// </summary>
        private static RegistryRef S_registry;

        /// <summary>
        /// Created by init while b_ImpersonateUser still holds its initial true, so it exists
        /// unless init threw before reaching it. The setters use it only while the flag is true.
        /// </summary>
        private ImpersonationV2 m_impersonator;
        /// <summary>
        /// Starts true and changes only through EnableImpersonateUser. It decides whether each
        /// setter except CheckCertificate switches identity around its registry write.
        /// </summary>
        private bool b_ImpersonateUser = true;

        /// <summary>
        /// This is the constructor getRegistryRef uses, so the shared instance always starts with
        /// impersonation enabled.
        /// </summary>
        private RegistryRef()
        {
            init();
        }

        /// <summary>
        /// init runs before the flag is assigned, so the impersonator is built even when
        /// impersonateUser is false. The flag then only stops the setters from calling it.
        /// </summary>
        private RegistryRef(bool impersonateUser)
        {
            init();
            EnableImpersonateUser = impersonateUser;
        }

        /// <summary>
        /// Write-only, and each assignment is logged. Setting it to false on the shared instance
        /// makes every later write from any caller run under the current thread identity.
        /// </summary>
        public bool EnableImpersonateUser
        {
            set
            {
                b_ImpersonateUser = value;
                Logger.getLogger().Info("b_ImpersonateUser SET = " + b_ImpersonateUser);
            }
        }

        /// <summary>
        /// Builds the impersonator, logs the application's physical path, and checks that the
        /// repository key and its InstallData value exist. It never writes to the registry. Any
        /// exception is logged and swallowed, so construction cannot fail here, and the instance
        /// keeps whatever state was set before the throw.
        /// </summary>
        private void init()
        {
            try
            {
                if (b_ImpersonateUser)
                {
                    // This runs before any early return, so a missing registry key still leaves
                    // m_impersonator assigned.
                    m_impersonator = new ImpersonationV2();
                }     

                String applicationPath = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath;
                Logger.getLogger().Info("RegistryRef: init(): ApplicationPhysicalPath is " + applicationPath);

                // This is a read-only open. A null result means the key is absent or could not be
                // opened, and in that case the second path is tried.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    // The fallback order used here, plain path first and Wow6432Node second, is
                    // repeated in every getter below.
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");

                    if (rk == null)
                    {
                        Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist or could not be opened.\n");
                        // Without the key nothing more can be checked. The instance is still
                        // usable, because each property repeats the lookup on its own.
                        return;
                    }
                }

                // InstallData is the same value the EntropyString property reads and writes,
                // without any encryption.
                if (rk.GetValue("InstallData") == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): InstallData registry key IS null.");
                    // DPAPI.EntropyString is read here only to choose a log line; nothing is
                    // stored.
                    if (!String.IsNullOrEmpty(DPAPI.DPAPI.EntropyString))
                    {
                        Logger.getLogger().Info("RegistryRef: init(): InstallData registry key value set.");
                    }
                }
                else
                {
                    Logger.getLogger().Info("RegistryRef: init(): InstallData registry key IS NOT null.");

                }
            }
            catch (Exception ex)
            {
                // Swallowing the exception keeps getRegistryRef from throwing. Registry problems
                // then show up when the properties access the key.
                Logger.getLogger().Error("RegistryRef: init(): " + ex.ToString());
            }
        }

        public static void setRootDirectory()
        {
        }

        /// <summary>
        /// Lazy creation: the first call builds the instance through the parameterless constructor
        /// and stores it in S_registry, and every later call returns that object without running
        /// init again.
        /// </summary>
        public static RegistryRef getRegistryRef()
        {
            if (S_registry != null)
            {
                return S_registry;
            }

            S_registry = new RegistryRef();
          
            return S_registry;
        }

        public string RootDirectory
        {
            get
            {
                // Returns the RepositoryDirectory value as stored, without decryption. It is null
                // when the key or the value is missing, and a non-string value makes the cast
                // throw InvalidCastException.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return null;
                    }
                }
                return (String)rk.GetValue("RepositoryDirectory");
            }
        }

        public string UserID
        {
            get
            {
                // The getter decrypts the stored UserID. When that value is absent, it writes a
                // default through the setter and returns it, so a read can create registry data
                // and switch identity.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return null;
                    }
                }

                String userName = (string)rk.GetValue("UserID");
                
                if (userName == null)
                {
                    // Going through the setter encrypts the default and applies the impersonation
                    // rules. The next read then takes the Decrypt path and yields "root" again.
                    UserID = "root";
                    return "root";
                }

                return DPAPI.DPAPI.Decrypt(userName);
            }

            set
            {
                // Impersonation starts before the try, so if impersonateConsoleAdmin throws, the
                // undo in finally is never reached. Once inside the try, the undo runs even when
                // CreateSubKey or SetValue throws.
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    RegistryKey R_Key;
                    // Setters write to exactly one path, chosen by machine bitness, while getters
                    // probe both paths. On a 64-bit machine a value is written under the explicit
                    // Wow6432Node path, and the getters reach it through their fallback.
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        // CreateSubKey opens the key for writing when it exists and creates the
                        // whole missing chain when it does not.
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    // The value is stored as DPAPI.Encrypt output, the same form the getter passes
                    // back to DPAPI.Decrypt.
                    R_Key.SetValue("UserID", DPAPI.DPAPI.Encrypt(value));
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public Boolean RegisterIDRAC
        {
            get
            {
                // There is no setter, and the value is parsed with Boolean.Parse. That accepts
                // "true" or "false" in any letter case with surrounding whitespace, so " TRUE "
                // gives true, while "yes" throws FormatException and the catch turns it into
                // false.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return false;
                    }
                }

                object reg = rk.GetValue("RegisterIDRAC");
                if (reg == null)
                {
                    return false;
                }
                // The cast sits outside the try, so a non-string registry value such as a DWORD
                // throws InvalidCastException to the caller instead of giving false.
                string RegisterItem = (string)reg;

                if (RegisterItem == null)
                {
                    return false;
                }
                try{
                    return Boolean.Parse(RegisterItem);
                }
                catch(Exception)
                {
                    return false;
                }
            }
        }

        public string RemoteInstallPath
        {
            get
            {
                // Unlike the other string getters, this one returns an empty string rather than
                // null when the key or the value is missing.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return string.Empty;
                    }
                }
                // ToString accepts any stored type, so a DWORD 5 is returned as "5" instead of
                // throwing as a string cast would.
                object rip = rk.GetValue("RemoteInstallPath");
                if (rip != null)
                    return rip.ToString();
                else
                    return string.Empty;
            }
        }

        public string ADUserID
        {
            get
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return null;
                    }
                }

                // The raw value goes to DPAPI.Decrypt even when it is missing, so for an absent
                // ADUserID the result is whatever Decrypt returns for null.
                return DPAPI.DPAPI.Decrypt((string)rk.GetValue("ADUserID"));
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    // This is stored encrypted, which matches the Decrypt call in the getter.
                    R_Key.SetValue("ADUserID", DPAPI.DPAPI.Encrypt(value));
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public string CIUserID
        {
            get
            {
                // The getter does not return the stored value whole; it returns the part of the
                // decrypted CIAdminID after the first backslash. After setting "DOM\svc", a read
                // gives "svc", and CIDomain can derive "DOM" from the same stored value.
                return getUserFromUserID();
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                    // The log line sits inside the impersonation branch, so nothing is logged when
                    // the flag is false.
                    Logger.getLogger().Info("b_ImpersonateUser=" + b_ImpersonateUser);
                }
                try
                {
                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    // The value name CIAdminID differs from the property name. getUserFromUserID
                    // and getDomainFromUserID both read this same encrypted value.
                    R_Key.SetValue("CIAdminID", DPAPI.DPAPI.Encrypt(value));
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public string CIPassword
        {
            get
            {
                // CIPassword is stored encrypted by the setter and decrypted here. A missing value
                // reaches Decrypt as null, as in ADUserID.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return null;
                    }
                }

                return DPAPI.DPAPI.Decrypt((string)rk.GetValue("CIPassword"));
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                } 
                try
                {
                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    R_Key.SetValue("CIPassword", DPAPI.DPAPI.Encrypt(value));
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public string CIDomain
        {
            get
            {
                // An explicitly stored CIDomain takes priority. Without one, the domain comes from
                // CIAdminID: with no CIDomain, CIAdminID "DOM\svc" gives "DOM", and CIAdminID
                // "svc" gives Environment.MachineName.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return null;
                    }
                }

                //if no domain is registered, the domain is taken from the userid
                string domain = (string)rk.GetValue("CIDomain");
                // Emptiness is tested on the encrypted text, before decryption.
                if (String.IsNullOrEmpty(domain))
                {
                    return getDomainFromUserID();
                }

                return DPAPI.DPAPI.Decrypt(domain);
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    // This is stored encrypted. Once CIDomain holds a non-empty value, the getter
                    // no longer falls back to CIAdminID.
                    R_Key.SetValue("CIDomain", DPAPI.DPAPI.Encrypt(value));
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts CIAdminID and returns the user part. The result is null when the key is missing
        /// or the decrypted text is null or empty, and the whole text when it has no backslash.
        /// </summary>
        private String getUserFromUserID()
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
            if (rk == null)
            {
                Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    return null;
                }
            }

            string domainUser = DPAPI.DPAPI.Decrypt((string)rk.GetValue("CIAdminID"));
            if (String.IsNullOrEmpty(domainUser))
            {
                return null;
            }

            // Only the first backslash counts. "DOM\svc" gives "svc", "A\B\svc" gives "B\svc", and
            // "DOM\" gives an empty string.
            int index = domainUser.IndexOf('\\');
            if (index < 0)
            {
                return domainUser;
            }

            String user = domainUser.Substring(index+1);
            return user;
        }

        /// <summary>
        /// Decrypts CIAdminID and returns the domain part, using the same lookup and null results
        /// as getUserFromUserID.
        /// </summary>
        private String getDomainFromUserID()
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
            if (rk == null)
            {
                Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    return null;
                }
            }

            string domainUser = DPAPI.DPAPI.Decrypt((string)rk.GetValue("CIAdminID"));
            if (String.IsNullOrEmpty(domainUser))
            {
                return null;
            }

            // The split is at the first backslash. "DOM\svc" gives "DOM", and "\svc" has index 0,
            // so Substring(0, 0) returns an empty string.
            int index = domainUser.IndexOf('\\');
            if (index < 0)
            {
                // A name without a domain prefix gets the local machine name as its domain.
                return System.Environment.MachineName;
            }

            String user = domainUser.Substring(0,index);
            return user;
        }

        public string ADDomain
        {
            get
            {
                // ADDomain is stored encrypted and decrypted symmetrically. A missing value
                // reaches Decrypt as null.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return null;
                    }
                }

                return DPAPI.DPAPI.Decrypt((string)rk.GetValue("ADDomain"));
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    R_Key.SetValue("ADDomain", DPAPI.DPAPI.Encrypt(value));
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public string ADCertPath
        {
            get
            {
                // ADCertPath is stored and read as plain text, with no DPAPI step.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return null;
                    }
                }

                return (string)rk.GetValue("ADCertPath");
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    // A null value leaves any existing ADCertPath untouched instead of clearing
                    // it. The key itself is still created or opened above this check.
                    if (value != null)
                    {
                        R_Key.SetValue("ADCertPath", value);
                    }
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public string SiteServerHostName
        {
            get
            {
                // SiteServerHostName is plain text in both directions.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return null;
                    }
                }

                return (string)rk.GetValue("SiteServerHostName");
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    // SetValue rejects null with ArgumentNullException, and the finally block
                    // still undoes impersonation after that.
                    R_Key.SetValue("SiteServerHostName", value);
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public string EntropyString
        {
            get
            {
                // This reads the raw InstallData value, the same one init checks, with no DPAPI
                // step. It is null when the key or the value is missing.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return null;
                    }
                }

                return (string)rk.GetValue("InstallData");
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    // The value is written as given, not encrypted, unlike the identity and
                    // password values.
                    R_Key.SetValue("InstallData", value);
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public string ADServer
        {
            get
            {
                // ADServer is stored and read as plain text; a null value makes SetValue throw.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return null;
                    }
                }

                return (string)rk.GetValue("ADServer");
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    R_Key.SetValue("ADServer", value);
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public Boolean ADEnable
        {
            get
            {
                // The setter stores a bool, and SetValue writes a bool as the string "True" or
                // "False". The getter casts that back to string and parses it without regard to
                // letter case.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return false;
                    }
                }

                string bValue = (string)rk.GetValue("ADEnable");
                if (String.IsNullOrEmpty(bValue))
                {
                    return false;
                }
                Boolean enabled;
                // The result of TryParse is ignored. On failure, enabled keeps false, so "on" or
                // "1" reads as false, while "True" reads as true.
                Boolean.TryParse(bValue, out enabled);
                return enabled;
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    // Passing the bool as an object stores its ToString text as a string value.
                    // This matches the string cast in the getter.
                    R_Key.SetValue("ADEnable", value);
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public string Pwd
        {
            get
            {
                // The Password value is decrypted on read. When the key is missing in both places,
                // or the value is missing, a fixed default is written through the setter and
                // returned.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        // The setter's CreateSubKey creates the key on the path picked by
                        // Is64BitMachine. After this first read, the key and an encrypted Password
                        // both exist.
                        Pwd = "DEFAULT_PASSWORD_PLACEHOLDER";
                        return "DEFAULT_PASSWORD_PLACEHOLDER";
                    }
                }

                String pwd = (string)rk.GetValue("Password");

                if (pwd == null)
                {
                    Pwd = "DEFAULT_PASSWORD_PLACEHOLDER";
                    return "DEFAULT_PASSWORD_PLACEHOLDER";
                }

                // Only a stored value is decrypted; the default above is returned directly without
                // a round trip.
                return DPAPI.DPAPI.Decrypt(pwd);
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    R_Key.SetValue("Password", DPAPI.DPAPI.Encrypt(value));
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public Boolean CheckAuthorization
        {
            get
            {
                // The value is true only when the lowercased, trimmed text equals "true". So "
                // TRUE " gives true, while "1", "yes", an empty value or a missing value give
                // false.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                        return false;
                }

                string validate = (string)rk.GetValue("CheckAuthorization");
                if (String.IsNullOrEmpty(validate))
                    return false;

                return validate.ToLower().Trim().Equals("true");
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    // The setter writes lowercase literals, so the value always matches the
                    // getter's comparison.
                    string strValidate = (value) ? "true" : "false";

                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    R_Key.SetValue("CheckAuthorization", strValidate);
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public Boolean ExtendedDebugEnabled
        {
            get
            {
                // This flag is read-only here and uses the same text rule as CheckAuthorization.
                // It is false when the key or the value is missing.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return false;
                    }
                }

                string bValue = (string)rk.GetValue("ExtendedDebugEnabled");
                if (String.IsNullOrEmpty(bValue))
                {
                    return false;
                }
                return bValue.ToLower().Trim().Equals("true");
            }
        }

        public Boolean RPSI
        {
            get
            {
                // RPSI is read-only and follows the same text rule: only a value equal to "true"
                // after lowercasing and trimming counts as true.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return false;
                    }
                }

                string bValue = (string)rk.GetValue("RPSI");
                if (String.IsNullOrEmpty(bValue))
                {
                    return false;
                }
                return bValue.ToLower().Trim().Equals("true");
            }
        }

        public Boolean TestConsoleEnabled
        {
            get
            {
                // This getter uses the same lowercase-and-trim comparison as CheckAuthorization.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                    {
                        return false;
                    }
                }

                string bValue = (string)rk.GetValue("TestConsoleEnabled");
                if (String.IsNullOrEmpty(bValue))
                {
                    return false;
                }
                return bValue.ToLower().Trim().Equals("true");
            }
            set
            {
                if (b_ImpersonateUser)
                {
                    m_impersonator.impersonateConsoleAdmin();
                }
                try
                {
                    // Lowercase literals round-trip with the getter's comparison.
                    string strValidate = (value) ? "true" : "false";

                    RegistryKey R_Key;
                    if (DPAPI.DPAPIUtils.Is64BitMachine)
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    }
                    else
                    {
                        R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                    }

                    R_Key.SetValue("TestConsoleEnabled", strValidate);
                }
                finally
                {
                    if (b_ImpersonateUser)
                    {
                        m_impersonator.impersonateUserUndo();
                    }
                }
            }
        }

        public Boolean CheckCertificate
        {
            get
            {
                // The getter applies the same rule as CheckAuthorization: missing, empty or any
                // text other than "true" gives false.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                if (rk == null)
                {
                    Logger.getLogger().Info("RegistryRef: init(): Root registry key does not exist in 32 bit or could not be opened. Trying WOW6432Node now...\n");
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                    if (rk == null)
                        return false;
                }

                string validate = (string)rk.GetValue("CheckCertificate");
                if (String.IsNullOrEmpty(validate))
                    return false;

                return validate.ToLower().Trim().Equals("true");
            }
            set
            {
                // This setter has no impersonation wrapper and ignores b_ImpersonateUser, so the
                // write always runs under the calling thread's own identity.
                string strValidate = (value) ? "true" : "false";

                RegistryKey R_Key;
                if (DPAPI.DPAPIUtils.Is64BitMachine)
                {
                    R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\TORRITIX\\Provisioning Service\\Repository");
                }
                else
                {
                    R_Key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\TORRITIX\\Provisioning Service\\Repository");
                }

                R_Key.SetValue("CheckCertificate", strValidate);
            }
        }
    }
}
