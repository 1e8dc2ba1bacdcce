using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Welnovel.Panel.Common.Primitives.Helpers
{
    /// <summary>
    /// Reads the summary of a member from the XML documentation file beside its assembly; empty when
    /// there is none.
    /// </summary>
    public static class SummaryHelper
    {
        public static string GetSummary(this PropertyInfo info)
        {
            var file = Path.ChangeExtension(info.DeclaringType.Assembly.Location, ".xml");
            if (!File.Exists(file))
                return string.Empty;
            var name = "P:" + info.DeclaringType.FullName + "." + info.Name;
            var member = XDocument.Load(file).Descendants("member").FirstOrDefault(m => (string)m.Attribute("name") == name);
            var summary = member == null ? null : member.Element("summary");
            return summary == null ? string.Empty : summary.Value.Trim();
        }
    }
}
