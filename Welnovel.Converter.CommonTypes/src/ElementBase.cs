using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Welnovel.Converter.Logger;
using System.Reflection;
using System.Globalization;

namespace Welnovel.Converter.CommonTypes
{
    /// <summary>
    /// Base for elements serialised by reflection; ClassName supplies the element's tag, and
    /// property-change notification is raised through InvokePropertyChanged.
    /// </summary>
    public abstract class ElementBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Local name of the element ToXml writes, and the child name a parent's FromXml looks for
        /// when filling this object as a nested part.
        /// </summary>
        protected abstract string ClassName { get; }

        /// <summary>
        /// Splits a qualified name at its first colon: "dt:dt" gives prefix "dt" and local name
        /// "dt", and "a:b:c" gives "a" and "b:c". Without a colon the whole name is the local name,
        /// the prefix is empty and the result is false.
        /// </summary>
        private static bool GetNamespaceAttribute(string name, out string namespc, out string attrName)
        {
            if (name.Contains(":"))
            {
                int ind = name.IndexOf(":", StringComparison.Ordinal);
                char[] sbchs = new char[ind];
                name.CopyTo(0, sbchs, 0, ind);
                namespc = new string(sbchs);
                sbchs = new char[name.Count() - ind - 1];
                name.CopyTo(ind + 1, sbchs, 0, sbchs.Count());
                attrName = new string(sbchs);
                return true;
            }
            attrName = name;
            namespc = "";
            return false;
        }

        /// <summary>
        /// Returns parent's attribute with this name, creating it only if absent, with value or an
        /// empty string when value is null; an existing attribute keeps its current value. A prefix
        /// resolves through parent and its ancestors, and an undeclared prefix falls back to no
        /// namespace, so "dt:dt" then becomes a plain attribute named "dt".
        /// </summary>
        protected static XAttribute GetAttribute(string name, XElement parent, object value)
        {
            string attrName;
            string namespc;
            XName attrName1;
            if (GetNamespaceAttribute(name, out namespc, out attrName))
            {
                attrName1 = (parent.GetNamespaceOfPrefix(namespc) ?? XNamespace.None) + attrName;
            }
            else
            {
                attrName1 = name;
            }
            XAttribute attname = parent.Attribute(attrName1);
            if (attname == null)
            {
                attname = value != null ? new XAttribute(attrName1, value) : new XAttribute(attrName1, "");
                parent.Add(attname);
            }
            return attname;
        }

        /// <summary>
        /// Parses text into the property for each Writable marker on it, with the conversion chosen
        /// by DataType; an unknown DataType does nothing. Every case except "string" and
        /// "bin.base64" throws when the declared type doesn't match: "i4" needs int, "r8" needs
        /// double?, "dateTime" needs DateTime and "boolean" needs bool.
        /// </summary>
        protected void SetValue(PropertyInfo property, string value)
        {
            foreach (object attr in property.GetCustomAttributes(typeof(Writable), false))
            {
                switch (((Writable)attr).DataType)
                {
                    case "string":
                        property.SetValue(this, value, null);
                        break;

                    case "i4":
                        if (property.PropertyType != typeof(int))
                            throw new Exception(string.Format("{0} is not type of {1}", GetType().FullName, "i4"));
                        int intValue;
                        // Text that fails to parse leaves intValue at 0, so "abc" stores 0 instead
                        // of failing.
                        int.TryParse(value, out intValue);
                        property.SetValue(this, intValue, null);
                        break;

                    case "r8":
                        if (property.PropertyType != typeof(double?))
                            throw new Exception(string.Format("{0} is not type of {1}", GetType().FullName, "r8"));
                        double? doubleValue = null;
                        if (!string.IsNullOrEmpty(value))
                            doubleValue = value.ToDouble();
                        property.SetValue(this, doubleValue, null);
                        break;

                    case "dateTime":
                        if (property.PropertyType != typeof(DateTime))
                            throw new Exception(string.Format("{0} is not type of {1}", GetType().FullName, "dateTime"));
                        DateTime dateTimeValue;
                        // RoundtripKind keeps the Kind implied by a trailing Z or offset; text
                        // that fails to parse stores DateTime.MinValue.
                        DateTime.TryParse(value, null, DateTimeStyles.RoundtripKind, out dateTimeValue);
                        property.SetValue(this, dateTimeValue, null);
                        break;

                    case "boolean":
                        if (property.PropertyType != typeof(bool))
                            throw new Exception(string.Format("{0} is not type of {1}", GetType().FullName, "boolean"));
                        // Only the exact text "1" is true; "true", "0" and empty all give false,
                        // matching the "1"/"0" that GetValue writes.
                        bool booleanValue = value == "1";
                        property.SetValue(this, booleanValue, null);
                        break;

                    case "bin.base64":
                        byte[] data = Convert.FromBase64String(value);
                        // Each 8 bytes become one double in the platform's byte order, the layout
                        // ToXml writes with BitConverter.GetBytes; trailing bytes short of 8 are
                        // dropped, so 20 bytes give 2 values.
                        double[] doubles = Enumerable.Range(0, data.Length / 8).Select(offset => BitConverter.ToDouble(data, offset * 8)).ToArray<double>();
                        property.SetValue(this, doubles, null);
                        break;
                }
            }
        }

