/*
 * Turns off parallel runs for the whole test assembly. Checks that Error, Warn and Info each reach
 * standard output as level, thread name and message.
 */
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
            string output = ConsoleOutput.Capture(() =>
            {
                logger.Error("disk full");
                logger.Warn("disk low");
                logger.Info("disk ok");
            });
            string thread = System.Threading.Thread.CurrentThread.Name;
            Assert.Contains("ERROR - " + thread + " - disk full", output);
            // WARN and INFO are padded with a space to the five characters of ERROR.
            Assert.Contains("WARN  - " + thread + " - disk low", output);
            Assert.Contains("INFO  - " + thread + " - disk ok", output);
        }
    }
}
