/*
 * Serializable error value made of a code, a description and details, with the defaults UNKNOWN,
 * "Not Implemented" and empty. ErrorCodeDAO builds these objects from code and description pairs
 * read from its XML table. Each non-default constructor sets its fields and then calls init, which
 * does nothing.
 */
using System;

namespace utils
{
    [Serializable()]
    public class Error
    {

        #region member variables
        /// <summary>
        /// Stays in place when only the code constructor is used.
        /// </summary>
        private string  m_description = "Not Implemented";
        private string  m_details = String.Empty;
        private ErrorCode m_errorCode = ErrorCode.UNKNOWN;
        #endregion

        #region constructors
        public Error()
        {
        }

        public Error(ErrorCode code)
        {
            m_errorCode = code;
            init();
        }

        public Error(ErrorCode code, String description)
        {
            m_errorCode = code;
            m_description = description;
            init();
        }

        
        #endregion
       

        #region private methods
        private void init()
        {
            
        }
        #endregion

        #region public methods
        /// <summary>
        /// The numeric values matter: ErrorCodeDAO casts the XML ID integer to this enum, so ID 110
        /// maps to NOT_FOUND. An ID without a member still casts to an unnamed value.
        /// </summary>
        [Serializable()]
        public enum ErrorCode
        {
            UNKNOWN = -1,
            NOT_READY = 100,
            NOT_FOUND = 110,
            EXCEPTION = 200,
            NOT_AUTHORIZED = 300,
            CERTIFICATE_MISMATCH = 400,
            INTERNAL = 500
       }
        public ErrorCode ECode
        {
            get
            {
                return m_errorCode;
            }
            set
            {
                m_errorCode = value;
            }

        }
        public String ErrorDescription
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }
        /// <summary>
        /// No constructor sets this, so it stays empty until it is assigned.
        /// </summary>
        public String ErrorDetails
        {
            get
            {
                return m_details;
            }
            set
            {
                m_details = value;
            }

        }       
        #endregion
    }

}
