/*
 * Presents an .frx file on disk as a report template. The full path is its Id, the bare file name
 * is its Name, and the bytes are read only when Data is first requested.
 */
using System.IO;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.Chromatogram.SmartReport.Process
{
    public class FileReportTemplate : ReportTemplate
    {
        private readonly string _fileName;
        private byte[] _data;

        public FileReportTemplate(string fileName)
        {
            _fileName = fileName;
        }        

        public override byte[] Data
        {
            // The file is read on first access and then cached, so later edits to the file are not
            // seen by this instance.
            get { return _data ?? (_data = GetData()); }
        }

        private byte[] GetData()
        {
            // FileShare.ReadWrite lets the read succeed while another process has the file open
            // for writing.
            using (FileStream fs = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] result = new byte[fs.Length];
                fs.Read(result, 0, result.Length);
                return result;
            }
        }

        public override string Id
        {
            get { return _fileName; }
        }

        public override string Name
        {
            get { return Path.GetFileNameWithoutExtension(_fileName); }
        }
    }
}
