/*
 * Wraps WMI access to the root\cimv2\dlci namespace, either on the local machine or on a named
 * server. The constructor only builds the scope. Connect opens it and reports failure as false
 * rather than throwing. The other methods create, fill, delete and read class instances through
 * that one scope. Most of them replace the cached _managementClass with a fresh class object; the
 * dictionary overload of CreateInstance reuses the cached one when the class name matches. Dispose
 * releases the cached class and drops the scope reference, and the finalizer calls it as well.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace utils
{
    public class DLCIWMIConnector : IDisposable
    {
        /// <summary>
        /// Scope shared by every operation in this class; Dispose sets it to null.
        /// </summary>
        private ManagementScope _managementScope = null;
        /// <summary>
        /// Last class object built; most methods overwrite it, and Dispose disposes it.
        /// </summary>
        private ManagementClass _managementClass = null;

        /// <summary>
        /// Runs Dispose so the cached class object is released even when the caller never disposes.
        /// </summary>
        ~DLCIWMIConnector()
        {
            this.Dispose();
        }

        /// <summary>
        /// A null or empty serverName gives the local namespace path; otherwise the UNC form is
        /// used, e.g. "srv01" gives \\srv01\root\cimv2\dlci.
        /// </summary>
        public DLCIWMIConnector(string serverName)
        {
            string completeNameSpace;
            if (string.IsNullOrEmpty(serverName))
            {
                completeNameSpace = @"root\cimv2\dlci";
            }
            else
            {
                completeNameSpace = string.Format(@"\\{0}\root\cimv2\dlci", serverName);
            }

            _managementScope = new ManagementScope(completeNameSpace);
       }

        /// <summary>
        /// Factory with the same effect as the constructor.
        /// </summary>
        static public DLCIWMIConnector GetDLCIWMIConnector(string serverName)
        {
            return (new DLCIWMIConnector(serverName));
        }

        public ManagementObject CreateInstance(string className)
        {

            // This replaces the cached class, which the dictionary overload of CreateInstance then
            // reuses when it is given the same className.
            _managementClass = new ManagementClass(_managementScope, new ManagementPath(className), null);
           
            // The new instance exists only locally; it reaches WMI only when the caller calls Put
            // on it.
            return (_managementClass.CreateInstance());

        }

        /// <summary>
        /// Each dictionary entry maps a property name to a pair of text value and CIM type. The
        /// values are parsed, set on one new instance and written with Put. A parse failure throws
        /// before Put, so nothing is written.
        /// </summary>
        public void CreateInstance(string className, Dictionary<string, KeyValuePair<string, CimType>> attributeAndvalues)
        {
            ManagementObject inst = null;
           
            // The class is built when none is cached or the cached one is another class.
            if (_managementClass == null || _managementClass.Path.ClassName != className)
            {
                _managementClass = new ManagementClass(_managementScope, new ManagementPath(className), null);

            }
             
            inst = _managementClass.CreateInstance();
                      
            string strAttValues;

            // Converts the text according to its CimType, e.g. ("Port", ("8080", UInt16)) sets
            // Port to the ushort 8080.
            foreach (KeyValuePair<string, KeyValuePair<string, CimType>> attributeAndvalue in attributeAndvalues)
            {
                strAttValues = attributeAndvalue.Value.Key.ToString();
                switch (attributeAndvalue.Value.Value)
                {
                    case CimType.Boolean:
                        inst[attributeAndvalue.Key] = bool.Parse(strAttValues);
                        break;
                    case CimType.Char16:
                        inst[attributeAndvalue.Key] = char.Parse(strAttValues);
                        break;
                    // The text is parsed as a local DateTime and then converted into the DMTF
                    // string form that WMI properties use.
                    case CimType.DateTime:
                        inst[attributeAndvalue.Key] = ManagementDateTimeConverter.ToDmtfDateTime(DateTime.Parse(strAttValues));
                        break;
                    // Object values are passed as their plain text.
                    case CimType.Object:
                        inst[attributeAndvalue.Key] = strAttValues;
                        break;
                    case CimType.String:
                        inst[attributeAndvalue.Key] = strAttValues;
                        break;
                    case CimType.UInt16:
                        inst[attributeAndvalue.Key] = UInt16.Parse(strAttValues);
                        break;
                    case CimType.UInt32:
                        inst[attributeAndvalue.Key] = UInt32.Parse(strAttValues);
                        break;
                    case CimType.UInt64:
                        inst[attributeAndvalue.Key] = UInt64.Parse(strAttValues);
                        break;
                }

            }
            // Writes the instance to WMI. CIM types with no case above, e.g. SInt32 or Real64,
            // were skipped, so those properties stay unset.
            inst.Put();
            
        }
        /// <summary>
        /// Removes every instance of the class and replaces the cached class object.
        /// </summary>
        public void DeleteInstance(string className )
        {
            _managementClass = new ManagementClass(_managementScope, new ManagementPath(className), null);
            // Each instance of the class is deleted; the class itself stays.
            foreach (ManagementObject instance in _managementClass.GetInstances())
            {
                instance.Delete();
            }
        }
       /// <summary>
       /// Returns false after logging the message and stack trace; the exception is not rethrown.
       /// </summary>
       public bool Connect()
        {
            bool bConnect = false;
            try
            {
                _managementScope.Connect();
                bConnect = true;
                
            }
            catch (Exception e)
            {
                    bConnect = false;
                    Logger.getLogger().Error("DLCIWMIConnector::Connect : " + e.Message + " " + Environment.NewLine + e.StackTrace);

            }
            return (bConnect);
        }
        /// <summary>
        /// Returns every instance of the class and replaces the cached class object.
        /// </summary>
        public ManagementObjectCollection GetAllAttributesInstances(string className)
        {
            _managementClass = new ManagementClass(_managementScope, new ManagementPath(className), null);
            EnumerationOptions eOptions = new EnumerationOptions();
            eOptions.EnumerateDeep = false;
                        
            return (_managementClass.GetInstances());
        }


        /// <summary>
        /// Runs the query text, e.g. a WQL SELECT, against the shared scope.
        /// </summary>
        public ManagementObjectCollection GetInstances(string query)
        {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(_managementScope, new ObjectQuery(query));
            return (searcher.Get());
        }
        #region IDisposable Members

        /// <summary>
        /// Repeated calls do nothing more, because each field is checked and nulled. The scope is
        /// only dropped, not disposed.
        /// </summary>
        public void Dispose()
        {
            if (_managementClass != null)
            {
                _managementClass.Dispose();
                _managementClass = null;
            }
            if (_managementScope != null)
            {
                _managementScope = null;
            }
            
        }

        #endregion
    }
}
