// Stand-in for iTextSharp XML Worker: the pipelines that connect the parser with the document.
using System.Collections.Generic;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.tool.xml.html;

namespace iTextSharp.tool.xml.pipeline.css
{
    public interface ICSSResolver
    {
        void Resolve(Tag tag);
    }

    /// <summary>
    /// Resolves the CSS of a tag from the inherited text properties, the rules of the style blocks (tag,
    /// .class and tag.class selectors) and the style attribute, in that order.
    /// </summary>
    public class StyleAttrCSSResolver : ICSSResolver
    {
        private static readonly string[] Inherited = { "color", "font-weight", "font-style", "font-size", "text-align", "font-family" };
        internal List<KeyValuePair<string, string>> Rules { get; } = new List<KeyValuePair<string, string>>();

        internal void AddCss(string css)
        {
            css = System.Text.RegularExpressions.Regex.Replace(css, @"/\*.*?\*/", "", System.Text.RegularExpressions.RegexOptions.Singleline);
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(css, @"([^{}]+)\{([^{}]*)\}"))
                foreach (var selector in m.Groups[1].Value.Split(','))
                    Rules.Add(new KeyValuePair<string, string>(selector.Trim().ToLowerInvariant(), m.Groups[2].Value));
        }

        public void Resolve(Tag tag)
        {
            if (tag.Parent != null)
                foreach (var name in Inherited)
                    if (tag.Parent.CSS.TryGetValue(name, out var value))
                        tag.CSS[name] = value;
            foreach (var rule in Rules)
            {
                // "a b": the tag matches b and one of its ancestors matches a.
                var parts = rule.Key.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                // Selectors with a colon are skipped, and each part only matches tag, .class or
                // tag.class. XML Worker's resolver also handles forms such as #id, which never
                // match here.
                if (parts.Length == 0 || rule.Key.Contains(":") || !Matches(tag, parts[parts.Length - 1])) continue;
                if (MatchesAncestors(tag, parts)) Apply(tag, rule.Value);
            }
            if (tag.Attributes.TryGetValue("style", out var style))
                Apply(tag, style);
        }

        /// <summary>
        /// A simple selector: tag, .class or tag.class.
        /// </summary>
        private static bool Matches(Tag tag, string selector)
        {
            var parts = selector.Split('.');
            if (parts.Length > 2) return false;
            tag.Attributes.TryGetValue("class", out var classes);
            return (parts[0].Length == 0 || parts[0] == tag.Name)
                   && (parts.Length == 1 || System.Array.IndexOf((classes ?? "").Split(' '), parts[1]) >= 0);
        }

        private static bool MatchesAncestors(Tag tag, string[] parts)
        {
            int i = parts.Length - 2;
            for (var ancestor = tag.Parent; ancestor != null && i >= 0; ancestor = ancestor.Parent)
                if (Matches(ancestor, parts[i])) i--;
            return i < 0;
        }

        private static void Apply(Tag tag, string declarations)
        {
            foreach (var declaration in declarations.Split(';'))
            {
                var i = declaration.IndexOf(':');
                if (i <= 0) continue;
                var name = declaration.Substring(0, i).Trim().ToLowerInvariant();
                var value = declaration.Substring(i + 1).Trim().ToLowerInvariant();
                if (name == "border" || name == "border-bottom" || name == "border-top" || name == "border-left" || name == "border-right")
                {
                    // "solid 1px black" gives the side's style; "none" or "0" removes it.
                    var style = value.Contains("dotted") ? "dotted" : value.Contains("none") || value == "0" ? "none" : "solid";
                    foreach (var side in name == "border" ? new[] { "top", "bottom", "left", "right" } : new[] { name.Substring(7) })
                        tag.CSS["border-" + side + "-style"] = style;
                    continue;
                }
                tag.CSS[name] = value;
            }
        }
    }

    public class CssResolverPipeline : IPipeline
    {
        public CssResolverPipeline(ICSSResolver cssResolver, IPipeline next)
        {
            Resolver = cssResolver;
            Next = next;
        }

        internal ICSSResolver Resolver { get; }
        internal IPipeline Next { get; }
    }
}

namespace iTextSharp.tool.xml.pipeline.html
{
    public class HtmlPipelineContext
    {
        public HtmlPipelineContext(CssAppliers cssAppliers)
        {
            CssAppliers = cssAppliers;
        }

        internal CssAppliers CssAppliers { get; }
        internal ITagProcessorFactory TagFactory { get; private set; }
        internal bool AcceptUnknown { get; private set; }

        public HtmlPipelineContext SetAcceptUnknown(bool acceptUnknown)
        {
            AcceptUnknown = acceptUnknown;
            return this;
        }

        /// <summary>
        /// The flag is ignored in this stub, so headings never become bookmarks, unlike XML Worker,
        /// which bookmarks h1 to h6 when the flag is set.
        /// </summary>
        public HtmlPipelineContext AutoBookmark(bool autoBookmark) => this;

        public HtmlPipelineContext SetTagFactory(ITagProcessorFactory factory)
        {
            TagFactory = factory;
            return this;
        }
    }

    public class HtmlPipeline : IPipeline
    {
        public HtmlPipeline(HtmlPipelineContext context, IPipeline next)
        {
            Context = context;
            Next = next;
        }

        internal HtmlPipelineContext Context { get; }
        internal IPipeline Next { get; }
    }
}

namespace iTextSharp.tool.xml.pipeline.end
{
    public class PdfWriterPipeline : IPipeline
    {
        public PdfWriterPipeline(Document document, PdfWriter writer)
        {
            Document = document;
        }

        internal Document Document { get; }

        internal void Write(IEnumerable<IElement> elements)
        {
            foreach (var element in elements)
            {
                if (element is Chunk chunk && chunk == Chunk.Nextpage)
                    Document.NewPage();
                else
                    Document.Add(element);
            }
        }
    }
}
