/*
 * Adds two pools to ServerManager and commits them, so the ServerManager that IISHelper makes sees
 * them. The captured output then shows RecycleAppPool recycles only an exact, case-sensitive name
 * match: "provisioning" and "Unknown" recycle nothing.
 */
using System;
using Microsoft.Web.Administration;
using Xunit;

namespace utils.Tests
{
    public class IISHelperTests
    {
        [Fact]
        public void RecycleAppPoolRecyclesOnlyThePoolWhoseNameMatchesExactly()
        {
            ServerManager host = new ServerManager();
            host.ApplicationPools.Add("DefaultAppPool");
            host.ApplicationPools.Add("Provisioning");
            host.CommitChanges();

            string output = ConsoleOutput.Capture(() =>
            {
                IISHelper.Instance.RecycleAppPool("Provisioning");
                IISHelper.Instance.RecycleAppPool("provisioning");
                IISHelper.Instance.RecycleAppPool("Unknown");
            });
            Assert.Equal(new[] { "Recycled application pool Provisioning" },
                output.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
