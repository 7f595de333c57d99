using System;
using System.IO;

namespace utils.Tests
{
    /// <summary>
    /// Runs an action with standard output (where the log appender and IIS stand-in write) caught.
    /// </summary>
    internal static class ConsoleOutput
    {
        internal static string Capture(Action action)
        {
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }
    }
}
