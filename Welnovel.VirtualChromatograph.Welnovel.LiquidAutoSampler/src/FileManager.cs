/*
 * Keeps one object per file as XML in a fixed folder under the machine-wide application data
 * directory. The constructor ensures the folder and file exist, WriteXmlFile replaces the file
 * with the object's XML, and ReadXmlFile parses it back. Both methods swallow every exception, so
 * a failed write leaves no trace and a failed read returns default(T).
 */
using System;
using System.IO;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
    internal class FileManager
    {
        private static readonly string LogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Welnovel","Logs",@"LiquidChromatograph.LAS");

        private readonly string _filePath;

        public FileManager(string fileName)
        {
            // If fileName is rooted, Path.Combine drops LogPath and the file is placed at that
            // path instead.
            _filePath = Path.Combine(LogPath, fileName);

            Initialization();
        }

        private void Initialization()
        {
            if (!Directory.Exists(LogPath))
                Directory.CreateDirectory(LogPath);

            // File.Create returns an open stream; disposing it at once leaves an empty file that
            // later streams can open.
            if (!File.Exists(_filePath))
                File.Create(_filePath).Dispose();
        }

        public void WriteXmlFile<T>(T obj)
        {
            try
            {
                // The XML is built before the file is opened, so a serialization failure leaves
                // the existing file untouched.
                var xml = obj.ToXmlString();
                // FileMode.Create truncates earlier content, and FileShare.Read lets readers open
                // the file during the write.
                using (
                    var sw =
                        new StreamWriter(new FileStream(_filePath, FileMode.Create, FileAccess.Write, FileShare.Read)))
                {
                    sw.Write(xml);
                    sw.Flush();
                }
            }
            catch (Exception)
            {
            }
        }

        public T ReadXmlFile<T>()
        {
            try
            {
                // OpenOrCreate recreates an empty file if it was deleted after construction;
                // anything parsing throws is caught and control falls through to default(T).
                using (
                    var sr = new StreamReader(new FileStream(_filePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read)))
                {
                    return sr.ReadToEnd().FromXmlString<T>();
                }
            }
            catch (Exception)
            {
            }

            // Null for reference types and zero or false for value types, so a failed read looks
            // like a stored default.
            return default(T);
        }
    }
}
