using System;
using System.IO;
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

            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                IISHelper.Instance.RecycleAppPool("Provisioning");
                IISHelper.Instance.RecycleAppPool("provisioning");
                IISHelper.Instance.RecycleAppPool("Unknown");
            }
            finally
            {
                Console.SetOut(original);
            }
            Assert.Equal(new[] { "Recycled application pool Provisioning" },
                output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
