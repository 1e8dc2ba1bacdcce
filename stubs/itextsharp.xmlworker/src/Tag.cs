// Stand-in for iTextSharp XML Worker: the parsed tag, the worker context and the worker.
using System.Collections.Generic;

namespace iTextSharp.tool.xml
{
    /// <summary>
    /// An element of the parsed HTML: its attributes, its resolved CSS and its children (tags and texts).
    /// </summary>
    public class Tag
    {
        public Tag(string name, IDictionary<string, string> attributes)
        {
            Name = name;
            Attributes = attributes;
        }

        public string Name { get; }
        public IDictionary<string, string> Attributes { get; }
        public IDictionary<string, string> CSS { get; } = new Dictionary<string, string>();
        public Tag Parent { get; internal set; }
        internal List<object> Children { get; } = new List<object>();
    }

    public interface IWorkerContext
    {
    }

    internal class WorkerContext : IWorkerContext
    {
        public pipeline.html.HtmlPipelineContext Html { get; set; }
        public Tag Current { get; set; }
    }

    public interface IPipeline
    {
    }

    public class XMLWorker
    {
        internal IPipeline Pipeline { get; }

        public XMLWorker(IPipeline pipeline, bool parseHtml)
        {
            Pipeline = pipeline;
        }

        /// <summary>
        /// The elements are written as each top-level tag ends, so nothing is left to flush here.
        /// </summary>
        public void Close()
        {
        }
    }

    public class XMLWorkerFontProvider
    {
    }

    public class XMLWorkerHelper
    {
        private static readonly XMLWorkerHelper Instance = new XMLWorkerHelper();

        public static XMLWorkerHelper GetInstance() => Instance;

        public pipeline.css.ICSSResolver GetDefaultCssResolver(bool addDefaultCss) => new pipeline.css.StyleAttrCSSResolver();
    }
}
