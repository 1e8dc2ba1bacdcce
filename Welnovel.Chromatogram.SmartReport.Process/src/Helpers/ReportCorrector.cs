/*
 * Loads and saves FastReport reports through an intermediate FastReport XML document so that every
 * DataType property in the item tree can be rewritten on the way in and on the way out. The Stream
 * and file overloads funnel into private SmartLoad and SmartSave, which run CorrectDocument over
 * all items before handing the XML to Report.Load or writing it to the destination.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FastReport;
using FastReport.Utils;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    public static class ReportCorrector
    {
        public static void SmartLoad(this Report report, Stream stream)
        {
            // Rewound because the caller's stream may already have been read or written.
            stream.Position = 0;
            XmlDocument doc = new XmlDocument();
            doc.Load(stream);
            report.SmartLoad(doc);
        }

        public static void SmartLoad(this Report report, string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            report.SmartLoad(doc);
        }

        private static void SmartLoad(this Report report, XmlDocument doc)
        {
            using (var memoryStream = new MemoryStream())
            {
                doc.CorrectDocument().Save(memoryStream);
                // Rewound after Save so Report.Load reads from the start; SmartSave rewinds for
                // the same reason before parsing.
                memoryStream.Position = 0;
                report.Load(memoryStream);
            }
        }


        public static void SmartSave(this Report report, Stream stream)
        {
            report.SmartSave().Save(stream);
        }

        public static void SmartSave(this Report report, string fileName)
        {
            report.SmartSave().Save(fileName);
        }

        private static XmlDocument SmartSave(this Report report)
        {
            using (var memoryStream = new MemoryStream())
            {
                report.Save(memoryStream);
                memoryStream.Position = 0;
                XmlDocument doc = new XmlDocument();
                doc.Load(memoryStream);
                return doc.CorrectDocument();
            }
        }


        private static XmlDocument CorrectDocument(this XmlDocument doc)
        {
            List<XmlItem> items = new List<XmlItem>();
            doc.Root.GetAllItems(items);
            foreach (var item in items)
            {
                XmlProperty prop = item.Properties.FirstOrDefault(p => p.Key == "DataType");
                // A non-null key means the item has a DataType property.
                if (prop.Key != null)
                {
                    item.RemoveProp(prop.Key);
                    // Every occurrence of Version in the value becomes Replaced; values without it
                    // are written back unchanged.
                    item.SetProp(prop.Key, prop.Value.Replace("Version", "Replaced"));
                }
            }
            return doc;
        }

        /// <summary>
        /// Pre-order walk: each item is listed before its children, starting with the root.
        /// </summary>
        private static void GetAllItems(this XmlItem item, List<XmlItem> items)
        {
            items.Add(item);
            foreach (var child in item.Items)
            {
                GetAllItems(child, items);
            }
        }
    }
}
