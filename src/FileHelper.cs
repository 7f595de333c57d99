/*
 * Shared helper that reads a whole text file into a string and writes a string to a file, creating
 * the target directory first. Instance uses double-checked locking on _syncRoot with a volatile
 * field, so concurrent first callers get the same single object.
 */
using System;
using System.IO;
using System.Text;

namespace utils
{
    public class FileHelper
    {
        private static volatile FileHelper _instance = null;
        private static object _syncRoot = new object();

        public static FileHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                            _instance = new FileHelper();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns the full content; errors from opening or reading reach the caller.
        /// </summary>
        public string GetStringFromFile(string filePath)
        {
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    StringBuilder content = new StringBuilder();
                    content.Append(reader.ReadToEnd());
                    reader.Close();
                    return content.ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void WriteContentToFile(string input, string filePath)
        {
            try
            {
                // The directory is everything before the last backslash, e.g. C:\out\a.txt gives
                // C:\out. A path with no backslash makes LastIndexOf return -1, and Substring
                // throws ArgumentOutOfRangeException.
                string directory = filePath.Substring(0, filePath.LastIndexOf(@"\"));                
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // StreamWriter replaces any existing file content.
                using (TextWriter tw = new StreamWriter(filePath))
                {
                    tw.Write(input);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
