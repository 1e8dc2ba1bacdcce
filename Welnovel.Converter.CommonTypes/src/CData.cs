/*
 * Wraps an XML element whose tag name is given at construction and whose content is a CDATA
 * section holding Text. ToXml writes that section after the base element, and FromXml reads it
 * back.
 */
using System.Xml.Linq;

namespace Welnovel.Converter.CommonTypes
{
    public class CData : ElementBase
    {
        private readonly string _name;
        private string _text;

        public CData(string name, string id = null, string text = null)
        {
            _name = name;
            Id = id;
            _text = text;
        }

        [WritableAs("id")]
        public string Id { get; set; }

        public string Text
        {
            get { return _text; }

            set { _text = value;
                InvokePropertyChanged(() => Text);
            }
        }

        protected override string ClassName
        {
            get { return _name; }
        }

        public override XElement ToXml(XElement parent)
        {
            XElement xmlNode = base.ToXml(parent);
            // A null Text is written as an empty CDATA section, so the element always has exactly
            // one CDATA child.
            var cdata = new XCData(Text??"");
            xmlNode.Add(cdata);
            return xmlNode;
        }

        public override void FromXml(XElement element)
        {
            base.FromXml(element);

            // If there are several CDATA nodes, the last one wins. If there are none, Text keeps
            // its previous value.
            foreach (var node in element.Nodes())
            {
                if (node is XCData)
                {
                    Text = ((XCData)node).Value;
                }
            }
        }
    }
}
