// Stand-in for FastReport .NET's report object model: every template element is a Base with a name,
// its properties (kept as read from the .frx so Save writes them back) and its child objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using FastReport.Utils;

namespace FastReport
{
    public class FRCollectionBase : CollectionBase, IEnumerable<Base>
    {
        public Base this[int index] { get { return (Base)List[index]; } }
        public void Add(Base obj) { List.Add(obj); }
        public void Remove(Base obj) { List.Remove(obj); }
        public bool Contains(Base obj) { return List.Contains(obj); }
        public int IndexOf(Base obj) { return List.IndexOf(obj); }
        public void Insert(int index, Base obj) { List.Insert(index, obj); }
        IEnumerator<Base> IEnumerable<Base>.GetEnumerator() { return List.Cast<Base>().GetEnumerator(); }
    }

    /// <summary>
    /// Objects of one owner. A child list (ChildObjects) sets the parent of what it gets; a view (Pages, Bands)
    /// shows a part of the owner's children and adds to or removes from them.
    /// </summary>
    public class ObjectCollection : CollectionBase, IEnumerable<Base>
    {
        private readonly Base _owner;
        private readonly bool _isView;

        public ObjectCollection() { }

        internal ObjectCollection(Base owner, bool isView)
        {
            _owner = owner;
            _isView = isView;
        }

        public Base this[int index] { get { return (Base)List[index]; } }
        public void Add(Base obj) { List.Add(obj); }
        public void Remove(Base obj) { if (List.Contains(obj)) List.Remove(obj); else if (_isView && obj.Parent == _owner) obj.SetParent(null); }
        public bool Contains(Base obj) { return List.Contains(obj); }
        public int IndexOf(Base obj) { return List.IndexOf(obj); }
        public void Insert(int index, Base obj) { List.Insert(index, obj); }
        IEnumerator<Base> IEnumerable<Base>.GetEnumerator() { return List.Cast<Base>().ToList().GetEnumerator(); }

        internal void Sync(IEnumerable<Base> items)
        {
            InnerList.Clear();
            foreach (var item in items)
                InnerList.Add(item);
        }

        internal void AddRaw(Base obj) { if (!InnerList.Contains(obj)) InnerList.Add(obj); }
        internal void RemoveRaw(Base obj) { InnerList.Remove(obj); }

        protected override void OnInsertComplete(int index, object value)
        {
            if (_owner == null) return;
            var obj = (Base)value;
            if (_isView)
            {
                if (obj.Parent != _owner) obj.SetParent(_owner);
            }
            else
                obj.AttachTo(_owner);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            if (_owner == null) return;
            var obj = (Base)value;
            if (obj.Parent == _owner)
            {
                if (_isView) obj.SetParent(null);
                else obj.DetachFrom(_owner);
            }
        }
    }

    public class PageCollection : ObjectCollection
    {
        public PageCollection() { }
        internal PageCollection(Base owner) : base(owner, true) { }
    }

    public class BandCollection : ObjectCollection
    {
        public BandCollection() { }
        internal BandCollection(Base owner) : base(owner, true) { }
    }

    public class ReportComponentCollection : ObjectCollection
    {
        public ReportComponentCollection() { }
        internal ReportComponentCollection(Base owner) : base(owner, true) { }
    }

    /// <summary>An object that holds child objects.</summary>
    public interface IParent
    {
        bool CanContain(Base child);
        void GetChildObjects(ObjectCollection list);
        void AddChild(Base child);
        void RemoveChild(Base child);
    }

    public class Base : Component
    {
        private readonly List<XmlProperty> _props = new List<XmlProperty>();
        private readonly List<XmlItem> _otherItems = new List<XmlItem>();
        private readonly ObjectCollection _children;
        private Base _parent;

        public Base()
        {
            _children = new ObjectCollection(this, false);
        }

        public string Name { get; set; } = "";
        public string Tag { get; set; }
        public string BaseName { get { return GetType().Name; } }

        /// <summary>The object's editor is part of the designer, which the stand-in does not have: nothing is edited.</summary>
        public virtual bool InvokeEditor()
        {
            return false;
        }

        [Browsable(false)]
        public Base Parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public virtual void SetParent(Base value)
        {
            if (_parent != null)
                _parent._children.RemoveRaw(this);
            _parent = value;
            if (_parent != null)
                _parent._children.AddRaw(this);
        }

        /// <summary>Called when the object was added to the owner's child list.</summary>
        internal void AttachTo(Base owner)
        {
            if (_parent != null && _parent != owner)
                _parent._children.RemoveRaw(this);
            _parent = owner;
        }

        internal void DetachFrom(Base owner)
        {
            if (_parent == owner)
                _parent = null;
        }

        public Report Report
        {
            get { return this as Report ?? (_parent != null ? _parent.Report : null); }
        }

        public PageBase Page
        {
            get { return this as PageBase ?? (_parent != null ? _parent.Page : null); }
        }

        public ObjectCollection ChildObjects { get { return _children; } }

        public ObjectCollection AllObjects
        {
            get
            {
                var all = new ObjectCollection();
                foreach (Base child in _children)
                {
                    all.Add(child);
                    foreach (Base obj in child.AllObjects)
                        all.Add(obj);
                }
                return all;
            }
        }

        public virtual void Assign(Base source)
        {
            Name = source.Name;
            Tag = source.Tag;
            _props.Clear();
            _props.AddRange(source._props);
        }

