// Stand-in for FastReport .NET's FastReport.Utils (XML tree of .frx templates, object writer/reader,
// registered objects and settings): only the members the project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace FastReport
{
    [Flags]
    public enum PreviewButtons
    {
        None = 0, Print = 1, Open = 2, Save = 4, Email = 8, Find = 16, Zoom = 32, Outline = 64, PageSetup = 128,
        Edit = 256, Watermark = 512, Navigator = 1024, Close = 2048, Design = 4096, CopyPage = 8192, DeletePage = 16384,
        All = 32767,
    }

    /// <summary>The designer component that sets the process-wide renderer settings (Config).</summary>
    public class EnvironmentSettings : Component
    {
        public Utils.DesignerSettings DesignerSettings { get { return Utils.Config.DesignerSettings; } }
        public Utils.PreviewSettings PreviewSettings { get { return Utils.Config.PreviewSettings; } }
        public Utils.UIStyle UIStyle
        {
            get { return Utils.Config.UIStyle; }
            set { Utils.Config.UIStyle = value; }
        }
    }
}

namespace FastReport.Utils
{
    public struct XmlProperty
    {
        public XmlProperty(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public string Value { get; }
    }

    public class XmlItem
    {
        private readonly List<XmlProperty> _properties = new List<XmlProperty>();

        public string Name { get; set; }
        public string Value { get; set; }
        public XmlItem Parent { get; private set; }
        public List<XmlItem> Items { get; } = new List<XmlItem>();
        public IList<XmlProperty> Properties { get { return _properties; } }

        public XmlItem Add()
        {
            var item = new XmlItem { Parent = this };
            Items.Add(item);
            return item;
        }

        public string GetProp(string key)
        {
            var prop = _properties.FirstOrDefault(p => p.Key == key);
            return prop.Value ?? "";
        }

        public void SetProp(string key, string value)
        {
            RemoveProp(key);
            _properties.Add(new XmlProperty(key, value));
        }

        public void RemoveProp(string key)
        {
            _properties.RemoveAll(p => p.Key == key);
        }

        internal static XmlItem FromElement(XElement element, XmlItem parent)
        {
            var item = new XmlItem { Name = element.Name.LocalName, Parent = parent };
            foreach (var attribute in element.Attributes())
                item._properties.Add(new XmlProperty(attribute.Name.LocalName, attribute.Value));
            foreach (var child in element.Elements())
                item.Items.Add(FromElement(child, item));
            if (!element.HasElements && !string.IsNullOrEmpty(element.Value))
                item.Value = element.Value;
            return item;
        }

        internal XElement ToElement()
        {
            var element = new XElement(Name);
            foreach (var prop in _properties)
                element.SetAttributeValue(prop.Key, prop.Value);
            foreach (var child in Items)
                element.Add(child.ToElement());
            if (Value != null)
                element.Add(Value);
            return element;
        }
    }

    public class XmlDocument
    {
        public XmlItem Root { get; private set; } = new XmlItem();

        public void Load(Stream stream)
        {
            Root = XmlItem.FromElement(XDocument.Load(stream).Root, null);
        }

        public void Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                Load(stream);
        }

        public void Save(Stream stream)
        {
            new XDocument(new XDeclaration("1.0", "utf-8", null), Root.ToElement()).Save(stream);
        }

        public void Save(string fileName)
        {
            using (var stream = File.Create(fileName))
                Save(stream);
        }
    }

    /// <summary>Writes an object's properties into its template item.</summary>
    public class FRWriter
    {
        internal FRWriter(XmlItem item)
        {
            CurItem = item;
        }

        public XmlItem CurItem { get; }

        public void WriteStr(string name, string value)
        {
            if (value != null)
                CurItem.SetProp(name, value);
        }

        public void WriteBool(string name, bool value)
        {
            CurItem.SetProp(name, value ? "true" : "false");
        }

