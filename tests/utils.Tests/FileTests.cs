/*
 * Tests the file and serializer helpers in fresh folders under the temp directory. Writing to a
 * backslash path creates the missing folder. A path without a backslash throws and leaves no file.
 * Serialize and both SerializeToString overloads give the same element XML for an Error.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace utils.Tests
{
    public class FileTests
    {
        private static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void WriteContentToFileCreatesTheFolderOfABackslashPath()
        {
            string folder = NewFolder();
            FileHelper.Instance.WriteContentToFile("first", folder + "\\a\\first.txt");
            SerializerHelper.Instance.WriteContentToFile("second", folder + "\\b\\second.txt");

            // Reading through forward slashes finds the file written through a backslash path, so
            // both helpers must treat the backslash as a folder separator even where the platform
            // does not.
            Assert.Equal("first", FileHelper.Instance.GetStringFromFile(folder + "/a/first.txt"));
            Assert.Equal("second", FileHelper.Instance.GetStringFromFile(folder + "\\b\\second.txt"));
        }

        [Fact]
        public void WriteContentToFileThrowsOnAPathWithoutBackslash()
        {
            string path = NewFolder() + ".txt";
            Assert.ThrowsAny<ArgumentException>(() => FileHelper.Instance.WriteContentToFile("x", path));
            Assert.ThrowsAny<ArgumentException>(() => SerializerHelper.Instance.WriteContentToFile("x", path));
            // The file must not exist afterwards: the helpers must throw before writing anything.
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void SerializeWritesTheObjectsXmlToAFileAndToStrings()
        {
            // The é checks that non-ASCII text survives unchanged in the file and in both strings.
            Error error = new Error(Error.ErrorCode.NOT_READY, "warming up the café");
            string path = NewFolder() + ".xml";
            SerializerHelper.Instance.Serialize("Error", error, path);

            foreach (string xml in new[] {
                File.ReadAllText(path),
                SerializerHelper.Instance.SerializeToString(error),
                SerializerHelper.Instance.SerializeToString(new XmlSerializer(typeof(Error)), error) })
            {
                Assert.Contains("<ECode>NOT_READY</ECode>", xml);
                Assert.Contains("<ErrorDescription>warming up the café</ErrorDescription>", xml);
            }
        }
    }
}
