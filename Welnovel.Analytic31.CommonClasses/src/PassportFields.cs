/*
 * Manages the passport field set. The constructor creates the built-in fixed fields, users can add
 * fields, and plugin settings supply global fixed fields. BuildMergeCollection merges all of them
 * into the observable Fields collection. Each change to the lists rebuilds Fields and usually
 * raises NeedCheckChromatogramExtras, so subscribers can sync chromatogram extras through
 * CheckUserFields. Storage reads CurrentValue as a Base64 array of PassportFieldSE. Assigning it
 * resets to defaults, applies stored names, visibility and order to built-in fields, and turns the
 * other entries into user fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic31.CommonClasses.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
	public class PassportFields : IUniversalStorageElement
	{
		/// <summary>
		/// Maps each built-in path to its constructor name and its index in the fixed list, so
		/// ResetToDefault can restore names and order.
		/// </summary>
		private readonly Dictionary<string, OriginalInfo> _dicOrder = new Dictionary<string, OriginalInfo>();
		private bool _fieldVisible;
		private readonly List<PassportField> _userFields;
		private readonly List<PassportField> _fixedFields;
		private readonly List<PassportField> _fixedDynamicFields;
		public const string defKey = "Key";

		public PassportFields()
		{
			Fields = new ObservableCollection<PassportField>();
			_userFields = new List<PassportField>();
			_fixedFields = new List<PassportField>();
			_fixedDynamicFields = new List<PassportField>();

			// _fieldVisible is switched between calls to choose which built-in fields start
			// visible: the first five and the run from dilution to comment. No Order is set here,
			// so all start at 0, and the stable sort in BuildMergeCollection keeps this listing
			// order.
			_fieldVisible = true;
			AddFixedField("Number", Resources.InfoFields_Init_).SetValueType(PassportValueType.Int).SetIsFixed(PassportFieldType.Fixed).SetReadOnly(true);
			AddFixedField("Sample.Name", Resources.PassportFields_PassportFields_Название_пробы).SetValueType(PassportValueType.String);
			AddFixedField("Purpose", Resources.PassportFields_PassportFields_Назначение).SetValueType(PassportValueType.Enum);
			AddFixedField("AnalyseDate", Resources.PassportFields_PassportFields_Дата_и_время_анализа).SetValueType(PassportValueType.DateTime).SetReadOnly(true);
			AddFixedField("Sample.Volume", Resources.PassportFields_PassportFields_Количество).SetValueType(PassportValueType.DeltaValue);
			_fieldVisible = false;
			AddFixedField("Sample.VolumeUnits", Resources.PassportFields_PassportFields_Единицы_измерения_объёма).SetValueType(PassportValueType.String);
			_fieldVisible = true;
			AddFixedField("Sample.Dilution", Resources.PassportFields_PassportFields_Разведение).SetValueType(PassportValueType.Double);
			AddFixedField("User", Resources.PassportFields_PassportFields_Оператор).SetValueType(PassportValueType.StoredString);
			AddFixedField("UserInfo.Column", Resources.PassportFields_PassportFields_Колонка).SetValueType(PassportValueType.StoredString);
			AddFixedField("Comment", Resources.PassportFields_PassportFields_Комментарии).SetValueType(PassportValueType.Comment);
			_fieldVisible = false;
			AddFixedField("Sample.SamplingDate", Resources.PassportFields_PassportFields_Дата_и_время_отбора_пробы).SetValueType(PassportValueType.DateTime);
			AddFixedField("GraduationLevelNumber", Resources.PassportFields_PassportFields_Градуировочный_уровень).SetValueType(PassportValueType.GradLevel);
			AddFixedField("AmbientPressure", Resources.PassportFields_PassportFields_Давление_окружающей_среды__датчик_).SetValueType(PassportValueType.Double).SetReadOnly(true);
			AddFixedField("AmbientTemperature", Resources.PassportFields_PassportFields_Температура_окружающей_среды__датчик_).SetValueType(PassportValueType.Double).SetReadOnly(true);
			AddFixedField("Sample.SamplingPlace", Resources.PassportFields_PassportFields_Место_отбора).SetValueType(PassportValueType.StoredString);
			AddFixedField("UserInfo.Barcode", Resources.PassportFields_PassportFields_Штрих_код).SetValueType(PassportValueType.String);
			AddFixedField("UserInfo.LaboratoryName", Resources.PassportFields_PassportFields_Название_лаборатории).SetValueType(PassportValueType.StoredString);
			AddFixedField("UserInfo.ProtocolNumber", Resources.PassportFields_PassportFields_Номер_протокола).SetValueType(PassportValueType.String);
			AddFixedField("UserInfo.ManualAmbientPressure", Resources.PassportFields_PassportFields_Давление_окружающей_среды).SetValueType(PassportValueType.Double);
			AddFixedField("UserInfo.ManualAmbientTemperature", Resources.PassportFields_PassportFields_Температура_окружающей_среды).SetValueType(PassportValueType.Double);
			AddFixedField("IsReject", Resources.PassportFields_PassportFields_Брак_).SetValueType(PassportValueType.Bool);
			// Gives every built-in field the Fixed type, which leaves IsFixed false, so their Name
			// setters still update OriginalName.
			foreach (var passportField in _fixedFields)
			{
				passportField.SetIsFixed(PassportFieldType.Fixed);
			}
			BuildMergeCollection();
		}

		private PassportField AddFixedField(string path, string name)
		{
			var passportField = new PassportField(path)
			{
				Name = name,
				OriginalName = name,
				IsVisible = _fieldVisible
			};
			_dicOrder[path] = new OriginalInfo(name, _fixedFields.Count);
			_fixedFields.Add(passportField);
			return passportField;
		}

		public string GetName(string path)
		{
			var passportField = Fields.FirstOrDefault(a => a.Path == path);
			if (passportField == null)
			{
				return null;
			}
			return passportField.Name;
		}

		internal class OriginalInfo
		{
			public OriginalInfo(string name, int order)
			{
				Order = order;
				Name = name;
			}

			public int Order { get; set; }

			public string Name { get; set; }
		}

		public event Action NeedCheckChromatogramExtras;

		private void OnNeedCheckChromatogramExtras()
		{
			var handler = NeedCheckChromatogramExtras;
			if (handler != null)
			{
				handler();
			}
		}

		public void CheckUserFields(ChromatogramPackage package)
		{
			if (package == null)
			{
				return;
			}
			CheckUserFields(package.Chromatogram);
		}

		public void CheckUserFields(Chromatogram.Model.Chromatogram chromatogram)
		{
			var extras = chromatogram.Extras;
			foreach (var userField in _userFields)
			{
				CheckExtra(extras, userField.Path, userField.DefaultValue);
			}
		}

		/// <summary>
		/// A missing entry is added to the Input group with the default. A null value takes the
		/// default. A value whose runtime type differs from a non-null default is replaced by the
		/// default. With a null default an existing value is left alone.
		/// </summary>
		public void CheckExtra(Extras extras, string path, object defaultValue)
		{
			var extra = extras[path];
			if (extra == null)
			{
				extra = new Extra()
				{
					Key = path,
					Group = "Input",
					Value = defaultValue
				};
				extras.Add(extra);
				return;
			}
			if (extra.Value == null)
			{
				extra.Value = defaultValue;
				return;
			}
			if (defaultValue != null && extra.Value.GetType() != defaultValue.GetType())
			{
				extra.Value = null;
				extra.Value = defaultValue;
			}
		}

		/// <summary>
		/// Keeps user paths unique. An existing fixed field is returned untouched. An existing
		/// ordinary field takes the incoming name, default, value type and visibility but keeps its
		/// order. In both cases the incoming instance is dropped, so callers must use the returned
		/// field.
		/// </summary>
		private PassportField AddToUserFields(PassportField passportField)
		{
			var finded = _userFields.FirstOrDefault(a => a.Path == passportField.Path);
			if (finded == null)
			{
				_userFields.Add(passportField);
				Subscribe(passportField, true);
				return passportField;
			}
			if (finded.IsFixed)
			{
				return finded;
			}
			finded.Name = passportField.Name;
			finded.DefaultValue = passportField.DefaultValue;
			finded.SetValueType(passportField.ValueType);
			finded.IsVisible = passportField.IsVisible;
			return finded;
		}

		/// <summary>
		/// Removing before adding keeps the handler from being attached twice, and a false flg only
		/// detaches it.
		/// </summary>
		private void Subscribe(PassportField passportField, bool flg)
		{
			passportField.PropertyChanged -= PassportFieldPropertyChanged;
			if (!flg)
			{
				return;
			}
			passportField.PropertyChanged += PassportFieldPropertyChanged;
		}

		/// <summary>
		/// On a path change the handler detaches before writing the corrected path, because that
		/// write raises Path again. The field itself is excluded, so its own path does not count as
		/// taken. Renaming a user field to Number, for example, yields Number1.
		/// </summary>
		private void PassportFieldPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Path")
			{
				var passportField = (PassportField)sender;
				Subscribe(passportField, false);
				var fields = Fields.ToList();
				fields.Remove(passportField);
				passportField.Path = GetFreePath(passportField.Path, fields);
				Subscribe(passportField, true);
				OnNeedCheckChromatogramExtras();
			}
			else if (e.PropertyName == "DefaultValue")
			{
				OnNeedCheckChromatogramExtras();
			}
		}

		public List<PassportField> UserField
		{
			get { return _userFields; }
		}

		public List<PassportField> FixedFields
		{
			get { return _fixedFields; }
		}

		public List<PassportField> FixedDynamicFields
		{
			get { return _fixedDynamicFields; }
		}

		public object GetValue(Chromatogram.Model.Chromatogram chromatogram, PassportField passportField)
		{
			return Common.GetValue(chromatogram, passportField.FullPath);
		}

		public ObservableCollection<PassportField> Fields { get; private set; }

		/// <summary>
		/// Restores only Name and Order of built-in fields, with Order taking the constructor index
		/// 0, 1, 2 and so on. Visibility keeps its current value.
		/// </summary>
		private void ResetToDefault()
		{
			_userFields.Clear();
			foreach (var field in _fixedFields)
			{
				var originalInfo = _dicOrder[field.Path];
				field.Name = originalInfo.Name;
				field.Order = originalInfo.Order;
			}
			BuildMergeCollection();
		}

		private string SaveToString()
		{
			return Serializer.SerializeToBase64String(Fields.Select(ToPassportFieldSE).ToArray());
		}

		/// <summary>
		/// An entry matching a built-in path updates that field. Every other entry becomes a user
		/// field, including one saved for a plugin global field, which BuildMergeCollection then
		/// overwrites from the plugin definition. Extras are checked once after the rebuild. Any
		/// error is logged and defaults are restored.
		/// </summary>
		private void LoadFromString(string value)
		{
			ResetToDefault();
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			try
			{
				var passportFieldSes = Serializer.DeserializeFromBase64String<PassportFieldSE[]>(value);
				var isCheck = false;
				if (passportFieldSes != null)
				{
					foreach (var passportFieldSe in passportFieldSes)
					{
						var fixedField = _fixedFields.FirstOrDefault(a => a.Path == passportFieldSe.Path);
						if (fixedField != null)
						{
							fixedField.Name = passportFieldSe.Name;
							fixedField.IsVisible = passportFieldSe.IsVisible;
							fixedField.Order = passportFieldSe.Order;
							continue;
						}
						AddToUserFields(ToPassportField(passportFieldSe));
						isCheck = true;
					}
				}
				BuildMergeCollection();
				if (isCheck)
				{
					OnNeedCheckChromatogramExtras();
				}
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, false);
				ResetToDefault();
			}
		}

		/// <summary>
		/// Name is set while the field is not fixed, so OriginalName equals it. A stored Auto type
		/// marks the field FixedDynamic, which reverses ToPassportFieldSE.
		/// </summary>
		public static PassportField ToPassportField(PassportFieldSE passportFieldSe)
		{
			var passportField = new PassportField(passportFieldSe.Path)
			{
				Name = passportFieldSe.Name,
				IsVisible = passportFieldSe.IsVisible,
				DefaultValue = passportFieldSe.DefaultValue,
				Order = passportFieldSe.Order
			}.SetValueType(passportFieldSe.ValueType);
			if (passportField.ValueType == PassportValueType.Auto)
			{
				passportField.SetIsFixed(PassportFieldType.FixedDynamic);
			}
			return passportField;
		}

		/// <summary>
		/// FixedDynamic fields are saved with the Auto value type, so ToPassportField can recognise
		/// them on load.
		/// </summary>
		public static PassportFieldSE ToPassportFieldSE(PassportField passportField)
		{
			return new PassportFieldSE()
			{
				Path = passportField.Path,
				Name = passportField.Name,
				IsVisible = passportField.IsVisible,
				DefaultValue = passportField.DefaultValue,
				Order = passportField.Order,
				ValueType = passportField.FieldType == PassportFieldType.FixedDynamic ? PassportValueType.Auto : passportField.ValueType
			};
		}

		/// <summary>
		/// Fixed fields come before user fields with the same Order because OrderBy is stable.
		/// Plugin global fields are appended after the sorted list whatever their Order. A plugin
		/// field whose path already exists overwrites that entry through Copy instead. Either way
		/// the field is marked FixedGlobal, with the plugin name as OriginalName.
		/// </summary>
		public void BuildMergeCollection()
		{
			var fields = _fixedFields.ToList();
			fields.AddRange(_userFields);
			Fields.Clear();
			foreach (var passportField in fields.OrderBy(a => a.Order))
			{
				Fields.Add(passportField);
			}
			var fixedPassportFields = Storage.GlobalSettings.PluginFields.GetAllFixedPassportFields();
			foreach (var passportField in fixedPassportFields)
			{
				var existTo = Fields.FirstOrDefault(a => a.Path == passportField.Path);
				if (existTo == null)
				{
					Fields.Add(passportField.SetIsFixed(PassportFieldType.FixedGlobal).SetOriginalName(passportField.Name));
				}
				else
				{
					existTo.Copy(passportField).SetIsFixed(PassportFieldType.FixedGlobal).SetOriginalName(passportField.Name);
				}
			}
		}

		/// <summary>
		/// An empty base becomes Key. The base is returned if it is neither a chromatogram extra
		/// key nor already in the collection. Otherwise numbers from 1 are appended and checked
		/// against the collection only, e.g. with Key and Key1 taken the result is Key2.
		/// </summary>
		private string GetFreePath(string basePath, IEnumerable<PassportField> collection)
		{
			var newPath = string.IsNullOrEmpty(basePath) ? defKey : basePath;
			if (!ExtraKeys.ChromatogramsExtraKeys.Any(a => a == newPath) && !collection.Any(a => a.Path == newPath))
			{
				return newPath;
			}
			string result;
			var n = 1;
			do
			{
				result = newPath + (n++);
			} while (collection.Any(a => a.Path == result));
			return result;
		}

		/// <summary>
		/// Without a parameter, a String user field gets a free path. With one, the given path is
		/// used as is and the field becomes FixedDynamic with the Auto type. The built-in fields
		/// keep Fields non-empty for Max, so a largest Order of 20 gives 30. The returned field may
		/// be an existing one with the same path.
		/// </summary>
		public PassportField CreateNew(AddUserFieldParam addParam = null)
		{
			PassportField result;
			if (addParam == null)
			{
				result = new PassportField(GetFreePath(defKey, Fields))
				{
					IsVisible = true,
					Name = Resources.PassportFields_CreateNew_Пользовательское_поле
				}.SetValueType(PassportValueType.String);
			}
			else
			{
				result = new PassportField(addParam.Path)
				{
					IsVisible = true,
					Name = addParam.Name
				}.SetValueType(PassportValueType.Auto).SetIsFixed(PassportFieldType.FixedDynamic);
			}
			result.Order = Fields.Max(a => a.Order) + 10;
			result = AddToUserFields(result);
			BuildMergeCollection();
			OnNeedCheckChromatogramExtras();
			return result;
		}

		/// <summary>
		/// An existing user field keeps its order and default value, and only its name and value
		/// type are refreshed from value, e.g. 3.5 gives Double and null gives String. Extras are
		/// checked even when nothing was added.
		/// </summary>
		public void InitPassportField(string key, string name, object value)
		{
			var field = _userFields.FirstOrDefault(a => a.Path == key);
			var add = false;
			if (field == null)
			{
				field = new PassportField(key)
				{
					IsVisible = true,
					Order = Fields.Max(a => a.Order) + 10,
					DefaultValue = value
				};
				add = true;
			}
			field.Name = name;
			field.SetValueType(PassportField.GetType(value));
			if (add)
			{
				AddToUserFields(field);
				BuildMergeCollection();
			}
			OnNeedCheckChromatogramExtras();
		}

		/// <summary>
		/// Orders run on consecutively after a gap of ten, e.g. a largest Order of 30 gives 40, 41,
		/// 42. The passed fields are changed in place. The first returned field is the result, or
		/// null when no fields are passed.
		/// </summary>
		public PassportField CreateFrom(params PassportField[] passportFields)
		{
			PassportField result = null;
			var startOrder = Fields.Max(a => a.Order) + 10;
			foreach (var passportField in passportFields)
			{
				passportField.IsVisible = true;
				passportField.Order = startOrder++;
				var nguf = AddToUserFields(passportField);
				if (result == null)
				{
					result = nguf;
				}
			}
			BuildMergeCollection();
			OnNeedCheckChromatogramExtras();
			return result;
		}

		/// <summary>
		/// Only user fields are removed. For any other field the list stays unchanged, but Fields
		/// is still rebuilt and the event raised.
		/// </summary>
		public void Delete(PassportField deleteField)
		{
			if (deleteField == null)
			{
				return;
			}
			_userFields.Remove(deleteField);
			BuildMergeCollection();
			OnNeedCheckChromatogramExtras();
		}

		public string Key
		{
			get { return Prefixs.Passport; }
		}

		public object DefaultValue
		{
			get { return string.Empty; }
		}

		public object CurrentValue
		{
			get
			{
				return SaveToString();
			}
			set { LoadFromString(value as string); }
		}

		public Func<IUniversalStorageElement, object> ValueFunc
		{
			get; set;
		}

		/// <summary>
		/// Uses ValueFunc when it is set, otherwise the empty default, which restores the built-in
		/// fields.
		/// </summary>
		public void Refresh()
		{
			var valueFunc = ValueFunc;
			var obj = DefaultValue;
			if (valueFunc != null)
			{
				obj = valueFunc(this);
			}
			CurrentValue = obj;
		}
	}
}