        public void WriteInt(string name, int value)
        {
            CurItem.SetProp(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void WriteFloat(string name, float value)
        {
            CurItem.SetProp(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void WriteValue(string name, object value)
        {
            if (value == null)
                return;
            CurItem.SetProp(name, Converter.ToString(value));
        }
    }

    /// <summary>Reads an object's properties from its template item.</summary>
    public class FRReader
    {
        internal FRReader(XmlItem item)
        {
            CurItem = item;
        }

        public XmlItem CurItem { get; }

        public bool HasProperty(string name)
        {
            return CurItem.Properties.Any(p => p.Key == name);
        }

        public string ReadStr(string name)
        {
            return CurItem.GetProp(name);
        }

        public bool ReadBool(string name)
        {
            return string.Equals(CurItem.GetProp(name), "true", StringComparison.OrdinalIgnoreCase);
        }

        public int ReadInt(string name)
        {
            int value;
            int.TryParse(CurItem.GetProp(name), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);
            return value;
        }

        public float ReadFloat(string name)
        {
            float value;
            float.TryParse(CurItem.GetProp(name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
            return value;
        }

        public object ReadValue(string name, Type type)
        {
            return HasProperty(name) ? Converter.FromString(type, CurItem.GetProp(name)) : null;
        }
    }

    public static class Converter
    {
        public static string ToString(object value)
        {
            if (value == null)
                return "";
            if (value is Image image)
            {
                using (var ms = new MemoryStream())
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
            var converter = TypeDescriptor.GetConverter(value);
            return converter.ConvertToInvariantString(value);
        }

        public static object FromString(Type type, string value)
        {
            if (typeof(Image).IsAssignableFrom(type))
            {
                if (string.IsNullOrEmpty(value))
                    return null;
                return new Bitmap(new MemoryStream(Convert.FromBase64String(value)));
            }
            if (type == typeof(string))
                return value;
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        }
    }

    public static class RegisteredObjects
    {
        private static readonly Dictionary<string, Type> _objects = new Dictionary<string, Type>();
        private static readonly List<MethodInfo> _functions = new List<MethodInfo>();

        /// <summary>
        /// All three Add overloads keep only the type under its short Name, so a later type with
        /// the same Name replaces it. The category, image and text that FastReport uses for the
        /// designer's object toolbar are ignored in this stub.
        /// </summary>
        public static void Add(Type obj, string category, int imageIndex, int buttonIndex = -1)
        {
            _objects[obj.Name] = obj;
        }

        public static void Add(Type obj, string category, Bitmap image, string text)
        {
            _objects[obj.Name] = obj;
        }

        public static void Add(Type obj, string category, int imageIndex, string text)
        {
            _objects[obj.Name] = obj;
        }

        public static ObjectInfo FindObject(Type obj)
        {
            Type type;
            return _objects.TryGetValue(obj.Name, out type) && type == obj ? new ObjectInfo(type) : null;
        }

        /// <summary>
        /// Empty in this stub, and AddFunction ignores its category too, whereas FastReport lists
        /// registered functions under these categories in the designer's Data window.
        /// </summary>
        public static void AddFunctionCategory(string category, string text)
        {
        }

        public static void AddFunction(MethodInfo function, string category)
        {
            if (!_functions.Contains(function))
                _functions.Add(function);
        }

        internal static IEnumerable<MethodInfo> Functions { get { return _functions; } }

        internal static Type FindType(string name)
        {
            Type type;
            if (_objects.TryGetValue(name, out type))
                return type;
            // Dictionary items (data sources, parameters, totals) and exports are not report objects.
            return typeof(Base).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Base).IsAssignableFrom(t) && !t.IsAbstract
                && t.Namespace != "FastReport.Data" && t.Namespace != null && !t.Namespace.StartsWith("FastReport.Export"));
        }
    }

    public class ObjectInfo
    {
        public ObjectInfo(Type obj) { Object = obj; }
        public Type Object { get; }
    }

    public enum UIStyle
    {
        VisualStudio2005,
        Office2003,
        Office2007Blue,
        Office2007Silver,
        Office2007Black,
        VistaGlass,
        Office,
    }

    public class DesignerSettings
    {
        public bool ShowInTaskbar { get; set; }
        public Icon Icon { get; set; }
        /// <summary>
        /// Neither event is raised anywhere in this stub, unlike FastReport, whose designer raises
        /// them when a report is saved.
        /// </summary>
        public event EventHandler<FastReport.Design.OpenSaveDialogEventArgs> CustomSaveDialog;
        public event EventHandler<FastReport.Design.OpenSaveReportEventArgs> CustomSaveReport;
    }

    public class PreviewSettings
    {
        public PreviewButtons Buttons { get; set; } = PreviewButtons.All;
        public bool ShowInTaskbar { get; set; }
        public Icon Icon { get; set; }
        public string Text { get; set; }
    }

    public static class Config
    {
        public static DesignerSettings DesignerSettings { get; } = new DesignerSettings();
        public static PreviewSettings PreviewSettings { get; } = new PreviewSettings();
        public static UIStyle UIStyle { get; set; }
        public static string ReportSettings { get; set; }
    }

    public static class Res
    {
        /// <summary>Designer/preview language file; nothing is shown here, so nothing is loaded.</summary>
        public static void LoadLocale(string fileName)
        {
        }

        /// <summary>
        /// Returns the id unchanged, whereas FastReport returns the text for that id from the
        /// loaded locale.
        /// </summary>
        public static string Get(string id)
        {
            return id;
        }
    }
}
