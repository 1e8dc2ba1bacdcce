// Stand-in for iTextSharp XML Worker: the tag processors that turn tags into iTextSharp elements.
using System;
using System.Collections.Generic;
using System.Globalization;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.tool.xml.pipeline.html;

namespace iTextSharp.tool.xml.html
{
    public static class HTML
    {
        public static class Tag
        {
            public const string IMG = "img";
            public const string TD = "td";
        }
    }

    public interface ITagProcessor
    {
        IList<IElement> End(IWorkerContext ctx, xml.Tag tag, IList<IElement> currentContent);
    }

    public interface ITagProcessorFactory
    {
        ITagProcessor GetProcessor(string tag);
    }

    public class DefaultTagProcessorFactory : ITagProcessorFactory
    {
        private readonly Dictionary<string, ITagProcessor> _processors = new Dictionary<string, ITagProcessor>();

        internal DefaultTagProcessorFactory()
        {
            var block = new Block();
            foreach (var name in new[] { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "body", "html", "ul", "ol", "center", "blockquote", "pre" })
                _processors[name] = block;
            _processors["table"] = new table.Table();
            _processors["tr"] = new table.TableRow();
            _processors["td"] = new table.TableData();
            _processors["th"] = new table.TableData();
            _processors["img"] = new Image();
            _processors["br"] = new Break();
            _processors["hr"] = new HorizontalRule();
            foreach (var name in new[] { "head", "style", "script", "title", "meta", "link" })
                _processors[name] = new Skip();
        }

        public void RemoveProcessor(string tag) => _processors.Remove(tag);

        public void AddProcessor(string tag, ITagProcessor processor) => _processors[tag] = processor;

        /// <summary>
        /// Tags with no processor of their own (span, b, i, a...) hand on their content, styled by their CSS.
        /// </summary>
        public ITagProcessor GetProcessor(string tag) => _processors.TryGetValue(tag, out var processor) ? processor : Inline.Instance;
    }

    public static class Tags
    {
        public static ITagProcessorFactory GetHtmlTagProcessorFactory() => new DefaultTagProcessorFactory();
    }

    /// <summary>
    /// Applies the CSS of a tag to an element: fonts of texts, alignment of paragraphs, size of images.
    /// </summary>
    public class CssAppliers
    {
        public IElement Apply(IElement element, xml.Tag tag, HtmlPipelineContext context)
        {
            switch (element)
            {
                case text.Image image:
                    var width = Size(tag, "width");
                    var height = Size(tag, "height");
                    if (width > 0 && height > 0) image.ScaleAbsolute(width, height);
                    else if (width > 0) image.ScaleAbsolute(width, image.Height * width / image.Width);
                    else if (height > 0) image.ScaleAbsolute(image.Width * height / image.Height, height);
                    break;
                case Paragraph paragraph:
                    paragraph.Alignment = Alignment(tag);
                    break;
                case Chunk chunk:
                    if (chunk.Content.Length > 0) chunk.Font = GetFont(tag);
                    break;
            }
            return element;
        }

        internal static int Alignment(xml.Tag tag)
        {
            tag.CSS.TryGetValue("text-align", out var align);
            return align == "right" ? Element.ALIGN_RIGHT : align == "center" ? Element.ALIGN_CENTER : align == "justify" ? Element.ALIGN_JUSTIFIED : Element.ALIGN_LEFT;
        }

