/*
 * Holds one report section: a title, optional raw HTML, subsections and closing messages, plus
 * flags that the renderers read for page breaks and message numbering. Its own messages are
 * written out as HTML paragraphs. Subsections are collected through an add method that ignores
 * null and creates the list on first use.
 */
using System.Collections.Generic;
using System.Text;

namespace Welnovel.ReportHelper
{
    public class ReportSection
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<ReportSubSection> SubSections { get; set; }
        /// <summary>
        /// Starts as an empty collection, but GetHtmlMessages still returns early when it has been
        /// set to null.
        /// </summary>
        public Cells Messages { get; set; } = new Cells();
        public string Html { get; set; }
        public bool IsNewPdfPage { get; set; }
        public bool IsNumerableMessages { get; set; }

        public ReportSection()
        {
            IsNumerableMessages = true;
        }

        /// <summary>
        /// Replaces any existing messages with a single error-styled cell and returns this same
        /// instance rather than a new section.
        /// </summary>
        public ReportSection ReturnEmptySection(string message)
        {
            this.Messages = new Cells(new Cell[] { new Cell(message, CellStyle.Error, "R") });
            return this;
        }
            

        public void GetHtmlMessages(StringBuilder sb)
        {
            if (Messages == null)
                return;
            foreach (Cell message in Messages)
            {
                string style = message.GetStyle();
                string text = message.GetValue();
                string bb = "";

                // A bottom-border rule in the cell style is taken out of the paragraph style and
                // drawn as a following hr element of class bb instead.
                if (style.Contains("border-bottom: solid 1px black;"))
                {
                    style = style.Replace("border-bottom: solid 1px black;", "");
                    bb = @"<hr class=""bb"" align=""left""/>";
                }

                sb.AppendLine($@"<p{style}>{text}</p>{bb}");
            }
        }

        public void AddSubSection(ReportSubSection subSection)
        {
            if(subSection == null)
                return;

            // The list is created lazily, so SubSections stays null until the first non-null
            // subsection is added.
            if(SubSections == null)
                SubSections = new List<ReportSubSection>();
            SubSections.Add(subSection);
        }
    }
}
