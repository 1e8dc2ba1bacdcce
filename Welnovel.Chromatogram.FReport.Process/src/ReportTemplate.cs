/*
 * Describes report templates as a name plus raw template bytes, held in memory or read lazily from
 * a file, each with an Id used as its key. Two templates are equal when their names match and
 * their byte contents match. BandsSerializer writes and restores the state of wrapped bands whose
 * names contain SHOW, into and from XML child elements matched by an Id attribute.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Welnovel.Chromatogram.FReport.Process
{
    public abstract class ReportTemplate
    {
        private readonly string _name;

        public abstract string Id { get; }

        protected ReportTemplate(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public abstract byte[] Template { get; }

        public override bool Equals(object obj)
        {
            var template = obj as ReportTemplate;
            if (template == null) return false;

            if (!string.Equals(Name, template.Name)) return false;
            // Reading Template here may load a file; the length check skips the byte comparison
            // when sizes differ.
            return Template.Length == template.Template.Length && Template.SequenceEqual(template.Template);
        }

        public override int GetHashCode()
        {
            // Every instance shares one hash code, so hashed collections always fall through to
            // Equals, which stays consistent with it.
            return -1;
        }
    }

    public class ResourceReportTemplate : ReportTemplate
    {
        private readonly byte[] _template;

        public ResourceReportTemplate(string name, byte[] template) : base(name)
        {
            _template = template;
        }

        public override string Id
        {
            get { return Name; }
        }

        public override byte[] Template
        {
            get { return _template; }
        }
    }

    public class FileReportTemplate : ReportTemplate
    {
        private readonly string _path;
        private byte[] _template;

        public FileReportTemplate(string name, string path) : base(name)
        {
            _path = path;
        }

        public string Path
        {
            get { return _path; }
        }

        public override string Id
        {
            // File templates are identified by path, so two files with the same display name stay
            // distinct.
            get { return Path; }
        }

        public override byte[] Template
        {
            get
            {
                // The bytes are cached after the first successful read; a missing file gives an
                // empty array that is not cached, so a later call tries again.
                if (_template != null) return _template;

                if (!File.Exists(_path)) return new byte[0];
                using (FileStream fs = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    _template = new byte[fs.Length];
                    fs.Read(_template, 0, _template.Length);
                    return _template;
                }
            }
        }
    }

    static class BandsSerializer
    {
        public static void Serialize(this IList<BandWrapper> bands, XElement element)
        {
            // Only bands whose name contains SHOW are written, each band's Serialize receiving the
            // same shared element.
            foreach (BandWrapper band in bands.Where(b => b.Name.Contains("SHOW")))
            {
                band.Serialize(element);
            }
        }

        public static void Deserialize(this IList<BandWrapper> bands, XElement element)
        {
            foreach (var band in bands.Where(b => b.Name.Contains("SHOW")))
            {
                var bandElement = element.Elements().FirstOrDefault(
                    e =>
                        {
                            var attribute = e.Attribute("Id");
                            return attribute != null && attribute.Value == band.Name;
                        });

                // Bands with no element whose Id attribute equals their name keep their current
                // state.
                if (bandElement != null)
                    band.Deserialize(bandElement);
            }
        }
    }
}