        private static float Size(xml.Tag tag, string name)
        {
            if (!tag.CSS.TryGetValue(name, out var text) && !tag.Attributes.TryGetValue(name, out text)) return 0;
            return float.TryParse(text.Replace("px", "").Replace("pt", "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value * (text.EndsWith("pt") ? 1 : 0.75f) : 0;
        }

        /// <summary>
        /// A registered Arial Unicode is taken for every text, so non-Latin letters are drawn; else Helvetica.
        /// </summary>
        internal static Font GetFont(xml.Tag tag)
        {
            var css = tag.CSS;
            float size = 10;
            if (css.TryGetValue("font-size", out var fontSize))
            {
                var number = fontSize.Replace("px", "").Replace("pt", "").Replace("em", "").Trim();
                if (float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    size = fontSize.EndsWith("em") ? value * 10 : fontSize.EndsWith("pt") ? value : value * 0.75f;
            }
            var style = Font.NORMAL;
            if (css.TryGetValue("font-weight", out var weight) && (weight == "bold" || weight == "bolder" || weight == "700")) style |= Font.BOLD;
            if (css.TryGetValue("font-style", out var italic) && italic == "italic") style |= Font.ITALIC;
            if (css.TryGetValue("text-decoration", out var decoration) && decoration.Contains("underline")) style |= Font.UNDERLINE;
            var color = BaseColor.Black;
            // Only these names are known in this stub. Any other value, #rrggbb included, leaves
            // the text black, where XML Worker also reads hex colors and the other color names.
            if (css.TryGetValue("color", out var colorName))
                color = colorName == "red" ? BaseColor.Red : colorName == "gray" || colorName == "grey" ? BaseColor.Gray : colorName == "darkorange" ? new BaseColor(255, 140, 0) : colorName == "blue" ? BaseColor.Blue : color;
            return FontFactory.IsRegistered("arial unicode ms")
                ? FontFactory.GetFont("arial unicode ms", BaseFont.IDENTITY_H, true, size, style, color)
                : FontFactory.GetFont(FontFactory.HELVETICA, size, style, color);
        }
    }

    public class CssAppliersImpl : CssAppliers
    {
        /// <summary>
        /// The font provider is ignored in this stub. GetFont picks Arial Unicode or Helvetica,
        /// whereas XML Worker takes fonts from the given provider.
        /// </summary>
        public CssAppliersImpl(XMLWorkerFontProvider fontProvider)
        {
        }
    }

    public abstract class AbstractTagProcessor : ITagProcessor
    {
        public abstract IList<IElement> End(IWorkerContext ctx, xml.Tag tag, IList<IElement> currentContent);

        protected HtmlPipelineContext GetHtmlPipelineContext(IWorkerContext ctx) => ((WorkerContext)ctx).Html;

        protected CssAppliers GetCssAppliers() => new CssAppliers();

        /// <summary>
        /// The content as one phrase, for cells and paragraphs.
        /// </summary>
        internal static Phrase ToPhrase(IList<IElement> content, out List<IElement> blocks)
        {
            var phrase = new Phrase();
            blocks = new List<IElement>();
            foreach (var element in content)
            {
                if (element is Chunk || element is Phrase && !(element is Paragraph)) phrase.Add(element);
                else blocks.Add(element);
            }
            return phrase;
        }
    }

    internal class Inline : AbstractTagProcessor
    {
        public static readonly Inline Instance = new Inline();

        public override IList<IElement> End(IWorkerContext ctx, xml.Tag tag, IList<IElement> currentContent) => currentContent;
    }

    internal class Skip : AbstractTagProcessor
    {
        public override IList<IElement> End(IWorkerContext ctx, xml.Tag tag, IList<IElement> currentContent) => new List<IElement>();
    }

    internal class Break : AbstractTagProcessor
    {
        public override IList<IElement> End(IWorkerContext ctx, xml.Tag tag, IList<IElement> currentContent) => new List<IElement> { Chunk.Newline };
    }

    internal class HorizontalRule : AbstractTagProcessor
    {
        public override IList<IElement> End(IWorkerContext ctx, xml.Tag tag, IList<IElement> currentContent) =>
            new List<IElement> { new Paragraph(new Chunk(new iTextSharp.text.pdf.draw.LineSeparator())) };
    }

    /// <summary>
    /// Paragraph-like tags: the texts become one paragraph, nested blocks follow it; "page-break-before:
    /// always" starts a new page first.
    /// </summary>
    internal class Block : AbstractTagProcessor
    {
        public override IList<IElement> End(IWorkerContext ctx, xml.Tag tag, IList<IElement> currentContent)
        {
            var result = new List<IElement>();
            if (tag.CSS.TryGetValue("page-break-before", out var pageBreak) && pageBreak == "always")
                result.Add(Chunk.Nextpage);
            var phrase = ToPhrase(currentContent, out var blocks);
            if (phrase.Count > 0)
            {
                var paragraph = new Paragraph(phrase) { SpacingAfter = tag.Name.StartsWith("h") || tag.Name == "p" ? 4 : 0 };
                result.Add(GetCssAppliers().Apply(paragraph, tag, GetHtmlPipelineContext(ctx)));
            }
            result.AddRange(blocks);
            return result;
        }
    }

    /// <summary>
    /// img: a picture read from its src (a file or an address).
    /// </summary>
    public class Image : AbstractTagProcessor
    {
        public override IList<IElement> End(IWorkerContext ctx, xml.Tag tag, IList<IElement> currentContent)
        {
            var list = new List<IElement>();
            if (!tag.Attributes.TryGetValue("src", out var src) || string.IsNullOrEmpty(src))
                return list;
            try
            {
                var image = text.Image.GetInstance(src);
                list.Add(GetCssAppliers().Apply(new Chunk((text.Image)GetCssAppliers().Apply(image, tag, GetHtmlPipelineContext(ctx)), 0, 0, true), tag, GetHtmlPipelineContext(ctx)));
            }
            catch (Exception)
            {
                // A picture that cannot be read is left out, as a browser would.
            }
            return list;
        }
    }
}

namespace iTextSharp.tool.xml.html.table
{
    /// <summary>
    /// td and th: a cell with the content, its alignment, spans and borders; th is bold.
    /// </summary>
    public class TableData : AbstractTagProcessor
    {
        public override IList<IElement> End(IWorkerContext ctx, xml.Tag tag, IList<IElement> currentContent)
        {
            var phrase = ToPhrase(currentContent, out var blocks);
            var cell = new PdfPCell { Padding = 2, HorizontalAlignment = CssAppliers.Alignment(tag) };
            if (phrase.Count > 0 || blocks.Count == 0)
                cell.AddElement(new Paragraph(phrase) { Alignment = cell.HorizontalAlignment });
            foreach (var block in blocks)
                cell.AddElement(block);
            if (tag.Attributes.TryGetValue("colspan", out var colspan) && int.TryParse(colspan, out var columns)) cell.Colspan = columns;
            if (tag.Attributes.TryGetValue("rowspan", out var rowspan) && int.TryParse(rowspan, out var rows)) cell.Rowspan = rows;
            var border = Rectangle.NO_BORDER;
            foreach (var side in new[] { ("top", Rectangle.TOP_BORDER), ("bottom", Rectangle.BOTTOM_BORDER), ("left", Rectangle.LEFT_BORDER), ("right", Rectangle.RIGHT_BORDER) })
                if (tag.CSS.TryGetValue("border-" + side.Item1 + "-style", out var style) && style != "none")
                    border |= side.Item2;
            cell.Border = border;
            cell.BorderWidth = 0.5f;
            return new List<IElement> { cell };
        }
    }

    internal class TableRow : AbstractTagProcessor
    {
        public override IList<IElement> End(IWorkerContext ctx, xml.Tag tag, IList<IElement> currentContent)
        {
            var cells = new List<IElement>();
            foreach (var element in currentContent)
                if (element is PdfPCell) cells.Add(element);
            // The row is handed to the table as one list element.
            return new List<IElement> { new ListRow(cells) };
        }
    }

    internal class ListRow : Phrase
    {
        public ListRow(List<IElement> cells) => Cells = cells;
        public List<IElement> Cells { get; }
    }

    /// <summary>
    /// A table as wide as the page; the number of columns is taken from the widest row, rows spanned from
    /// above counted.
    /// </summary>
    internal class Table : AbstractTagProcessor
    {
        public override IList<IElement> End(IWorkerContext ctx, xml.Tag tag, IList<IElement> currentContent)
        {
            var rows = new List<ListRow>();
            foreach (var element in currentContent)
                if (element is ListRow row) rows.Add(row);
            var columns = 1;
            var spans = new Dictionary<int, int>();
            for (int r = 0; r < rows.Count; r++)
            {
                var count = 0;
                if (spans.TryGetValue(r, out var spanned)) count += spanned;
                foreach (PdfPCell cell in rows[r].Cells)
                {
                    count += Math.Max(1, cell.Colspan);
                    for (int below = 1; below < cell.Rowspan; below++)
                        spans[r + below] = (spans.TryGetValue(r + below, out var s) ? s : 0) + Math.Max(1, cell.Colspan);
                }
                columns = Math.Max(columns, count);
            }
            var table = new PdfPTable(columns) { WidthPercentage = 100, SpacingAfter = 6 };
            foreach (var row in rows)
            {
                foreach (PdfPCell cell in row.Cells)
                    table.AddCell(cell);
                table.CompleteRow();
            }
            return new List<IElement> { table };
        }
    }
}
