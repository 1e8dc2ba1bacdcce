/*
 * Describes device parameters: their identity, display data, value type and the rules a value must
 * meet. A plain ParamInfo only holds descriptive data and accepts any value. RangeInfo clamps
 * values to bounds, EnumInfo resets out-of-range indices to 0, and ProgInfo carries names plus up
 * to three ranges. Each subclass is built from an existing ParamInfo through the protected copy
 * constructor, so a reader first creates a base description and then wraps it. Validate depends on
 * Coerce, and ParamInfos indexes descriptions by Id and can find a device through any of its
 * params.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Common
{
    [Serializable]
    [DebuggerDisplay("{Id.DeviceId}.{Id.ParamId}")]
    public class ParamInfo : NotifyPropertyChanged, IIdentifiable<Id>, IEquatable<ParamInfo>
    {
        private readonly Id _id;
        private readonly DeviceInfo _device;
        /// <summary>
        /// Starts as None until a reader or the copy constructor sets it.
        /// </summary>
        private ParamCategory _category = ParamCategory.None;
        public string NamePropertyName = "Name";
        private string _name;
        public const string CommentPropertyName = "Comment";
        private string _comment;
        public const string MaskedPropertyName = "Masked";
        private bool _masked;

        public Id Id { get { return _id; } }
        public DeviceInfo Device { get { return _device; } }
        public ParamCategory Category { get { return _category; } set { _category = value; } }
        /// <summary>
        /// Defaults to the boxed int 1 for objects built directly. The copy constructor does not
        /// assign it, so wrapped subclasses also start at 1.
        /// </summary>
        public object Factor { get; set; } = 1;
        public Type Type { get; set; }
        public string Name
        {
            get
            {
                return _name;
            }
            set { SetProperty(ref _name, value, NamePropertyName); }
        }
        public string Format { get; set; }
        public string Comment { get { return _comment; } set { SetProperty(ref _comment, value, CommentPropertyName); } }
        public int Flags { get; set; }
        public double Freq { get; set; }
        public bool Integrable { get; set; }
        public string Color { get; set; }
        public int OrderNumber { get; set; }
        public string Group { get; set; }
        public bool DeviceNameQualifier { get; set; }
        /// <summary>
        /// True by default. The XML reader sets it to false for every description it loads, which
        /// separates loaded entries from ones built in code.
        /// </summary>
        private bool _isSyntetic = true;
        public bool IsSyntetic { get { return _isSyntetic; } set { _isSyntetic = value; } }
        public bool IsDummy { get; set; }
        /// <summary>
        /// Settable only inside this assembly; the copy constructor and the XML reader fill it with
        /// the name as first read, so later edits to Name can be compared against it.
        /// </summary>
        public string OriginalName { get; internal set; }
        public string OriginalComment { get; internal set; } 

        public ParamInfo(string deviceId, string paramId, DeviceInfo device)
        {
            _id = new Id(deviceId, paramId);
            _device = device;
        }
        /// <summary>
        /// Used by the subclasses to turn a base description into a specialised one. OriginalName
        /// and OriginalComment are taken from the source's current Name and Comment, not from its
        /// own Original values.
        /// </summary>
        protected ParamInfo(ParamInfo param)
        {
            _id = param.Id;
            _device = param.Device;
            Category = param.Category;
            Type = param.Type;
            Name = param.Name;
            OriginalName = param.Name;
            Format = param.Format;
            OrderNumber = param.OrderNumber;
            Comment = param.Comment;
            OriginalComment = param.Comment;
            Group = param.Group;
            DeviceNameQualifier = param.DeviceNameQualifier;
            Masked = param.Masked;
        }
        public bool Masked
        {
            get { return _masked; }
            set { SetProperty(ref _masked, value, MaskedPropertyName); }
        }


        /// <summary>
        /// A copy of the description of the same kind (RangeInfo, EnumInfo...), so a param can stop
        /// sharing its info with others.
        /// </summary>
        public ParamInfo Clone()
        {
            // MemberwiseClone is shallow and keeps the runtime type, so a cloned EnumInfo or
            // ProgInfo still references the same Names, OriginalNames and Adds lists as its
            // source.
            return (ParamInfo)MemberwiseClone();
        }

        /// <summary>
        /// Two descriptions are equal only when their runtime types match and every public property
        /// with both a getter and a setter holds equal values.
        /// </summary>
        public bool Equals(ParamInfo other)
        {
            if (other == null)
            {
                return false;
            }

            var thisType = GetType();
            var otherType = other.GetType();
            if (thisType != otherType)
            {
                return false;
            }

            // Read-only properties such as Id and Device are filtered out here, so two
            // descriptions for different ids can still compare equal.
            var properties = thisType.GetProperties().Where(p => p.CanRead && p.CanWrite).ToArray();
            foreach (var thisProperty in properties)
            {
                var otherProperty = otherType.GetProperty(thisProperty.Name);

                if (otherProperty == null)
                {
                    return false;
                }

                if (!Equals(thisProperty.GetValue(this, null), otherProperty.GetValue(other, null)))
                {
                    return false;
                }
            }
            return true;
        }

        public object ChangeType(object value)
        {
            // Converts with the invariant culture, so text such as "1.5" parses the same on any
            // machine. Non-convertible values, or a null Type, pass through unchanged, and a
            // failed conversion throws.
            return Type != null && value is IConvertible ? Convert.ChangeType(value, Type, CultureInfo.InvariantCulture) : value;
        }

        public virtual object Coerce(object value)
        {
            return value;
        }

        /// <summary>
        /// A value is valid exactly when Coerce hands back an equal value; for the base class that
        /// is every value.
        /// </summary>
        public virtual bool Validate(object value)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            return Equals(value, Coerce(value));
        }
    }

    [Serializable]
    public class RangeInfo : ParamInfo
    {
        public RangeInfo(ParamInfo param) : base(param)
        {
        }

        public object Minimum { get; set; }
        public object Maximum { get; set; }

        /// <summary>
        /// Only IComparable values are checked; null and other values are returned as they are.
        /// Each bound is first converted to Type so the comparison sees matching types, but the
        /// unconverted bound is what gets returned. Example: Minimum 0 and Maximum 100 with an int
        /// 150 give Maximum; -5 gives Minimum; 42 comes back unchanged.
        /// </summary>
        public override object Coerce(object value)
        {
            var comparable = value as IComparable;

            if (comparable != null)
            {
                if (Minimum != null && comparable.CompareTo(ChangeType(Minimum)) < 0)
                {
                    return Minimum;
                }
                if (Maximum != null && comparable.CompareTo(ChangeType(Maximum)) > 0)
                {
                    return Maximum;
                }
            }
            return value;
        }
    }

    [Serializable]
    public class EnumInfo : ParamInfo
    {
        private IList<string> _names;
        private IList<string> _originalNames;
        private IList<string> _adds;

        public IList<string> Names
        {
            get { return _names; }
            set
            {
                // A null list is replaced by an empty one, and OriginalNames receives a separate
                // copy, so later edits to Names do not change the snapshot.
                var names = (IList<string>) (_names = value ?? new List<string>());
                _originalNames = names.ToList();
            }
        }
        public IList<string> OriginalNames { get { return _originalNames; } set { _originalNames = value; } }

        public override object Coerce(object value)
        {
            var comparable = value as IComparable;

            if (comparable != null)
            {
                // Valid indices run from 0 to Names.Count - 1. With three names, 3 or -1 becomes 0
                // while 2 stays 2. The replacement is a plain int 0, not converted to Type.
                if (comparable.CompareTo(ChangeType(0)) < 0 || comparable.CompareTo(ChangeType(Names.Count)) >= 0)
                {
                    return 0;
                }
            }
            return value;
        }

        public IList<string> Adds
        {
            get { return _adds; }
            set { _adds = value ?? new List<string>(); }
        }

        public EnumInfo(ParamInfo param) : base(param)
        {
            // Assigning null through the setters leaves both Names and Adds as empty lists instead
            // of null.
            Names = null;
            Adds = null;
        }
    }

    [Serializable]
    public class ProgInfo : ParamInfo
    {
        private IList<string> _names;
        private IList<string> _originalNames;

        public IList<string> Names
        {
            get { return _names; }
            set
            { 
                // Same rule as in EnumInfo: null becomes an empty list, and OriginalNames is a
                // separate copy of the new names.
                var names = (IList<string>)(_names = value ?? new List<string>());
                _originalNames = names.ToList();
            }
        }
        public IList<string> OriginalNames { get { return _originalNames; } set { _originalNames = value; } }
        public ProgInfo(ParamInfo param) : base(param)
        {
            Names = null;
        }

        /// <summary>
        /// Range, Range1 and Range2 stay null unless the reader finds the matching attribute.
        /// </summary>
        public Range Range {get; set; }
        public Range Range1 { get; set; }
        public Range Range2 { get; set; }
    }

    [Serializable]
    public class ParamInfos : IndexedObservableCollection<Id, ParamInfo>
    {
        public ParamInfos() { }

        public ParamInfo this[string deviceId, string paramId]
        {
            get { return this[new Id(deviceId, paramId)]; }
            set { this[new Id(deviceId, paramId)] = value; }
        }
        public DeviceInfo this[string deviceId]
        {
            get
            {
                // Scans a snapshot of the collection and returns the Device of the first
                // description with that device id, or null when no description matches.
                var info = this.ToArray().FirstOrDefault(i => i.Id.DeviceId == deviceId);
                return info == null ? null : info.Device;
            }
        }
    }

}
