/*
 * Wraps template bytes and default settings supplied in memory, using the same name as both Id and
 * Name, so two templates with one name share an Id.
 */
namespace Welnovel.Chromatogram.SmartReport.Process
{
    public class ResourceReportTemplate : ReportTemplate
    {
        private readonly byte[] _data;
        private readonly string _name;

        public ResourceReportTemplate(string name, byte[] data, string defaultSettings)
        {
            _name = name;
            _data = data;
            DefaultSettings = defaultSettings;
        }

        public override byte[] Data
        {
            get { return _data; }
        }

        public override string Id
        {
            get { return _name; }
        }
        
        public override string Name
        {
            get { return _name; }
        }
    }
}
