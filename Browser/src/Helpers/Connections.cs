using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Welnovel.Analytic31.CommonClasses;

namespace Browser.Helpers
{
    /// <summary>
    /// Подключение к прибору: профиль панели (Welnovel.Panel.UI\Profiles\*.profile, запускается
    /// с Profile=id) или параметры панели PM1 (Panels\*Panels.Parameters.xml, запускается с /ID=).
    /// </summary>
    public class Connection
    {
        public string Name { get; set; }
        public string StartParam { get; set; }
        public string Path { get; set; }
        public bool IsPm2 { get; set; }
        public List<string> Projects { get; set; } = new List<string>();
    }

    /// <summary>
    /// Подключения стартовой страницы, перечитываемые при изменении профилей.
    /// </summary>
    public class Connections
    {
        private const string PanelParameters = "Panels.Parameters.xml";

        public static Connections Instance { get; } = new Connections();

        public ObservableCollection<Connection> ConnectionList { get; } = new ObservableCollection<Connection>();

        private Connections()
        {
            // CreateConnections can be called again to reread the list. It clears the list first,
            // so entries are never duplicated.
            CreateConnections();
        }

        public void CreateConnections()
        {
            ConnectionList.Clear();
            var profiles = System.IO.Path.Combine(NavigatorHelper.PathDataPanel20, "Profiles");
            // GetFiles returns files in no fixed order, so they are sorted by path to keep the
            // list stable.
            if (Directory.Exists(profiles))
                foreach (var file in Directory.GetFiles(profiles, "*.profile").OrderBy(f => f))
                {
                    // A profile that fails to load or parse is logged and skipped, and the
                    // remaining profiles still load.
                    try
                    {
                        var profile = XDocument.Load(file).Root;
                        // A missing Name or ProfileId gives null, or "Profile=" with nothing after
                        // it. A missing Id counts as not PM2. Empty and repeated project names are
                        // dropped.
                        ConnectionList.Add(new Connection
                        {
                            Name = (string)profile.Element("Name"),
                            StartParam = "Profile=" + (string)profile.Element("ProfileId"),
                            Path = file,
                            IsPm2 = ((string)profile.Element("Id") ?? string.Empty).Contains("PM2"),
                            Projects = profile.Descendants("AnalyticProjectName").Select(p => p.Value).Where(p => p.Length > 0).Distinct().ToList()
                        });
                    }
                    catch
                    {
                        StaticLog.LogError("Connections | " + file);
                    }
                }

            var panels = System.IO.Path.Combine(NavigatorHelper.PathDataSettings, "Panels");
            // PM1 panels are listed only when the PathPanel14 file exists.
            if (File.Exists(NavigatorHelper.PathPanel14) && Directory.Exists(panels))
                foreach (var file in Directory.GetFiles(panels, "*" + PanelParameters).OrderBy(f => f))
                {
                    var id = System.IO.Path.GetFileName(file);
                    // "Line1.Panels.Parameters.xml" gives "Line1". A file named exactly
                    // "Panels.Parameters.xml" gives an empty id.
                    id = id.Substring(0, id.Length - PanelParameters.Length).TrimEnd('.');
                    ConnectionList.Add(new Connection { Name = id, StartParam = "/ID=" + id, Path = file });
                }
        }
    }
}
