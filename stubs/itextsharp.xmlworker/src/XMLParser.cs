// Stand-in for iTextSharp XML Worker's XMLParser: reads the HTML into tags, resolves their CSS, runs the tag
// processors from the innermost tag outwards and writes the elements of each top-level tag to the document.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text;
using iTextSharp.tool.xml.pipeline.css;
using iTextSharp.tool.xml.pipeline.end;
using iTextSharp.tool.xml.pipeline.html;

namespace iTextSharp.tool.xml.parser
{
    public class XMLParser
    {
        private static readonly HashSet<string> Void = new HashSet<string> { "br", "hr", "img", "meta", "link", "input", "col" };
        private static readonly Regex Token = new Regex(@"<!--.*?-->|<!\[CDATA\[.*?\]\]>|<![^>]*>|<\?.*?\?>|<(/?)([a-zA-Z][\w:-]*)((?:\s+[^\s=/>]+(?:\s*=\s*(?:""[^""]*""|'[^']*'|[^\s>]+))?)*)\s*(/?)>|[^<]+|<", RegexOptions.Singleline);
        private static readonly Regex Attribute = new Regex(@"([^\s=/>]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?");

        private readonly XMLWorker _worker;

        /// <summary>
        /// This stub ignores isHtml and encoding, while XML Worker's parser keeps both.
        /// </summary>
        public XMLParser(bool isHtml, XMLWorker worker, Encoding encoding)
        {
            _worker = worker;
        }

        public void Parse(TextReader reader)
        {
            var root = Read(reader.ReadToEnd());
            var cssPipeline = _worker.Pipeline as CssResolverPipeline;
            var htmlPipeline = (cssPipeline?.Next ?? _worker.Pipeline) as HtmlPipeline;
            var pdf = htmlPipeline?.Next as PdfWriterPipeline;
            // This stub writes nothing unless the chain is CSS resolver, HTML, then PDF writer,
            // and it returns without an error. XML Worker's parser hands every tag to whatever
            // pipeline it was given.
            if (htmlPipeline == null || pdf == null)
                return;
            var resolver = cssPipeline?.Resolver ?? new StyleAttrCSSResolver();
            if (resolver is StyleAttrCSSResolver styles)
                foreach (var style in FindAll(root, "style"))
                    foreach (var child in style.Children)
                        if (child is string css) styles.AddCss(css);
            var context = new WorkerContext { Html = htmlPipeline.Context };
            var factory = htmlPipeline.Context.TagFactory ?? html.Tags.GetHtmlTagProcessorFactory();
            var body = FindAll(root, "body");
            var top = body.Count > 0 ? body[0] : root;
            resolver.Resolve(top);
            foreach (var child in top.Children)
                pdf.Write(Process(child, context, factory, resolver));
        }

        private static IList<IElement> Process(object node, WorkerContext context, html.ITagProcessorFactory factory, ICSSResolver resolver)
        {
            if (node is string text)
            {
                var tag = new Tag("#text", new Dictionary<string, string>());
                var parent = context.Current;
                text = Regex.Replace(WebUtility.HtmlDecode(text), @"\s+", " ");
                if (text.Trim().Length == 0 && (parent == null || parent.Name != "span")) return new List<IElement>();
                foreach (var pair in parent?.CSS ?? new Dictionary<string, string>()) tag.CSS[pair.Key] = pair.Value;
                return new List<IElement> { new html.CssAppliers().Apply(new Chunk(text), tag, context.Html) };
            }
            var element = (Tag)node;
            resolver.Resolve(element);
            var content = new List<IElement>();
            foreach (var child in element.Children)
            {
                var saved = context.Current;
                context.Current = element;
                content.AddRange(Process(child, context, factory, resolver));
                context.Current = saved;
            }
            return factory.GetProcessor(element.Name).End(context, element, content);
        }

        private static List<Tag> FindAll(Tag tag, string name)
        {
            var result = new List<Tag>();
            foreach (var child in tag.Children)
                if (child is Tag childTag)
                {
                    if (childTag.Name == name) result.Add(childTag);
                    result.AddRange(FindAll(childTag, name));
                }
            return result;
        }

        /// <summary>
        /// Builds the tag tree; an end tag closes the nearest open tag of its name, void tags close at once.
        /// </summary>
        private static Tag Read(string html)
        {
            var root = new Tag("#root", new Dictionary<string, string>());
            var current = root;
            foreach (Match m in Token.Matches(html))
            {
                if (m.Value.StartsWith("<!") || m.Value.StartsWith("<?")) continue;
                if (!m.Groups[2].Success)
                {
                    current.Children.Add(m.Value);
                    continue;
                }
                var name = m.Groups[2].Value.ToLowerInvariant();
                if (m.Groups[1].Value == "/")
                {
                    for (var open = current; open != root; open = open.Parent)
                        if (open.Name == name)
                        {
                            current = open.Parent;
                            break;
                        }
                    continue;
                }
                var attributes = new Dictionary<string, string>();
                foreach (Match a in Attribute.Matches(m.Groups[3].Value))
                    attributes[a.Groups[1].Value.ToLowerInvariant()] = WebUtility.HtmlDecode(a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Value);
                var tag = new Tag(name, attributes) { Parent = current };
                current.Children.Add(tag);
                if (!Void.Contains(name) && m.Groups[4].Value != "/")
                    current = tag;
            }
            return root;
        }
    }
}
