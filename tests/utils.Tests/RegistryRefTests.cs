/*
 * Tests RegistryRef's properties against the Repository key, opened in the view its setters write
 * to. Plain values round-trip. Credentials are stored as other text and read back. The console
 * admin ID splits into user and domain. Missing UserID and Password give defaults and store them.
 * Flags follow their own text rules, and paths read what was stored.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace utils.Tests
{
    public class RegistryRefTests
    {
        private readonly RegistryRef m_registry = RegistryRef.getRegistryRef();
        private readonly RegistryKey m_key = Installer.RepositoryKey();

        public RegistryRefTests()
        {
            // Each test starts with impersonation off, so the setters write as the current user.
            m_registry.EnableImpersonateUser = false;
        }

        [Fact]
        public void PlainValuesRoundTripAndANullCertPathKeepsTheOldOne()
        {
            m_registry.SiteServerHostName = "site.example.test";
            m_registry.ADServer = "dc01";
            m_registry.ADCertPath = "/certs/ad.cer";
            m_registry.ADCertPath = null;

            Assert.Equal("site.example.test", m_registry.SiteServerHostName);
            Assert.Equal("dc01", m_registry.ADServer);
            Assert.Equal("/certs/ad.cer", m_registry.ADCertPath);
        }

        [Fact]
        public void CredentialsAreStoredEncryptedAndReadBack()
        {
            m_registry.ADUserID = "aduser";
            m_registry.CIPassword = "ci-secret";
            m_registry.ADDomain = "ad.example.test";
            m_registry.CIDomain = "CIDOM";
            m_registry.Pwd = "service-secret";

            Assert.Equal("aduser", m_registry.ADUserID);
            Assert.Equal("ci-secret", m_registry.CIPassword);
            Assert.Equal("ad.example.test", m_registry.ADDomain);
            Assert.Equal("CIDOM", m_registry.CIDomain);
            Assert.Equal("service-secret", m_registry.Pwd);
            // Pwd is stored under the value name Password, and no stored text may equal any of the
            // plain values.
            foreach (string name in new[] { "ADUserID", "CIPassword", "ADDomain", "CIDomain", "Password" })
            {
                string stored = (string)m_key.GetValue(name);
                Assert.False(String.IsNullOrEmpty(stored));
                Assert.DoesNotContain(stored, new[] { "aduser", "ci-secret", "ad.example.test", "CIDOM", "service-secret" });
            }
        }

        [Fact]
        public void ConsoleAdminIdSplitsIntoUserAndDomainWhileNoDomainIsStored()
        {
            // With no CIDomain stored, the domain comes from the user ID. "CORP\jdoe" gives user
            // jdoe and domain CORP, and a bare "jdoe" falls back to the machine name.
            m_key.DeleteValue("CIDomain", false);

            m_registry.CIUserID = "CORP\\jdoe";
            Assert.Equal("jdoe", m_registry.CIUserID);
            Assert.Equal("CORP", m_registry.CIDomain);

            m_registry.CIUserID = "jdoe";
            Assert.Equal("jdoe", m_registry.CIUserID);
            Assert.Equal(Environment.MachineName, m_registry.CIDomain);
        }

        [Fact]
        public void MissingUserIdAndPasswordGiveAndStoreTheirDefaults()
        {
            // Once the values are deleted, the first reads must return root and the placeholder
            // and write them to the key, and the second reads find those stored values.
            m_key.DeleteValue("UserID", false);
            m_key.DeleteValue("Password", false);

            Assert.Equal("root", m_registry.UserID);
            Assert.Equal("DEFAULT_PASSWORD_PLACEHOLDER", m_registry.Pwd);
            Assert.NotNull(m_key.GetValue("UserID"));
            Assert.NotNull(m_key.GetValue("Password"));
            Assert.Equal("root", m_registry.UserID);
            Assert.Equal("DEFAULT_PASSWORD_PLACEHOLDER", m_registry.Pwd);
        }

        [Fact]
        public void FlagsFollowTheirTextRules()
        {
            // Each flag has its own text rules. CheckAuthorization and TestConsoleEnabled accept
            // "True " with its trailing space and reject "1". RegisterIDRAC rejects "yes" and
            // accepts "True".
            foreach (Tuple<string, bool> text in new[] { Tuple.Create("True ", true), Tuple.Create("1", false) })
            {
                m_key.SetValue("CheckAuthorization", text.Item1);
                m_key.SetValue("TestConsoleEnabled", text.Item1);
                Assert.Equal(text.Item2, m_registry.CheckAuthorization);
                Assert.Equal(text.Item2, m_registry.TestConsoleEnabled);
            }
            m_key.SetValue("RegisterIDRAC", "yes");
            Assert.False(m_registry.RegisterIDRAC);
            m_key.SetValue("RegisterIDRAC", "True");
            Assert.True(m_registry.RegisterIDRAC);

            m_registry.ADEnable = true;
            Assert.True(m_registry.ADEnable);
            m_registry.ADEnable = false;
            Assert.False(m_registry.ADEnable);
        }

        [Fact]
        public void PathsReadWhatTheInstallerStored()
        {
            // RootDirectory reads the RepositoryDirectory value as stored, trailing slash
            // included.
            m_key.SetValue("RepositoryDirectory", "/opt/provisioning/repository/");
            m_key.SetValue("RemoteInstallPath", "\\\\deploy\\share");

            Assert.Equal("/opt/provisioning/repository/", m_registry.RootDirectory);
            Assert.Equal("\\\\deploy\\share", m_registry.RemoteInstallPath);
        }
    }
}
