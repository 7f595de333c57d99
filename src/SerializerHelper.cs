using System;
using System.Xml.Serialization;
using System.IO;

namespace utils
{
    /// <summary>
    /// Writes objects as XML to a file or a string and saves text to files; one shared instance is
    /// available through Instance.
    /// </summary>
    public class SerializerHelper
    {

        #region Constructors
        public SerializerHelper()
        {
        }
        #endregion
        #region Singleton Starts
        /// <summary>
        /// SerializerHelper instance to create singleton object
        /// </summary>
        private static volatile SerializerHelper _instance = null;
        /// <summary>
        /// Lock object guarding the one-time creation of the shared instance.
        /// </summary>
        private static object _syncRoot = new object();
        public static SerializerHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        // The second null check matters because another thread may have created
                        // the instance while this one waited for the lock.
                        if (_instance == null)
                            _instance = new SerializerHelper();
                    }
                }

                return _instance;
            }
        }
        #endregion Singleton ends

        /// <summary>
        /// Serializes the given type and object to an xml file on the given path
        /// </summary>
        /// <param name="type">The type to be serialized</param>
        /// <param name="obj">The object to be serialized</param>
        /// <param name="path">The path of the file that needs to be created</param>
        public void Serialize(string type, object obj, string path)
        {
            try
            {
                // CreateText overwrites an existing file, and the target folder must already
                // exist.
                using (StreamWriter s = File.CreateText(path))
                {
                    // The serializer is built from the runtime type of obj, so a null obj throws
                    // here.
                    XmlSerializer ser =  new XmlSerializer(obj.GetType());
                    ser.Serialize(s, obj);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Serializes the given obj instance to XML and returns a string representing the XML content.
        /// </summary>
        /// <param name="obj">Object to be serialized</param>
        public string SerializeToString(Object obj)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(obj.GetType());
                MemoryStream xmlStream = new MemoryStream();
                ser.Serialize(xmlStream, obj);
                // Serialization leaves the position at the end, so rewind before reading the bytes
                // back.
                xmlStream.Seek(0, SeekOrigin.Begin);
                Byte[] arrResult = new Byte[xmlStream.Length];
                xmlStream.Read(arrResult, 0, (int)xmlStream.Length);
                // The serializer writes UTF-8, so the bytes are decoded as UTF-8.
                return System.Text.Encoding.UTF8.GetString(arrResult, 0, (int)xmlStream.Length);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Serializes the given object to XML with the given serializer and returns a string representing the XML content.
        /// </summary>
        /// <param name="ser">Serializer to use</param>
        /// <param name="obj">Object to be serialized</param>
        public string SerializeToString(XmlSerializer ser, Object obj)
        {
            try
            {
                MemoryStream xmlStream = new MemoryStream();
                // The caller supplies the serializer, so it must match the type of obj.
                ser.Serialize(xmlStream, obj);
                xmlStream.Seek(0, SeekOrigin.Begin);
                Byte[] arrResult = new Byte[xmlStream.Length];
                xmlStream.Read(arrResult, 0, (int)xmlStream.Length);
                return System.Text.Encoding.UTF8.GetString(arrResult, 0, (int)xmlStream.Length);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void WriteContentToFile(string input, string filePath)
        {
            try
            {
                // The path must contain a backslash, because the folder part is everything before
                // the last one; without one, Substring receives -1 and throws.
                var directoryPath = filePath.Substring(0, filePath.LastIndexOf("\\"));
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
                // Disposing the writer flushes the text to disk before returning.
                using (TextWriter writer = new StreamWriter(filePath))
                {
                    writer.Write(input);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