        /// <summary>Expressions the object evaluates while the report runs.</summary>
        public virtual string[] GetExpressions()
        {
            return new string[0];
        }

        public Base FindObject(string name)
        {
            return AllObjects.OfType<Base>().FirstOrDefault(o => o.Name == name);
        }

        public virtual void Serialize(FRWriter writer)
        {
            foreach (var prop in _props)
                writer.CurItem.SetProp(prop.Key, prop.Value);
            writer.WriteStr("Name", Name);
            writer.WriteStr("Tag", Tag);
        }

        public virtual void Deserialize(FRReader reader)
        {
            _props.Clear();
            _props.AddRange(reader.CurItem.Properties);
            Name = reader.ReadStr("Name");
            if (reader.HasProperty("Tag"))
                Tag = reader.ReadStr("Tag");
        }

        /// <summary>Value of a template property this stand-in does not model.</summary>
        internal string GetProp(string name)
        {
            return _props.FirstOrDefault(p => p.Key == name).Value;
        }

        internal void SetProp(string name, string value)
        {
            _props.RemoveAll(p => p.Key == name);
            if (value != null)
                _props.Add(new XmlProperty(name, value));
        }

        internal void Read(XmlItem item)
        {
            Deserialize(new FRReader(item));
            foreach (var child in item.Items)
            {
                var type = RegisteredObjects.FindType(child.Name);
                if (type == null)
                {
                    _otherItems.Add(child);
                    continue;
                }
                var obj = (Base)Activator.CreateInstance(type);
                obj.Read(child);
                obj.SetParent(this);
            }
        }

        internal IList<XmlItem> OtherItems { get { return _otherItems; } }

        internal virtual void BeforeWrite() { }

        internal XmlItem Write(XmlItem item)
        {
            item.Name = BaseName;
            BeforeWrite();
            Serialize(new FRWriter(item));
            foreach (var other in _otherItems)
                item.Items.Add(other);
            foreach (Base child in _children)
                child.Write(item.Add());
            return item;
        }

        protected static float ToFloat(string value)
        {
            float result;
            float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return result;
        }
    }

    public class ComponentBase : Base
    {
        public bool CanContain(Base child) { return true; }
        public void GetChildObjects(ObjectCollection list) { foreach (Base child in ChildObjects) list.Add(child); }
        public void AddChild(Base child) { child.SetParent(this); }
        public void RemoveChild(Base child) { if (child.Parent == this) child.SetParent(null); }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public bool Visible { get; set; } = true;
        public bool Printable { get; set; } = true;
        public System.Windows.Forms.DockStyle Dock { get; set; }

        public float AbsLeft { get { return (Parent as ComponentBase)?.AbsLeft + Left ?? Left; } }
        public float AbsTop { get { return (Parent as ComponentBase)?.AbsTop + Top ?? Top; } }
        public RectangleF Bounds { get { return new RectangleF(Left, Top, Width, Height); } }

        public override void Assign(Base source)
        {
            base.Assign(source);
            var c = source as ComponentBase;
            if (c == null) return;
            Left = c.Left; Top = c.Top; Width = c.Width; Height = c.Height; Visible = c.Visible; Printable = c.Printable;
        }

        public override void Serialize(FRWriter writer)
        {
            base.Serialize(writer);
            // Left, Top, Width and Height are always written here. FastReport writes only the
            // properties that differ from those of a default object.
            writer.WriteFloat("Left", Left);
            writer.WriteFloat("Top", Top);
            writer.WriteFloat("Width", Width);
            writer.WriteFloat("Height", Height);
            if (!Visible) writer.WriteBool("Visible", false);
        }

        public override void Deserialize(FRReader reader)
        {
            base.Deserialize(reader);
            Left = reader.ReadFloat("Left");
            Top = reader.ReadFloat("Top");
            Width = reader.ReadFloat("Width");
            Height = reader.ReadFloat("Height");
            Visible = !reader.HasProperty("Visible") || reader.ReadBool("Visible");
        }
    }

    public class ReportComponentBase : ComponentBase
    {
        public virtual void Draw(FRPaintEventArgs e) { }
        public virtual void GetData() { }
        public virtual void SaveState() { }
        public virtual void RestoreState() { }
    }

    public class BreakableComponent : ReportComponentBase
    {
        public bool CanBreak { get; set; }
    }

    public class FRPaintEventArgs : EventArgs
    {
        public FRPaintEventArgs(Graphics g, float scaleX, float scaleY)
        {
            Graphics = g; ScaleX = scaleX; ScaleY = scaleY;
        }

        public Graphics Graphics { get; }
        public float ScaleX { get; }
        public float ScaleY { get; }
    }

    public class TextObjectBase : BreakableComponent
    {
        public FastReport.Format.FormatBase Format { get; set; } = new FastReport.Format.GeneralFormat();
        public Color TextColor { get; set; } = Color.Black;
        public Color FillColor { get; set; } = Color.Transparent;
        public string Text { get; set; } = "";

        public override void Serialize(FRWriter writer)
        {
            base.Serialize(writer);
            writer.WriteStr("Text", Text);
        }

        public override void Deserialize(FRReader reader)
        {
            base.Deserialize(reader);
            Text = reader.ReadStr("Text");
        }

        public override void Assign(Base source)
        {
            base.Assign(source);
            if (source is TextObjectBase t) Text = t.Text;
        }
    }

    public class TextObject : TextObjectBase { }

    public class PictureObject : ReportComponentBase
    {
        public Image Image { get; set; }
        public string DataColumn { get; set; }
    }
}