        /// <summary>
        /// Formats the property as text for the first Writable marker on it and returns an empty
        /// string when there is none. ToXml calls this only for non-null values.
        /// </summary>
        protected string GetValue(PropertyInfo property)
        {
            foreach (object attr in property.GetCustomAttributes(typeof(Writable), false))
            {
                switch (((Writable)attr).DataType)
                {
                    case "string":
                        return property.GetValue(this, null).ToString();
                    case "i4":
                        return property.GetValue(this, null).ToString();
                    case "r8":
                        var val = (double)property.GetValue(this, null);
                        if (Math.Abs(val - double.MaxValue) < double.Epsilon || Math.Abs(val - double.MaxValue) < double.Epsilon)
                            val /= 10f;
                        if (double.IsNegativeInfinity(val))
                            val = -1.7976931348623158e+307;
                        if (double.IsPositiveInfinity(val))
                            val = 1.7976931348623158e+307;
                        if (double.IsNaN(val))
                            val = 0;
                        return val.ToString(CultureInfo.InvariantCulture);
                    case "dateTime":
                        // Sortable pattern yyyy-MM-ddTHH:mm:ss, without fractions or zone, which
                        // SetValue reads back.
                        return ((DateTime)property.GetValue(this, null)).ToString("s");
                    case "boolean":
                        return ((bool)property.GetValue(this, null)) ? "1" : "0";
                    case "bin.base64":
                        // ToXml encodes a double[] itself before it would reach this case.
                        return "";
                }
            }
            return "";
        }

