/*
 * Loads and saves FastReport reports through an XML pass that rewrites every DataType property,
 * replacing each "Version" substring with "Replaced". Loading parses the source into an
 * XmlDocument, corrects it, writes it to memory and loads the report from there. Saving writes the
 * report to memory, parses and corrects it, then writes the result to the target.
 */
using FastReport;
using FastReport.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welnovel.Chromatogram.FReport.Process.Helpers
{
    public static class ReportCorrector
    {
        public static void SmartLoad(this Report report, Stream stream)
        {
            // Rewinding means the stream must be seekable, and it is read from its start whatever
            // its current position.
            stream.Position = 0;
            XmlDocument doc = new XmlDocument();
            doc.Load(stream);

            SmartLoad(report, doc);
        }

        public static void SmartLoad(this Report report, String fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);

            SmartLoad(report, doc);
        }

        private static void SmartLoad(this Report report, XmlDocument doc)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                CorrectDocument(doc).Save(ms);
                ms.Position = 0;
                report.Load(ms);
            }
        }

        public static void SmartSave(this Report report, Stream stream)
        {
            report.SmartSave().Save(stream);
        }

        public static void SmartSave(this Report report, String fileName)
        {
            report.SmartSave().Save(fileName);
        }

        private static XmlDocument SmartSave(this Report report)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                report.Save(ms);

                ms.Position = 0;
                XmlDocument doc = new XmlDocument();
                doc.Load(ms);

                return CorrectDocument(doc);
            }
        }

        private static XmlDocument CorrectDocument(this XmlDocument doc)
        {
            var items = new List<XmlItem>();
            doc.Root.GetAllItems(items);

            foreach (var item in items)
            {
                // Properties holds key-value pairs, so a missing DataType yields a default pair
                // with a null Key, which the next check skips.
                var prop = item.Properties.FirstOrDefault(p => p.Key == "DataType");

                if (prop.Key != null)
                {
                    item.RemoveProp(prop.Key);
                    item.SetProp(prop.Key, prop.Value.Replace("Version", "Replaced"));
                }
            }

            return doc;
        }

        /// <summary>
        /// Collects the item and all its descendants depth-first, each parent before its children.
        /// </summary>
        private static void GetAllItems(this XmlItem item, List<XmlItem> items)
        {
            items.Add(item);
            foreach (var child in item.Items)
                child.GetAllItems(items);
        }
    }
}
