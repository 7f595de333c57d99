/*
 * Wraps one log4net logger named "log4net" behind a lazily created object whose creation
 * configures log4net from the application's XML config. Each method prefixes the current thread's
 * name, which adds nothing when the thread is unnamed.
 */
using log4net;
using System.Threading;

namespace utils
{
    public class Logger
    {       

        private static Logger S_logger = null;
        private static readonly ILog log = LogManager.GetLogger("log4net");

        private Logger()
        {
            init();
        }

        private void init()
        {
            log4net.Config.XmlConfigurator.Configure();
        }


        /// <summary>
        /// Creates and configures on first call; no lock is taken.
        /// </summary>
        public static Logger getLogger()
        {
            if (S_logger == null)
            {
                S_logger = new Logger();
            }
            return S_logger;
        }

        public void Error(string text)
        {
            // E.g. a thread named "Worker" logs "- Worker - text".
            log.Error("- " + System.Threading.Thread.CurrentThread.Name + " - " + text);    
        }

        public void Warn(string text)
        {
            log.Warn("- " + System.Threading.Thread.CurrentThread.Name + " - " + text);    
        }

        public void Info(string text)
        {
            log.Info("- " + System.Threading.Thread.CurrentThread.Name + " - " + text);    
        }

    }
}
