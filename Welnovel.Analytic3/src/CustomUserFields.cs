/*
 * Loads, holds and saves a tree of user-defined fields kept as XML, where each element is one
 * field and its attributes carry name, flags, value and value type. Load parses the file into
 * RootField recursively through the private Load, and Save walks the same tree back into elements
 * through CreateElement and AddAttribute. UserField stores its value as an object whose meaning
 * follows ValueType, and ValueStr converts it to and from invariant text. Setting ValueType resets
 * the value, so the type must be set before the value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Welnovel.Analytic3 {
    public class CustomUserFields {
        public const string Name = "Name";
        public const string Value = "Value";
        public const string ValueType = "ValueType";
        public const string IsGroup = "IsGroup";
        public const string IsDefault = "IsDefault";

        public const string DefaultFileName = "UserFields.xml";
        /// <summary>
        /// Resolved on each access from Core.RootFolder, so it follows any change to that folder.
        /// </summary>
        public static string DefaultFile { get { return Path.Combine(Core.RootFolder, DefaultFileName); } }

        public UserField RootField { get; private set; }

        /// <summary>
        /// A null or empty fileName selects DefaultFile. A failure that reaches this method, such
        /// as a missing file or malformed XML, is swallowed and leaves RootField as a new empty
        /// field.
        /// </summary>
        public void Load(string fileName = null) {
            try {
                var file = string.IsNullOrEmpty(fileName) ? DefaultFile : fileName;
                var xDoc = new XmlDocument();
                xDoc.Load(file);
                // The root element becomes the root field, whatever declaration or comments
                // precede it.
                var xRoot = xDoc.DocumentElement;
                RootField = new UserField();
                Load(RootField, xRoot);
            } catch (Exception) {

                RootField = new UserField();
            }
        }
        /// <summary>
        /// Copies the node name into Key, reads the known attributes, then recurses into every
        /// child node. Attributes not named by the constants are ignored, and an unparsable
        /// IsGroup, IsDefault or ValueType leaves that property unchanged.
        /// </summary>
        private void Load(UserField userField, XmlNode node) {
            userField.Key = node.Name;
            if (node.Attributes != null)
            {
                // Value is held back until the loop ends because setting ValueType resets Value,
                // so the result does not depend on attribute order.
                string strvalue = null;
                foreach (XmlAttribute attr in node.Attributes)
                {
                    if (attr.Name == Name)
                        userField.Name = attr.Value;
                    else if (attr.Name == IsGroup)
                    {
                        bool bvalue;
                        if (bool.TryParse(attr.Value, out bvalue))
                            userField.IsGroup = bvalue;

                    }
                    else if (attr.Name == IsDefault)
                    {
                        bool bvalue;
                        if (bool.TryParse(attr.Value, out bvalue))
                            userField.IsDefault = bvalue;

                    }
                    else if (attr.Name == Value)
                        strvalue = attr.Value;
                    else if (attr.Name == ValueType)
                    {
                        Welnovel.Analytic3.ValueType value;
                        if (Enum.TryParse(attr.Value, out value))
                            userField.ValueType = value;

                    }

                }

                // Runs even without a Value attribute: a String field gets an empty string, while
                // for Double or Date parsing null throws and the setter falls back to 0.0 or
                // default(DateTime).
                userField.ValueStr = strvalue;

            }

            foreach (XmlNode n in node.ChildNodes) {
                var field = new UserField();
                // A child that fails to load is skipped on its own, so its siblings and the parent
                // are kept.
                try {
                    Load(field, n);
                } catch (Exception) {
                    
                    continue;
                }
               
                userField.NextFields.Add(field);
            }
        }
        public void Save(string fileName) {
            var xDoc = new XmlDocument();
            Save(xDoc, RootField);
            xDoc.Save(fileName);
            
        }
        /// <summary>
        /// Depth-first: each field's element is created under its parent before its children are
        /// written beneath it, and a null node makes the field the document root.
        /// </summary>
        private  void Save(XmlDocument doc, UserField field, XmlNode node = null) {
            var currentNode = CreateElement(doc, field, node);
            foreach (var nextField in field.NextFields) {
                Save(doc, nextField, currentNode);
            }
        }
        private static XmlNode CreateElement(XmlDocument document, UserField userField, XmlNode node = null) {
            var el = document.CreateElement(userField.Key);
            if (node == null) {
                document.AppendChild(el);
            } else {
                node.AppendChild(el);
            }
            AddAttribute(el, Name, userField.Name);
            // Written as True or False, which bool.TryParse in Load reads back.
            AddAttribute(el, IsDefault, userField.IsDefault.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Leaves store Value and ValueType, and fields with children store IsGroup instead, so
            // a leaf's IsGroup and a group's own value come back as defaults on the next Load.
            if (userField.NextFields.Count == 0) {
                AddAttribute(el, Value, userField.ValueStr);
                AddAttribute(el, ValueType, userField.ValueType.ToString());

            } else {
                AddAttribute(el, IsGroup, userField.IsGroup.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return el;
        }
        private static void AddAttribute(XmlElement el, string name, string value) {
            var attr = el.OwnerDocument.CreateAttribute(name);
            attr.Value = value;
            el.Attributes.Append(attr);
        }

        /// <summary>
        /// Starts with an empty root so RootField is not null before Load runs.
        /// </summary>
        internal CustomUserFields() {
            RootField = new UserField();
        }
        /// <summary>
        /// Each initializer sets ValueType before Value; initializers assign in written order, and
        /// the reverse order would let the ValueType setter reset the value.
        /// </summary>
        public void SampleInit() {
            RootField =new UserField(){Name = "RootKey"};
            RootField.NextFields.Add(new UserField() {Name = "Mulder",ValueType = Welnovel.Analytic3.ValueType.Double,Value = 314.15926,IsGroup = true });
            RootField.NextFields.Add(new UserField() { Name = "Scully", ValueType = Welnovel.Analytic3.ValueType.Date, Value = DateTime.Now});
        }

    }

    public enum ValueType
    {
        String,
        Double,
        Date
    }

    /// <summary>
    /// One node of the field tree: Key is the XML element name, Name the display text, and Value is
    /// read by ValueStr as a string, double or DateTime according to ValueType.
    /// </summary>
    public class UserField {
        /// <summary>
        /// Used both to print and to parse dates, so a Date value keeps only whole seconds through
        /// text.
        /// </summary>
        public const string DateFormat = "dd.MM.yyyy HH.mm.ss";
        public string Key { get; set; }
        string _name;
        /// <summary>
        /// Falls back to Key when no name is set; setting a name also fills an empty Key, so a
        /// field created by name alone still has an element name.
        /// </summary>
        public string Name {
            get {
                if (!string.IsNullOrEmpty(_name)) {
                    return _name;
                }
                return Key;
            }

            set
            {
                _name = value;
                if (string.IsNullOrEmpty(Key))
                {
                    Key = value;
                }
            }
        }
        public bool IsGroup { get; set; }
        public bool IsDefault { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// The getter casts Value to the type ValueType names, e.g. Double 314.15926 gives
        /// "314.15926"; if Value holds another type the cast fails and an empty string is returned.
        /// The setter parses with the invariant culture and, on any parse failure, resets to the
        /// type's default.
        /// </summary>
        public string ValueStr {
            get {
                try {

                    switch (ValueType) {
                        case ValueType.Double:
                            var val = (double) Value;
                            return val.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        case ValueType.Date:
                            var date = (DateTime) Value;
                            return date.ToString(DateFormat,
                                System.Globalization.CultureInfo.InvariantCulture);
                        default:
                           var str = Value as string;
                            return string.IsNullOrEmpty(str) ? string.Empty : str;
                    }

                } catch (Exception) {

                    return string.Empty;
                }
            }

            set {
                try {
                    switch (ValueType) {
                        case ValueType.Double:
                            Value = double.Parse(value,System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case ValueType.Date:
                            Value = DateTime.ParseExact(value, DateFormat, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        default:
                            Value = string.IsNullOrEmpty(value) ? string.Empty : value;
                            break;
                    }
                } catch (Exception) {
                    ValueByDefault();
                }
            }
        }
        ValueType _valueType;
        public ValueType ValueType {
            get { return _valueType; }
            set {
                _valueType = value;
                ValueByDefault();
            }
        }
        /// <summary>
        /// String resets to null, which ValueStr reports as an empty string.
        /// </summary>
        public void ValueByDefault() {
            switch (ValueType) {
                case ValueType.Double:
                    Value = 0.0;
                    break;
                case ValueType.Date:
                    Value = default(DateTime);
                    break;
                case ValueType.String:
                    Value = null;
                    break;
            }
        }

        public List<UserField> NextFields { get; private set; }
        

        public UserField() {
            NextFields = new List<UserField>();
        }
    }
}
