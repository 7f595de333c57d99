// Stand-in for WMI (System.Management), a Windows service that Mono does not implement: a
// process-wide repository holding, per namespace, classes and their instances. Only the members
// that DLCIWMIConnector and its callers use are here.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace System.Management
{
    public enum CimType
    {
        Boolean, Char16, DateTime, Object, String, UInt16, UInt32, UInt64
    }

    public class ManagementScope
    {
        private static readonly Dictionary<string, Dictionary<string, List<ManagementObject>>> s_repository =
            new Dictionary<string, Dictionary<string, List<ManagementObject>>>(StringComparer.OrdinalIgnoreCase);

        private readonly string m_server = ".";
        private readonly string m_namespace;

        public ManagementScope(string path)
        {
            m_namespace = path;
            Match remote = Regex.Match(path, @"^\\\\([^\\]+)\\(.*)$");
            if (remote.Success)
            {
                m_server = remote.Groups[1].Value;
                m_namespace = remote.Groups[2].Value;
            }
        }

        public void Connect()
        {
            Classes();
        }

        /// <summary>
        /// The namespace's classes; a scope on another machine can't be reached.
        /// </summary>
        internal Dictionary<string, List<ManagementObject>> Classes()
        {
            // Any server other than the local machine fails here with the RPC-unavailable
            // COMException, even one that is up. WMI connects to a reachable remote machine and
            // throws this only when it can't reach it.
            if (m_server != "." && !m_server.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                && !m_server.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                throw new COMException("The RPC server is unavailable.", unchecked((int)0x800706BA));
            }
            Dictionary<string, List<ManagementObject>> classes;
            if (!s_repository.TryGetValue(m_namespace, out classes))
            {
                classes = new Dictionary<string, List<ManagementObject>>(StringComparer.OrdinalIgnoreCase);
                s_repository[m_namespace] = classes;
            }
            return classes;
        }

        internal List<ManagementObject> Instances(string className)
        {
            List<ManagementObject> instances;
            return Classes().TryGetValue(className, out instances) ? instances : new List<ManagementObject>();
        }
    }

    public class ManagementPath
    {
        internal readonly string Path;

        public ManagementPath(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The class part of the path: after any namespace and before any keys.
        /// </summary>
        public string ClassName
        {
            get
            {
                string name = Path.Substring(Path.LastIndexOf(':') + 1);
                return name.Split('.')[0];
            }
        }
    }

    public class ObjectGetOptions
    {
    }

    public class EnumerationOptions
    {
        public bool EnumerateDeep { get; set; }
    }

    public class ManagementClass : IDisposable
    {
        private readonly ManagementScope m_scope;
        private readonly string m_className;

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
        {
            m_scope = scope;
            m_className = path.Path;
            Path = path;
        }

        public ManagementPath Path { get; private set; }

        public ManagementObject CreateInstance()
        {
            m_scope.Classes();
            return new ManagementObject(m_scope, m_className);
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(m_scope.Instances(m_className));
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        private readonly ManagementScope m_scope;
        private readonly string m_className;
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(ManagementScope scope, string className)
        {
            m_scope = scope;
            m_className = className;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                // A property that was never set gives null here. System.Management throws a
                // ManagementException for a property the class does not have.
                return m_properties.TryGetValue(propertyName, out value) ? value : null;
            }
            set { m_properties[propertyName] = value; }
        }

        public void Delete()
        {
            m_scope.Instances(m_className).Remove(this);
        }

        /// <summary>
        /// Stores the instance in its class, creating the class on first use.
        /// </summary>
        public void Put()
        {
            // The class is created on the first Put here. In WMI, putting an instance of a class
            // that is not defined fails.
            Dictionary<string, List<ManagementObject>> classes = m_scope.Classes();
            if (!classes.ContainsKey(m_className))
            {
                classes[m_className] = new List<ManagementObject>();
            }
            if (!classes[m_className].Contains(this))
            {
                classes[m_className].Add(this);
            }
        }
    }

    public static class ManagementDateTimeConverter
    {
        /// <summary>
        /// The DMTF form that CIM datetime properties hold: yyyyMMddHHmmss.ffffff and the offset
        /// from UTC in minutes, e.g. 20261214103000.000000+060.
        /// </summary>
        public static string ToDmtfDateTime(DateTime date)
        {
            TimeSpan offset = date.Kind == DateTimeKind.Utc ? TimeSpan.Zero : TimeZoneInfo.Local.GetUtcOffset(date);
            return date.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture)
                + (offset < TimeSpan.Zero ? "-" : "+") + Math.Abs((int)offset.TotalMinutes).ToString("000", CultureInfo.InvariantCulture);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> m_objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            m_objects = new List<ManagementObject>(objects);
        }

        public int Count
        {
            get { return m_objects.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_objects.GetEnumerator();
        }
    }

    public class ObjectQuery
    {
        internal readonly string QueryString;

        public ObjectQuery(string query)
        {
            QueryString = query;
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly ManagementScope m_scope;
        private readonly ObjectQuery m_query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            m_scope = scope;
            m_query = query;
        }

        /// <summary>
        /// Answers SELECT * FROM class, with an optional WHERE property = 'value'.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            // Only SELECT * with at most one equality test is understood, and anything else throws
            // ArgumentException. WMI accepts full WQL and reports a bad query with a
            // ManagementException.
            Match query = Regex.Match(m_query.QueryString,
                @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'([^']*)')?\s*$", RegexOptions.IgnoreCase);
            if (!query.Success)
            {
                throw new ArgumentException("Invalid query: " + m_query.QueryString);
            }
            List<ManagementObject> instances = m_scope.Instances(query.Groups[1].Value);
            if (query.Groups[2].Success)
            {
                instances = instances.FindAll(o => String.Equals(Convert.ToString(o[query.Groups[2].Value], CultureInfo.InvariantCulture),
                    query.Groups[3].Value, StringComparison.OrdinalIgnoreCase));
            }
            return new ManagementObjectCollection(instances);
        }
    }
}