        /// <summary>
        /// Builds this object's element and, when parent is given, attaches it there first so
        /// prefixes used by GetAttribute can resolve against the parent's declarations. Inherited
        /// marker attributes count too. WritableClass objects are collected and written after the
        /// property loop, so their elements follow all scalar children, and a null nested object is
        /// skipped. A failure is logged and an empty element named ClassName is returned.
        /// </summary>
        public virtual XElement ToXml(XElement parent = null)
        {
            try
            {
                XElement el = new XElement(ClassName);
                List<ElementBase> childs = new List<ElementBase>();
                if (parent != null)
                    parent.Add(el);
                foreach (PropertyInfo pr in GetType().GetProperties())
                {
                    foreach (object attr in pr.GetCustomAttributes(true))
                    {
                        var doubleArrayAttr = attr as WritableDoubleArray;
                        if (doubleArrayAttr != null)
                        {
                            var array = pr.GetValue(this, null) as double[];
                            if (array != null)
                            {
                                var i = 0;
                                foreach (var d in array)
                                {
                                    // One element per value, named by the marker's Name plus its
                                    // index: Name "p" with three values gives p0, p1 and p2, each
                                    // tagged with dt:dt and holding invariant-culture text.
                                    var newEl = new XElement(doubleArrayAttr.Name + i);
                                    el.Add(newEl);
                                    GetAttribute("dt:dt", newEl, doubleArrayAttr.DataType);
                                    newEl.Value = d.ToString(CultureInfo.InvariantCulture);
                                    i++;
                                }

                            }
                        }
                        else
                        {
                            var waattr = attr as WritableAsAttribute;
                            if (waattr != null)
                            {
                                object o = pr.GetValue(this, null);
                                GetAttribute(waattr.AttributeName, el, o);
                            }
                            else
                            {
                                var writable = attr as Writable;
                                if (writable != null)
                                {
                                    object elValue = pr.GetValue(this, null);
                                    XElement newEl = new XElement(writable.Name);
                                    // newEl is attached before GetAttribute so the dt prefix can
                                    // resolve through its ancestors.
                                    el.Add(newEl);
                                    GetAttribute("dt:dt", newEl, writable.DataType);
                                    // A null value still leaves an empty element with its dt:dt
                                    // tag, which SetValue reads back as null for r8, 0 for i4 and
                                    // an empty string for string.
                                    if (elValue != null)
                                    {
                                        if (elValue is double[] && writable.DataType == "bin.base64")
                                        {
                                            byte[] bytes = (elValue as double[]).SelectMany(BitConverter.GetBytes).ToArray();
                                            // Base64 of the raw 8-byte values wrapped with line
                                            // breaks; the decoder ignores the breaks, and SetValue
                                            // restores the same layout.
                                            newEl.Value = Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
                                        }
                                        else {
                                            newEl.Value = GetValue(pr);
                                        }
                                    }

                                }
                                else if (attr is WritableClass)
                                {
                                    var newElementBase = pr.GetValue(this, null) as ElementBase;
                                    if (newElementBase != null)
                                        childs.Add(newElementBase);
                                }
                            }
                        }
                    }
                }
                foreach (ElementBase ch in childs)
                {
                    ch.ToXml(el);
                }
                return el;
            }
            catch (Exception exc)
            {
                EventsLogger.Current.ErrorMessage(this, exc, "{56C2C4A8-26C6-4127-B46F-94F4044E84E1}", false);
                return new XElement(ClassName);
            }
        }

        /// <summary>
        /// Fills this object from element using the markers ToXml writes. Each marker is read
        /// inside its own try, so one bad value is logged and the rest still load. A missing child
        /// element leaves its property unchanged, while a missing XML attribute sets the property
        /// to an empty string and adds that empty attribute to element. Nested objects are read
        /// afterwards into the instances the properties already hold, each from the first direct
        /// child named by its ClassName.
        /// </summary>
        public virtual void FromXml(XElement element)
        {
            try
            {
                List<ElementBase> childs = new List<ElementBase>();
                foreach (PropertyInfo pr in GetType().GetProperties())
                {
                    foreach (object attr in pr.GetCustomAttributes(true))
                    {
                        try
                        {
                            var doubleArrayAttr = attr as WritableDoubleArray;
                            if (doubleArrayAttr != null)
                            {
                                var i = 0;
                                // Matches elements that start with the array name followed only by
                                // index digits, so every written index is found.
                                var elements = element.Elements().Cast<XElement>().Where(el => el.Name.LocalName.IndexOf(doubleArrayAttr.Name) == 0 && el.Name.LocalName.Substring(doubleArrayAttr.Name.Length).All(char.IsDigit)).ToList();
                                // Values are stored in document order, not by the digits in the
                                // names, and an element named exactly Name also matches because an
                                // empty suffix passes the digit test.
                                var array = new double[elements.Count()];
                                foreach (var el in elements)
                                {
                                    array[i] = el.Value.ToDouble();
                                    i++;
                                }
                                // Read-only properties are skipped here and for every other marker
                                // kind.
                                if (pr.CanWrite)
                                    pr.SetValue(this, array, null);
                                continue;
                            }
                            var waattr = attr as WritableAsAttribute;
                            if (waattr != null)
                            {
                                XAttribute atr = GetAttribute(waattr.AttributeName, element, "");
                                if (pr.CanWrite)
                                    pr.SetValue(this, atr.Value, null);
                                continue;
                            }

                            var writable = attr as Writable;
                            if (writable != null)
                            {
                                // Element takes the first direct child with this name; SetValue
                                // then applies the property's Writable markers to its text.
                                XElement el = element.Element(writable.Name);
                                if (el != null)
                                {
                                    if (pr.CanWrite)
                                        SetValue(pr, el.Value);
                                }
                                continue;
                            }

                            if (attr as WritableClass != null)
                            {
                                var elementBase = pr.GetValue(this, null) as ElementBase;
                                if (elementBase == null)
                                    continue;
                                childs.Add(elementBase);
                                if (pr.CanWrite)
                                    pr.SetValue(this, elementBase, null);
                            }
                        }
                        catch (Exception exc)
                        {
                            EventsLogger.Error(this, exc, "{FCDD31F6-6F2E-4C55-B35D-BE5429224594}");
                        }
                    }
                }
                foreach (ElementBase ch in childs)
                {
                    try
                    {
                        XElement el = element.Element(ch.ClassName);
                        if (el != null)
                            ch.FromXml(el);
                    }
                    catch (Exception exc)
                    {
                        EventsLogger.Error(this, exc, "{572F53AB-335C-4834-8BFF-A457C2887A29}");
                    }

                }
            }
            catch (Exception exc)
            {
                EventsLogger.Error(this, exc, "{58A55D76-FE07-4C7B-9540-1AC762DF3E29}");
            }
        }

