using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace utils.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void ErrorWarnAndInfoReachTheConfiguredAppenderWithThePrefix()
        {
            Logger logger = Logger.getLogger();
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                logger.Error("disk full");
                logger.Warn("disk low");
                logger.Info("disk ok");
            }
            finally
            {
                Console.SetOut(original);
            }
            string thread = System.Threading.Thread.CurrentThread.Name;
            Assert.Contains("ERROR - " + thread + " - disk full", output.ToString());
            Assert.Contains("WARN  - " + thread + " - disk low", output.ToString());
            Assert.Contains("INFO  - " + thread + " - disk ok", output.ToString());
        }
    }
}
