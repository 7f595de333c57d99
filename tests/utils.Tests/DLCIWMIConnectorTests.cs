/*
 * Tests DLCIWMIConnector against the process-wide WMI repository in System.Management. Connect
 * should succeed for the local machine and return false for another host, logging why.
 * CreateInstance should turn text values into values of their CIM type and store one instance that
 * queries can find. DeleteInstance should empty a class. The repository outlives each test and
 * parallel runs are off for the assembly, so most tests first delete the class they fill.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Xunit;

namespace utils.Tests
{
    public class DLCIWMIConnectorTests
    {
        private static KeyValuePair<string, CimType> Value(string text, CimType type)
        {
            return new KeyValuePair<string, CimType>(text, type);
        }

        [Fact]
        public void ConnectIsTrueLocallyAndFalseAndLoggedForAnotherMachine()
        {
            // A null server name is expected to mean the local machine, like the machine's own
            // name on the next line.
            Assert.True(new DLCIWMIConnector(null).Connect());
            Assert.True(new DLCIWMIConnector(Environment.MachineName).Connect());

            // ManagementScope throws a COMException for any server other than the local machine.
            // Connect is expected to catch it, log the message with its own prefix to standard
            // output and return false.
            string output = ConsoleOutput.Capture(() => Assert.False(new DLCIWMIConnector("unreachable-host").Connect()));
            Assert.Contains("DLCIWMIConnector::Connect : The RPC server is unavailable.", output);
        }

        [Fact]
        public void CreateInstanceStoresOneInstanceWithParsedValuesThatQueriesFind()
        {
            DLCIWMIConnector connector = new DLCIWMIConnector(null);
            // Removes instances left by an earlier test or run, since the repository is kept for
            // the whole process.
            connector.DeleteInstance("DLCI_Server");
            // Every value is given as text with its CIM type, and the checks below expect a real
            // type back: "true" as bool, "443" as ushort, "3" as uint, and the date as a DMTF
            // string.
            connector.CreateInstance("DLCI_Server", new Dictionary<string, KeyValuePair<string, CimType>>
            {
                { "Name", Value("srv1", CimType.String) },
                { "Enabled", Value("true", CimType.Boolean) },
                { "Port", Value("443", CimType.UInt16) },
                { "Retries", Value("3", CimType.UInt32) },
                { "Started", Value("2026-12-14 10:30:00", CimType.DateTime) },
            });

            ManagementObjectCollection all = connector.GetAllAttributesInstances("DLCI_Server");
            Assert.Equal(1, all.Count);
            foreach (ManagementObject instance in all)
            {
                Assert.Equal(true, instance["Enabled"]);
                Assert.Equal((ushort)443, instance["Port"]);
                Assert.Equal(3u, instance["Retries"]);
                // Only the part before the UTC offset is checked, because ToDmtfDateTime adds the
                // local zone's offset (e.g. +060 or +000), which depends on the machine.
                Assert.StartsWith("20261214103000.000000", (string)instance["Started"]);
            }
            // The WHERE test compares the property's text, ignoring case, so srv1 matches and srv2
            // finds nothing.
            Assert.Equal(1, connector.GetInstances("SELECT * FROM DLCI_Server WHERE Name = 'srv1'").Count);
            Assert.Equal(0, connector.GetInstances("SELECT * FROM DLCI_Server WHERE Name = 'srv2'").Count);

            connector.CreateInstance("DLCI_Share", new Dictionary<string, KeyValuePair<string, CimType>>
            {
                { "Name", Value("share1", CimType.String) },
            });
            Assert.Equal(1, connector.GetInstances("SELECT * FROM DLCI_Share").Count);
            // Creating an instance of another class leaves this one's count at one, as instances
            // are kept per class.
            Assert.Equal(1, connector.GetInstances("SELECT * FROM DLCI_Server").Count);
        }

        [Fact]
        public void AValueItsTypeCannotParseThrowsAndStoresNothing()
        {
            DLCIWMIConnector connector = new DLCIWMIConnector(null);
            connector.DeleteInstance("DLCI_Job");
            // "many" can't be parsed as UInt32, so a FormatException is expected. Afterwards the
            // class must hold nothing, not even an instance carrying only the already valid Name.
            Assert.Throws<FormatException>(() => connector.CreateInstance("DLCI_Job", new Dictionary<string, KeyValuePair<string, CimType>>
            {
                { "Name", Value("job1", CimType.String) },
                { "Count", Value("many", CimType.UInt32) },
            }));

            Assert.Equal(0, connector.GetAllAttributesInstances("DLCI_Job").Count);
        }

        [Fact]
        public void DeleteInstanceRemovesTheInstancesOfTheClass()
        {
            DLCIWMIConnector connector = new DLCIWMIConnector(null);
            connector.CreateInstance("DLCI_Temp", new Dictionary<string, KeyValuePair<string, CimType>>
            {
                { "Name", Value("t1", CimType.String) },
            });
            Assert.Equal(1, connector.GetInstances("SELECT * FROM DLCI_Temp").Count);

            connector.DeleteInstance("DLCI_Temp");
            // GetInstances runs after the delete, so an empty result shows the instance is gone.
            Assert.Equal(0, connector.GetInstances("SELECT * FROM DLCI_Temp").Count);
        }
    }
}
