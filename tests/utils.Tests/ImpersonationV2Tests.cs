/*
 * Tests ImpersonationV2, and RegistryRef setters that impersonate, by the name
 * WindowsIdentity.GetCurrent reports. Impersonating a local account changes that name until it is
 * undone. An unknown account fails with error code 1326 and leaves the name unchanged. The console
 * admin needs a stored user ID. A setter run with EnableImpersonateUser logs the impersonation and
 * its undo, and restores the original identity even when it throws.
 */
using System;
using System.Security;
using System.Security.Principal;
using DLC.ConfigUtility.Common;
using Xunit;

namespace utils.Tests
{
    public class ImpersonationV2Tests
    {
        private readonly RegistryRef m_registry = RegistryRef.getRegistryRef();
        private readonly string m_originalName = WindowsIdentity.GetCurrent().Name;

        public ImpersonationV2Tests()
        {
            // xUnit makes a new instance for each test, so this runs before every test and starts
            // it with impersonation off.
            m_registry.EnableImpersonateUser = false;
        }

        private static SecureString Password()
        {
            return SecureStringHelper.GetSecureString("any-password".ToCharArray());
        }

        [Fact]
        public void ImpersonatesALocalAccountUntilUndoneAndReportsAnUnknownOne()
        {
            ImpersonationV2 impersonation = new ImpersonationV2("test");

            Assert.True(impersonation.impersonateUser("nobody", "", Password()));
            Assert.Equal("nobody", WindowsIdentity.GetCurrent().Name);
            impersonation.impersonateUserUndo();
            Assert.Equal(m_originalName, WindowsIdentity.GetCurrent().Name);

            // The failed attempt must leave the identity unchanged and keep a failure code for
            // getLastErrorCode.
            Assert.False(impersonation.impersonateUser("no-such-account", "CORP", Password()));
            Assert.Equal(1326, impersonation.getLastErrorCode());
            Assert.Equal(m_originalName, WindowsIdentity.GetCurrent().Name);
        }

        [Fact]
        public void ConsoleAdminNeedsAStoredUserId()
        {
            m_registry.CIPassword = "ci-secret";
            ImpersonationV2 impersonation = new ImpersonationV2();

            // The password is stored, so the empty user ID alone makes impersonateConsoleAdmin
            // fail.
            m_registry.CIUserID = "";
            Assert.False(impersonation.impersonateConsoleAdmin());

            m_registry.CIUserID = "root";
            Assert.True(impersonation.impersonateConsoleAdmin());
            impersonation.impersonateUserUndo();
        }

        [Fact]
        public void SetterWithImpersonationWritesAsTheConsoleAdminAndRestoresTheIdentity()
        {
            m_registry.CIUserID = "root";
            m_registry.CIPassword = "ci-secret";
            m_registry.EnableImpersonateUser = true;
            try
            {
                // The captured log must show the impersonation and its undo around the registry
                // write.
                string log = ConsoleOutput.Capture(() => m_registry.SiteServerHostName = "admin-written.example.test");

                Assert.Contains("impersonateConsoleAdmin(): SUCCESSFUL", log);
                Assert.Contains("impersonateUserUndo(): Executed.", log);
            }
            finally
            {
                // Switched off in finally so that a failed assertion does not leave later tests
                // impersonating.
                m_registry.EnableImpersonateUser = false;
            }
            // Read back only after impersonation is off, so the value written as the console admin
            // must be visible to the current user.
            Assert.Equal("admin-written.example.test", m_registry.SiteServerHostName);
            Assert.Equal(m_originalName, WindowsIdentity.GetCurrent().Name);
        }

        [Fact]
        public void SetterThatThrowsWhileImpersonatingStillRestoresTheIdentity()
        {
            m_registry.CIUserID = "nobody";
            m_registry.CIPassword = "ci-secret";
            m_registry.EnableImpersonateUser = true;
            try
            {
                // The null value makes the setter throw while impersonating nobody, and the
                // identity must already be restored when the exception arrives.
                Assert.ThrowsAny<Exception>(() => m_registry.SiteServerHostName = null);
                Assert.Equal(m_originalName, WindowsIdentity.GetCurrent().Name);
            }
            finally
            {
                m_registry.EnableImpersonateUser = false;
            }
        }

        [Fact]
        public void RootIsAnAdministrator()
        {
            // Passes only when the tests run as root.
            Assert.True(ImpersonationV2.isCurrentUserAdmin());
        }
    }
}
