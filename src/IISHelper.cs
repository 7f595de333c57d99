/*
 * Shared helper, created once under double-checked locking, that recycles an IIS application pool
 * by name through ServerManager.
 */
using System;
using Microsoft.Web.Administration;

namespace utils
{
    public class IISHelper
    {
        private static volatile IISHelper _instance = null;
        private static object _syncRoot = new object();

        public static IISHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                            _instance = new IISHelper();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Names are compared with ==, which is exact and case-sensitive. When no pool matches,
        /// nothing is recycled and no error is raised. Exceptions are rethrown with their stack
        /// kept.
        /// </summary>
        public void RecycleAppPool(string poolName)
        {
            try
            {
                using (ServerManager serverManager = new ServerManager())
                {
                    ApplicationPoolCollection appPools = serverManager.ApplicationPools;
                    foreach (ApplicationPool appPool in appPools)
                    {
                        if (appPool.Name == poolName)
                        {
                            appPool.Recycle();
                        }
                    }
                    serverManager.CommitChanges();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
