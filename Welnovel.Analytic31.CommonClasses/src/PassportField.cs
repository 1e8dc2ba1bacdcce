/*
 * Models one passport field with change notification: its path, display and original names, order,
 * visibility, value and field types, default value and read-only flag. SetIsFixed derives the
 * fixed flag from the field type. That flag blocks the ValueType setter and decides whether
 * renaming also rewrites OriginalName. FullPath turns the path into the binding path used to read
 * values, and routes user and global fields through chromatogram extras. The fluent Set methods
 * return the same instance, so a field can be configured in one expression.
 */
using System;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
	public class PassportField : BasePropertyChanged
	{
		private string _name;
		private string _originalName;
		private int _order;
		private bool _isVisible;
		public const string PathStr = "Path";
		private string _path;
		private bool _isReadOnly;
		private PassportValueType _valueType;
		private bool _isFixed;
		public const string DefaultValueStr = "DefaultValue";
		private object _defaultValue;
		/// <summary>
		/// A new field stays a user field until SetIsFixed or the FieldType setter changes this.
		/// </summary>
		private PassportFieldType _fieldType = PassportFieldType.UserField;

		public PassportField(string path)
		{
			Path = path;
		}

		/// <summary>
		/// For a field that is not fixed, OriginalName follows every rename, while a fixed field
		/// keeps its own OriginalName.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				if (!IsFixed)
				{
					OriginalName = Name;
				}
				OnPropertyChanged("Name");
			}
		}

		public string OriginalName
		{
			get { return _originalName; }
			set
			{
				_originalName = value;
				OnPropertyChanged("OriginalName");
			}
		}

		public int Order
		{
			get { return _order; }
			set
			{
				_order = value;
				OnPropertyChanged("Order");
			}
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				_isVisible = value;
				OnPropertyChanged("IsVisible");
			}
		}

		public string Path
		{
			get { return _path; }
			set
			{
				_path = value;
				OnPropertyChanged(PathStr);
			}
		}

		/// <summary>
		/// User and global fields resolve to an extras entry, e.g. Path Key1 gives
		/// Extras[Key1].Value. Other types use Path as is, e.g. Sample.Name.
		/// </summary>
		public string FullPath
		{
			get
			{
				if (FieldType != PassportFieldType.UserField && FieldType != PassportFieldType.FixedGlobal)
				{
					return Path;
				}
				return $"Extras[{Path}].Value";
			}
		}

		public string StoredStringStoragePath
		{
			get { return "Analytic31View_Passport_Values_" + FullPath; }
		}

		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			private set
			{
				_isReadOnly = value;
				OnPropertyChanged("IsReadOnly");
			}
		}

		/// <summary>
		/// Writes are ignored while the field is fixed. SetValueType writes the backing field
		/// directly, skipping this check and raising no notification.
		/// </summary>
		public PassportValueType ValueType
		{
			get { return _valueType; }
			private set
			{
				if (IsFixed)
				{
					return;
				}
				_valueType = value;
				OnPropertyChanged("ValueType");
			}
		}

		public PassportFieldType FieldType
		{
			get { return _fieldType; }
			set
			{
				_fieldType = value;
				OnPropertyChanged("FieldType");
			}
		}

		public bool IsFixed
		{
			get { return _isFixed; }
			private set
			{
				_isFixed = value;
				OnPropertyChanged("IsFixed");
			}
		}

		public PassportField SetIsReadOnly(bool isReadOnly)
		{
			IsReadOnly = isReadOnly;
			return this;
		}

		public PassportField SetOrder(int order)
		{
			Order = order;
			return this;
		}

		public PassportField SetValueType(PassportValueType type)
		{
			_valueType = type;
			return this;
		}

		public PassportField SetReadOnly(bool value)
		{
			IsReadOnly = value;
			return this;
		}

		public PassportField SetName(string name)
		{
			Name = name;
			return this;
		}

		public PassportField SetOriginalName(string originalName)
		{
			OriginalName = originalName;
			return this;
		}

		/// <summary>
		/// Values go through the setters, so notifications fire. ValueType is assigned while this
		/// field's own IsFixed still holds its old value, so a field that is already fixed keeps
		/// its value type. IsFixed is copied afterwards.
		/// </summary>
		public PassportField Copy(PassportField field)
		{
			Name = field.Name;
			OriginalName = field.OriginalName;
			DefaultValue = field.DefaultValue;
			FieldType = field.FieldType;
			ValueType = field.ValueType;
			Order = field.Order;
			IsReadOnly = field.IsReadOnly;
			IsFixed = field.IsFixed;
			Path = field.Path;
			return this;
		}

		/// <summary>
		/// Only FixedDynamic and FixedGlobal count as fixed, so Fixed and UserField give false. Any
		/// path starting with Formula also becomes read-only. Path must be non-null here.
		/// </summary>
		public PassportField SetIsFixed(PassportFieldType fieldType)
		{
			FieldType = fieldType;
			IsFixed = fieldType == PassportFieldType.FixedDynamic || fieldType == PassportFieldType.FixedGlobal;
			if (Path.StartsWith("Formula"))
			{
				SetReadOnly(true);
			}
			return this;
		}

		public object DefaultValue
		{
			get { return _defaultValue; }
			set
			{
				_defaultValue = value;
				OnPropertyChanged(DefaultValueStr);
			}
		}

		/// <summary>
		/// Sets the default value without raising a DefaultValue notification.
		/// </summary>
		public PassportField SetDefaultValue(object value)
		{
			_defaultValue = value;
			return this;
		}

		public static PassportValueType GetType(string path, object obj)
		{
			return GetType(Common.GetValue(obj, path));
		}

		/// <summary>
		/// Null counts as String and enums are tested first. Any type not listed, such as bool or
		/// long, gives None.
		/// </summary>
		public static PassportValueType GetType(object val)
		{
			if (val == null)
			{
				return PassportValueType.String;
			}
			if (val is Enum)
			{
				return PassportValueType.Enum;
			}
			if (val is string)
			{
				return PassportValueType.String;
			}
			if (val is double)
			{
				return PassportValueType.Double;
			}
			if (val is int)
			{
				return PassportValueType.Int;
			}
			if (val is DateTime)
			{
				return PassportValueType.DateTime;
			}
			if (val is DeltaValue)
			{
				return PassportValueType.DeltaValue;
			}
			return PassportValueType.None;
		}
		public override string ToString()
		{
			return $"ValueType={ValueType} Order={Order} Path={Path}";
		}
	}
}
