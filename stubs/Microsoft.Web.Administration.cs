// Stand-in for IIS's Microsoft.Web.Administration, which NuGet does not serve and which needs IIS:
// application pools kept for the process, and a recycle that says which pool it recycled.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public class ServerManager : IDisposable
    {
        private static List<ApplicationPool> s_committedPools = new List<ApplicationPool>();

        private readonly ApplicationPoolCollection m_applicationPools = new ApplicationPoolCollection(s_committedPools);

        public ApplicationPoolCollection ApplicationPools
        {
            get { return m_applicationPools; }
        }

        public void CommitChanges()
        {
            s_committedPools = new List<ApplicationPool>(m_applicationPools.Pools);
        }

        public void Dispose()
        {
        }
    }

    public class ApplicationPoolCollection : IEnumerable
    {
        internal readonly List<ApplicationPool> Pools;

        internal ApplicationPoolCollection(IEnumerable<ApplicationPool> pools)
        {
            Pools = new List<ApplicationPool>(pools);
        }

        public ApplicationPool Add(string name)
        {
            ApplicationPool pool = new ApplicationPool(name);
            Pools.Add(pool);
            return pool;
        }

        public IEnumerator GetEnumerator()
        {
            return Pools.GetEnumerator();
        }
    }

    public class ApplicationPool
    {
        internal ApplicationPool(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void Recycle()
        {
            // Only writes a line to standard output. In IIS, Recycle restarts the pool's worker
            // processes and returns the pool's state.
            Console.WriteLine("Recycled application pool " + Name);
        }
    }
}
