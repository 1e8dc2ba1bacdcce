/*
 * Holds a collection of Extra entries, each with a key, group and value, and moves it between the
 * model and XML. SelfFromNative adopts the Extras found by reflection on parentResult.
 * SelfToNative puts the held collection onto parentResult, as the property value when that is null
 * and writable, or by appending its entries to an existing collection. ToXml writes each entry as
 * an extra element with its value serialized by runtime type, and FromXml reads such elements back
 * into the held collection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model;
using Welnovel.Converter.CommonTypes;
using Welnovel.Converter.Logger;

namespace Welnovel.Converter.Analytic3Plugin.DataClasses
{
    public class Analytic3Extras : NativeElementBase
    {
        protected override string ClassName
        {
            get { return "extras"; }
        }

        /// <summary>
        /// Starts empty; SelfFromNative replaces it with the model's own collection, so both then
        /// share one object, and FromXml appends to whatever is held.
        /// </summary>
        private Extras _extras = new Extras();

        protected override object SelfToNative(object target, object parentResult)
        {
            // Any parentResult type with a public property named Extras is handled; without one,
            // nothing changes.
            PropertyInfo chromatogramExtrasPi = parentResult.GetType().GetProperty("Extras");
            if (null == chromatogramExtrasPi)
                return parentResult;

            Extras chromatogramExtras = chromatogramExtrasPi.GetValue(parentResult, null) as Extras;
            if (chromatogramExtras == null)
            {
                // A read-only property that is still null is left unset, and the extras are then
                // not attached.
                if (chromatogramExtrasPi.CanWrite)
                    chromatogramExtrasPi.SetValue(parentResult, _extras, null);
            }
            else if (!ReferenceEquals(chromatogramExtras, _extras))
            {
                // Reached only when the model holds a different collection, because the reference
                // check keeps the held entries from being added to themselves.
                foreach (var extra in _extras)
                    chromatogramExtras.Add(extra);
            }
            return parentResult;
        }

        protected override object SelfFromNative(object source, object parentResult)
        {
            PropertyInfo parentResultExtrasPi = parentResult.GetType().GetProperty("Extras");
            if (null == parentResultExtrasPi)
                return parentResult;

            Extras parentResultExtras = parentResultExtrasPi.GetValue(parentResult, null) as Extras;
            if (parentResultExtras == null)
                return parentResult;

            _extras = parentResultExtras;

            return parentResult;
        }

        public override XElement ToXml(XElement parent)
        {
            // The extras element is attached to parent when one is given, but parent is what gets
            // returned, so a null parent yields null.
            XElement elem = new XElement("extras");
            if (parent != null)
                parent.Add(elem);
            foreach (var extra in _extras)
            {
                XElement wpc = new XElement("extra");
                GetAttribute("key", wpc, extra.Key);
                GetAttribute("group", wpc, extra.Group);
                // Each value is serialized with a serializer built for its runtime type, which is
                // kept in the "type" attribute so FromXml can build the same serializer. The value
                // goes through a document, as an element's writer refuses the serializer's
                // start of document.
                GetAttribute("type", wpc, extra.Value.GetType().AssemblyQualifiedName);
                XmlSerializer serializer = new XmlSerializer(extra.Value.GetType());
                var valueDocument = new XDocument();
                using (var writer = valueDocument.CreateWriter())
                    serializer.Serialize(writer, extra.Value);
                wpc.Add(valueDocument.Root);
                elem.Add(wpc);
            }
            return parent;
        }

        public override void FromXml(XElement element)
        {
            // Each child element is read as one extra, so a child without a type attribute or a
            // value element throws. Entries lacking key or group are dropped after their value has
            // been read.
            foreach (var eExtra in element.Elements())
            {
                XAttribute keyAtr = eExtra.Attribute("key");
                XAttribute groupAtr = eExtra.Attribute("group");
                // The serializer is built for the type ToXml recorded and reads the value's element.
                XmlSerializer serializer = new XmlSerializer(Type.GetType(eExtra.Attribute("type").Value));
                object value = serializer.Deserialize(eExtra.Elements().First().CreateReader());
                if (keyAtr != null && value != null && groupAtr != null)
                {
                    _extras.Add(new Extra {Group = groupAtr.Value, Key = keyAtr.Value, Value = value});
                }
            }
        }

        /// <summary>
        /// Returns the held collection itself, which may be the model's own.
        /// </summary>
        public Extras Extras
        {
            get { return _extras; }
        }
    }
}
