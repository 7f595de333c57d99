/*
 * Loads error codes and their descriptions from an XML file found through the registry root
 * directory and two app settings, and serves them by code. getDAO creates one instance on first
 * use. Its constructor runs init, which reads the schema into the DataSet, loads the data file and
 * then fills the lookup table through getErrorCodes. When the schema file is absent, init returns
 * early and the table stays null, so getErrorCode answers UNKNOWN for every code.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Collections;
using System.Configuration;

namespace utils
{
    public class ErrorCodeDAO
    {

        #region member variables
        private static ErrorCodeDAO S_dao;
        private string m_dataFile;
        private string m_dataFileSchema;
        private XmlDataDocument   m_dataDoc;
        private string m_rootDir;
        private string m_dataFilePath;
        private string m_schemaFilePath;
        private Hashtable m_errorCodes;


        # endregion

        #region constructors
        private ErrorCodeDAO()
        {
            // File names are appended directly to this value, so it must end with a separator,
            // e.g. "C:\App\" + "ErrorCodes.xml".
            m_rootDir = RegistryRef.getRegistryRef().RootDirectory; 
            init();

        }

        #endregion


        #region private methods
        private void init()
        {
            try
            {
                // A missing setting makes ToString throw NullReferenceException, which the catch
                // rethrows out of the constructor.
                m_dataFile          = ConfigurationManager.AppSettings["ErrorCode"].ToString();
                m_dataFileSchema    = ConfigurationManager.AppSettings["ErrorCodeSchema"].ToString();

                m_dataDoc               = new XmlDataDocument();
                // With no resolver, external resources referenced by the XML are not fetched
                // during loading.
                m_dataDoc.XmlResolver   = null;
                
                m_dataFilePath = m_rootDir + m_dataFile;
                m_schemaFilePath = m_rootDir + m_dataFileSchema;


                if (File.Exists(m_schemaFilePath))
                {
                    // The schema is read into the document's DataSet before the data file is
                    // loaded into the document.
                    m_dataDoc.DataSet.ReadXml(m_schemaFilePath);
                }
                else
                {
                    return ;
                }

                // A missing data file raises no error; the table is then built empty because no
                // ErrorCode elements exist.
                if (File.Exists(m_dataFilePath))
                { 
                    m_dataDoc.Load(m_dataFilePath);
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            getErrorCodes();
        }
        /// <summary>
        /// This methods will look in the xml file and get all of the error
        /// codes.
        /// </summary>
        private void getErrorCodes()
        {
            // Builds the table only once.
            if (m_errorCodes != null)
            {
                return;
            }
            XmlNodeList errorCodeNodes = m_dataDoc.GetElementsByTagName("ErrorCode");
            IEnumerator enumerator = errorCodeNodes.GetEnumerator();
            
            XmlNode node = null;
            m_errorCodes = new Hashtable();

            while (enumerator.MoveNext())
            {
                node = (XmlNode)enumerator.Current;
                Error code = convertToErrorCode(node);
                // Hashtable.Add throws ArgumentException on a duplicate key, so two ErrorCode
                // elements with the same ID make construction fail.
                m_errorCodes.Add(code.ECode, code);
            }
        }

        #endregion


        #region public methods
        /// <summary>
        /// There are three outcomes: a new UNKNOWN Error when the table was never built, null when
        /// the code is absent, or the stored Error object itself. That stored object is shared, so
        /// a caller's changes to it are seen by later callers.
        /// </summary>
        public Error getErrorCode(Error.ErrorCode code)
        {
            if (m_errorCodes == null)
            {
                return(new Error(Error.ErrorCode.UNKNOWN));
            }
            object o = m_errorCodes[code];
            if (o == null)
            {
                return null;
            }
            return ((Error)o);
        }
        /// <summary>
        /// A missing ID or Description attribute throws NullReferenceException, and a non-numeric
        /// ID throws FormatException. E.g. ID="400" gives CERTIFICATE_MISMATCH.
        /// </summary>
        private Error convertToErrorCode(XmlNode node)
        {
            XmlAttributeCollection attributes = node.Attributes;

            String idValue = attributes.GetNamedItem("ID").Value;
            String description = attributes.GetNamedItem("Description").Value;
            int idValueInt = Convert.ToInt32(idValue);
            return new Error((Error.ErrorCode) idValueInt, description);
        }

        /// <summary>
        /// Creates the instance on first call; no lock is taken.
        /// </summary>
        public static ErrorCodeDAO getDAO()
        {
            if (S_dao == null)
            {
                S_dao = new ErrorCodeDAO();
            }
            return S_dao;
        }

        #endregion
    }

}
