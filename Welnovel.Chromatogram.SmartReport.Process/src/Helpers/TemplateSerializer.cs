/*
 * Saves and restores the user's layout choices for a SmartReportWrapper as XML. The choices are
 * page order, visibility, clone copies, band settings, sort lists and column formats. Serialize
 * writes one element per page, named after the page's runtime type, with nested Band, Sort and
 * Column elements. Deserialize does not build pages from the XML. It matches each element by Id
 * against the pages and bands the report already has, then reorders and updates them. Anything
 * unmatched is skipped and unparsable values are ignored, so a template from a different report
 * version still loads partially.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Welnovel.Chromatogram.SmartReport.Process.Wrappers;
using FastReport;

namespace Welnovel.Chromatogram.SmartReport.Process.Helpers
{
    public static class TemplateSerializer
    {
        public static string Serialize(this SmartReportWrapper report)
        {
            // Builds the XML in memory through a StringWriterWithEncoding created with UTF-8, then
            // returns the accumulated text.
            var stringWriter = new StringWriterWithEncoding(System.Text.Encoding.UTF8);
            report.Serialize(new XmlTextWriter(stringWriter));
            return stringWriter.ToString();
        }

        public static void Serialize(this SmartReportWrapper report, XmlWriter writer)
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("ReportWrapper");

            foreach (var pageWrapper in report.Pages.ToArray())
            {
                var tablePage = pageWrapper as TablePageWrapper;
                var textPage = pageWrapper as TextPageWrapper;

                // Only table and text pages can be written; any other page type aborts the whole
                // serialization.
                if ((tablePage == null) && (textPage == null)) throw new Exception("Unknown page type");

                // The element name is the runtime type name, which is why Deserialize recognises
                // pages by the "PageWrapper" suffix.
                var typeName = tablePage == null ? textPage.GetType().Name : tablePage.GetType().Name;
                writer.WriteStartElement(typeName);

                writer.WriteAttributeString("Id", pageWrapper.Id);
                writer.WriteAttributeString("CloneId", pageWrapper.CloneId);
                writer.WriteAttributeString("Name", pageWrapper.Name);
                writer.WriteAttributeString("Order", pageWrapper.Order.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("IsVisible", pageWrapper.IsVisible.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("IsRejected", pageWrapper.IsRejected.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("NewPage", pageWrapper.NewPage.ToString(CultureInfo.InvariantCulture));
                if (tablePage != null)
                {
                    // Table pages add their TotalIsVisible attribute and a Columns child before
                    // the Bands element.
                    WriteTable(tablePage, writer);
                }

                writer.WriteStartElement("Bands");
                // Only data bands are written; other band kinds in the page's Bands list are left
                // out of the XML.
                foreach (var band in pageWrapper.Bands.OfType<DataBandWrapper>())
                {
                    WriteBand(band, writer);
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        /// <summary>
        /// Shared by table pages and table bands; the attribute lands on whichever element is
        /// currently open.
        /// </summary>
        private static void WriteTable(ITableElement tableElement, XmlWriter writer)
        {
            writer.WriteAttributeString("TotalIsVisible", tableElement.TotalIsVisible.ToString(CultureInfo.InvariantCulture));

            writer.WriteStartElement("Columns");
            foreach (var column in tableElement.Columns.ToArray())
            {
                writer.WriteStartElement("Column");

                writer.WriteAttributeString("Id", column.Id);
                writer.WriteAttributeString("Name", column.Name);
                writer.WriteAttributeString("Format", column.Format);
                writer.WriteAttributeString("TotalFormat", column.TotalFormat);
                writer.WriteAttributeString("TotalExFormat", column.TotalExFormat);
                writer.WriteAttributeString("IsVisible", column.IsVisible.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("TotalIsVisible", column.TotalIsVisible.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Width", column.Width.ToString(CultureInfo.InvariantCulture));

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void WriteBand(DataBandWrapper band, XmlWriter writer)
        {
            writer.WriteStartElement("Band");

            // The band is identified by the name of the underlying FastReport band; Deserialize
            // looks it up by that name in the page's FlatBands.
            writer.WriteAttributeString("Id", band.Band.Name);
            writer.WriteAttributeString("IsVisible", band.IsEnabled.ToString());
            writer.WriteAttributeString("NewPage", band.NewPage.ToString());
            writer.WriteAttributeString("Filter", band.Filter);

            var tableBand = band as TableBandWrapper;
            if (tableBand != null)
            {
                WriteTable(tableBand, writer);
            }

            // Child bands are nested recursively, but the Bands element is written only when there
            // is at least one child.
            if ((band.Bands != null) && (band.Bands.Count > 0))
            {
                writer.WriteStartElement("Bands");
                foreach (var subBand in band.Bands.OfType<DataBandWrapper>())
                {
                    WriteBand(subBand, writer);
                }
                writer.WriteEndElement();
            }

            writer.WriteStartElement("Sorts");
            var sorts = band.Sort.OfType<Sort>().ToArray();
            for (var i = 0; i < sorts.Length; i++)
            {
                var sort = sorts[i];
                // The sort's position is stored as Num so Deserialize can rebuild the sort list in
                // the same order.
                WriteSort(band.Band.Name, sort.Expression, sort.Descending, i, writer);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        private static void WriteSort(string bandId, string expression, bool descending, int number, XmlWriter writer)
        {
            writer.WriteStartElement("Sort");

            writer.WriteAttributeString("BandId", bandId);
            writer.WriteAttributeString("Expression", expression);
            writer.WriteAttributeString("Descending", descending.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Num", number.ToString(CultureInfo.InvariantCulture));

            writer.WriteEndElement();
        }

        /// <summary>
        /// Works as a streaming state machine. pageWrapper is the page most recently matched, and
        /// tableBand is the table band most recently matched. Each Band, Sort and Column element is
        /// applied against that context. Every step sits in its own try block, so a bad attribute
        /// only skips that element.
        /// </summary>
        public static void Deserialize(this SmartReportWrapper report, XmlReader reader)
        {
            // Keeps the original page list so pages can be re-added in XML order, with unmatched
            // ones restored at the end.
            var pageWrappers = report.Pages.ToArray();

            report.Pages.Clear();

            PageWrapper pageWrapper = null;

            TableBandWrapper tableBand = null;

            // The first Read moves past the XML declaration; the loop then visits every node,
            // including end tags.
            reader.Read();
            while (reader.Read())
            {
                try
                {
                    if (reader.Name.EndsWith("PageWrapper"))
                    {
                        try
                        {
                            var id = reader.GetAttribute("Id");
                            var cloneId = reader.GetAttribute("CloneId");
                            var order = Convert.ToInt32(reader.GetAttribute("Order"), CultureInfo.InvariantCulture);

                            // An Id is tried as written first, then as the original name derived
                            // by CloneHelper.ToOriginalName, so a clone's Id still finds its
                            // source page.
                            var ptw = pageWrappers.FirstOrDefault(p => p.Id == id) ?? pageWrappers.FirstOrDefault(p => p.Id == CloneHelper.ToOriginalName(id));
                            if (ptw == null)
                            {
                                // An unknown page clears the context, so its bands, sorts and
                                // columns are ignored instead of being applied to the previous
                                // page.
                                pageWrapper = null;
                                tableBand = null;
                                continue;
                            }

                            if (!string.IsNullOrEmpty(cloneId))
                            {
                                // A non-empty CloneId inserts a fresh clone instead of the
                                // original page. The insert position is clamped: Order 5 with 2
                                // pages so far inserts at index 2.
                                report.Pages.Insert(Math.Min(order, report.Pages.Count), ptw = ptw.Clone(cloneId));
                            }
                            else
                            {
                                report.Pages.Insert(Math.Min(order, report.Pages.Count), ptw);
                            }
                            pageWrapper = ptw;

                            ReadPageParams(ptw, reader);
                        }
                        catch { }
                    }

                    if (reader.Name == "Band")
                    {
                        try
                        {
                            // Cleared before the lookups so columns after an unmatched band are
                            // not applied to an earlier table band.
                            tableBand = null;

                            var id = reader.GetAttribute("Id");
                            if (pageWrapper == null)
                            {
                                continue;
                            }

                            var tbw = pageWrapper.FlatBands.FirstOrDefault(b => b.Name == id);
                            if (tbw == null)
                            {
                                continue;
                            }

                            tbw.IsEnabled = Convert.ToBoolean(reader.GetAttribute("IsVisible"), CultureInfo.InvariantCulture);

                            tbw.IsEnabled = Convert.ToBoolean(reader.GetAttribute("IsVisible"), CultureInfo.InvariantCulture);
                            tbw.NewPage = Convert.ToBoolean(reader.GetAttribute("NewPage"), CultureInfo.InvariantCulture);

                            var dws = tbw as DataBandWrapper;
                            if ((dws != null) &&
                                (pageWrapper is TablePageWrapper))
                            {
                                // Filters are restored only on table pages, even though Serialize
                                // writes a Filter for every band.
                                dws.Filter = reader.GetAttribute("Filter");
                            }

                            var ttw = dws as TableBandWrapper;
                            if (ttw != null)
                            {
                                tableBand = ttw;

                                var atis = reader.GetAttribute("TotalIsVisible");

                                // A missing TotalIsVisible attribute leaves totals visible.
                                ttw.TotalIsVisible = atis == null || Convert.ToBoolean(atis, CultureInfo.InvariantCulture);
                            }
                        }
                        catch { }
                    }

                    if (reader.Name == "Sort")
                    {
                        try
                        {
                            var id = reader.GetAttribute("BandId");
                            if (pageWrapper == null)
                            {
                                continue;
                            }

                            var tbw = pageWrapper.FlatBands.FirstOrDefault(b => b.Name == id);

                            if (!(tbw is DataBandWrapper))
                            {
                                continue;
                            }

                            var bandWrapper = (DataBandWrapper)tbw;

                            // Sorts arrive in Num order. The list is padded with empty Sort
                            // entries up to this index, this entry is set, and later entries are
                            // trimmed. Example: an old list of 3, then Num 0 leaves 1 entry, and
                            // Num 1 grows it to 2.
                            var sortIndex = Convert.ToInt32(reader.GetAttribute("Num"), CultureInfo.InvariantCulture);

                            while (bandWrapper.Sort.Count < sortIndex + 1) bandWrapper.Sort.Add(new Sort());

                            bandWrapper.Sort[sortIndex] = new Sort(reader.GetAttribute("Expression"), Convert.ToBoolean(reader.GetAttribute("Descending"), CultureInfo.InvariantCulture));
                            while (bandWrapper.Sort.Count > sortIndex + 1) bandWrapper.Sort.RemoveAt(sortIndex + 1);
                        }
                        catch { }
                    }

                    if (reader.Name == "Column")
                    {
                        try
                        {
                            // On a table page every Column goes to the page's own columns.
                            // Otherwise it goes to the current table band; if there is none,
                            // ReadColumn fails and the element is dropped.
                            var tableElement = pageWrapper as ITableElement ?? tableBand;
                            ReadColumn(tableElement, reader, tableElement is TableBandWrapper);
                        }
                        catch { }
                    }
                }
                catch { }
            }

            // Pages the XML did not mention are appended after the restored ones, keeping their
            // original relative order.
            foreach (var ptw in pageWrappers.Where(p => !report.Pages.Contains(p)).ToArray())
            {
                report.Pages.Add(ptw);
            }
        }

        /// <summary>
        /// Columns are matched by Id; unknown Ids are ignored. Only table bands keep separate total
        /// formats. A missing attribute falls back to Format, and on pages both total formats are
        /// forced to equal Format.
        /// </summary>
        private static void ReadColumn(ITableElement tableElement, XmlReader reader, bool separatedFormat)
        {
            var cw = tableElement.Columns.FirstOrDefault(c => c.Id == reader.GetAttribute("Id"));
            if (cw == null)
            {
                return;
            }

            cw.Name = reader.GetAttribute("Name");
            cw.Format = reader.GetAttribute("Format");
            cw.TotalFormat = separatedFormat ? reader.GetAttribute("TotalFormat") ?? cw.Format : cw.Format;
            cw.TotalExFormat = separatedFormat ? reader.GetAttribute("TotalExFormat") ?? cw.Format : cw.Format;
            cw.IsVisible = Convert.ToBoolean(reader.GetAttribute("IsVisible"), CultureInfo.InvariantCulture);
            cw.TotalIsVisible = Convert.ToBoolean(reader.GetAttribute("TotalIsVisible"), CultureInfo.InvariantCulture);
            cw.Width = Convert.ToSingle(reader.GetAttribute("Width"), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Order is also copied onto the page itself, besides deciding its position in
        /// report.Pages.
        /// </summary>
        private static void ReadPageParams(PageWrapper page, XmlReader reader)
        {
            page.Name = reader.GetAttribute("Name");
            page.Order = Convert.ToInt32(reader.GetAttribute("Order"), CultureInfo.InvariantCulture);
            page.IsVisible = Convert.ToBoolean(reader.GetAttribute("IsVisible"), CultureInfo.InvariantCulture);
            page.IsRejected = Convert.ToBoolean(reader.GetAttribute("IsRejected"), CultureInfo.InvariantCulture);
            page.NewPage = Convert.ToBoolean(reader.GetAttribute("NewPage"), CultureInfo.InvariantCulture);
            var tablePage = page as TablePageWrapper;

            if (tablePage == null)
            {
                return;
            }
            var atis = reader.GetAttribute("TotalIsVisible");
            // As for bands, an absent attribute means totals stay visible.
            tablePage.TotalIsVisible = atis == null || Convert.ToBoolean(atis, CultureInfo.InvariantCulture);
        }

        public static void Deserialize(this SmartReportWrapper report, string source)
        {
            // A null source leaves the report's pages untouched.
            if (source == null)
            {
                return;
            }
            using (var stringReader = new StringReader(source))
            {
                // With XmlResolver set to null, the reader does not fetch external entities or
                // DTDs referenced by the text.
                report.Deserialize(new XmlTextReader(stringReader) { XmlResolver = null });
            }
        }
    }
}