        /// <summary>
        /// Link to the owning element; GetParent and GetRoot walk it upward.
        /// </summary>
        public ElementBase Parent { get; set; }

        /// <summary>
        /// Returns the nearest ancestor that is a T, starting at Parent and never this object
        /// itself, or null when the chain ends without one. For a chain A → B → C where only C is a
        /// T, the call on A returns C.
        /// </summary>
        public T GetParent<T>() where T : ElementBase
        {
            if (Parent == null)
                return null;
            var elementBase = Parent;
            if (elementBase as T != null)
                return elementBase as T;
            while (elementBase.Parent != null)
            {
                elementBase = elementBase.Parent;
                if (elementBase as T != null)
                    return elementBase as T;
            }
            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged once per name, in the order given; with no subscribers it does
        /// nothing.
        /// </summary>
        protected void InvokePropertyChanged(params string[] propertyNames)
        {
            if (PropertyChanged == null)
                return;
            foreach (string propertyName in propertyNames)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Turns lambdas such as () =&gt; Count into member names. A value-type member is boxed to
        /// object inside the lambda, so the body is a Convert node whose operand holds the member;
        /// a reference-type member is the body itself.
        /// </summary>
        protected void InvokePropertyChanged(params System.Linq.Expressions.Expression<Func<object>>[] properties)
        {
            InvokePropertyChanged(properties.Select(property =>
            {
                var body = property.Body as System.Linq.Expressions.UnaryExpression;
                return ((System.Linq.Expressions.MemberExpression)(body == null ? property.Body : body.Operand)).Member.Name;
            }).ToArray());
        }

        /// <summary>
        /// GUID text of the form {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX} with upper-case hex digits.
        /// </summary>
        protected string GetNewId()
        {
            return Guid.NewGuid().ToString("B").ToUpper();
        }

        /// <summary>
        /// Follows Parent links recursively from the given element, not from this object, and
        /// returns the topmost one; an element with no parent is its own root.
        /// </summary>
        public ElementBase GetRoot(ElementBase element)
        {
            if (element.Parent == null)
                return element;
            return GetRoot(element.Parent);
        }
    }

    /// <summary>
    /// String-to-double parsing shared by SetValue and FromXml.
    /// </summary>
    internal static class DoubleConverter
    {
        /// <summary>
        /// Parses invariant-culture text with NumberStyles.Any, so "1.5", "1e3" and "1,000" read
        /// the same on any machine culture. Text that doesn't parse is compared with the invariant
        /// spellings of infinity and the minimum value; anything else, null or empty included,
        /// gives NaN.
        /// </summary>
        public static double ToDouble(this string source)
        {
            double result;
            if (double.TryParse(source, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                return result;
            if (string.Equals(source, double.NegativeInfinity.ToString(CultureInfo.InvariantCulture)))
                return double.NegativeInfinity;
            if (string.Equals(source, double.PositiveInfinity.ToString(CultureInfo.InvariantCulture)))
                return double.PositiveInfinity;
            if (string.Equals(source, double.MinValue.ToString(CultureInfo.InvariantCulture)))
                return double.MinValue;
            if (string.Equals(source, double.MinValue.ToString(CultureInfo.InvariantCulture)))
                return double.MinValue;
            return double.NaN;
        }
    }
}
