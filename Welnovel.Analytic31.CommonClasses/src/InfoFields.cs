/*
 * Keeps a per-view list of passport fields copied from the merged fields of an assigned
 * PassportFields, and persists only each field's visibility and order. Assigning PassportFields
 * rebuilds Fields through Init. Storage reads CurrentValue as a Base64 array of PassportFieldSE.
 * Assigning it rebuilds the list first and then applies the stored visibility and order, matching
 * entries by Path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welnovel.Chromatogram.Model.Helpers;
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses
{
	public class InfoFields : BasePropertyChanged, IUniversalStorageElement
	{
		private PassportFields _passportFields;
		public InfoFields()
		{
			Fields = new ObservableCollection<PassportField>();
		}
		private readonly Dictionary<string, PassportFields.OriginalInfo> _dicOrder = new Dictionary<string, PassportFields.OriginalInfo>();
		public PassportFields PassportFields
		{
			get { return _passportFields; }
			set
			{
				_passportFields = value;
				Init();
				OnPropertyChanged("PassportFields");
			}
		}
		/// <summary>
		/// Fields is cleared even when no PassportFields is assigned, so a null assignment leaves
		/// an empty list.
		/// </summary>
		public void Init()
		{
			Fields.Clear();
			var passportFields = PassportFields;
			if (passportFields == null)
			{
				return;
			}
			foreach (var passportField in passportFields.Fields)
			{
				AddField(passportField);
			}
		}

		private PassportField AddField(string path, string name, bool isVisible)
		{
			var passportField = new PassportField(path)
			{
				Name = name,
				OriginalName = name,
				IsVisible = isVisible
			};
			_dicOrder[path] = new PassportFields.OriginalInfo(name, Fields.Count);
			Fields.Add(passportField);
			return passportField;
		}

		/// <summary>
		/// Builds a new instance, so changes here never reach the PassportFields object. Name is
		/// set while the copy is not yet fixed, which copies it into OriginalName, and the later
		/// OriginalName assignment replaces that. SetValueType runs last and bypasses the fixed
		/// guard. Order is not copied and stays 0 until a stored value is loaded.
		/// </summary>
		private PassportField AddField(PassportField passportField)
		{
			var result = new PassportField(passportField.Path)
			{
				Name = passportField.Name,
				FieldType = passportField.FieldType,
				OriginalName = passportField.OriginalName,
				IsVisible = GetIsVisible(passportField.Path)
			}.SetReadOnly(passportField.IsReadOnly)
				.SetIsFixed(passportField.FieldType)
				.SetValueType(passportField.ValueType);
			_dicOrder[passportField.Path] = new PassportFields.OriginalInfo(passportField.OriginalName, Fields.Count);
			Fields.Add(result);
			return result;
		}

		/// <summary>
		/// Only the sample-name field starts visible here, and every other field stays hidden until
		/// a stored value turns it on.
		/// </summary>
		private bool GetIsVisible(string path)
		{
			return path == "Sample.Name";
		}

		public ObservableCollection<PassportField> Fields { get; private set; }

		private string SaveToString()
		{
			return Serializer.SerializeToBase64String(Fields.Select(PassportFields.ToPassportFieldSE).ToArray());
		}

		/// <summary>
		/// Stored entries whose Path is not in the rebuilt list are skipped, and stored names and
		/// value types are ignored. A deserialization error is logged, and the list keeps whatever
		/// had been applied before the error.
		/// </summary>
		private void LoadFromString(string value)
		{
			Init();
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			try
			{
				var passportFieldSes = Serializer.DeserializeFromBase64String<PassportFieldSE[]>(value);
				if (passportFieldSes != null)
				{
					foreach (var passportFieldSe in passportFieldSes)
					{
						var passportField = Fields.FirstOrDefault(a => a.Path == passportFieldSe.Path);
						if (passportField != null)
						{
							passportField.IsVisible = passportFieldSe.IsVisible;
							passportField.Order = passportFieldSe.Order;
						}
					}
				}
			}
			catch (Exception ex)
			{
				StaticLog.Log(ex, false);
			}
		}

		public string Key
		{
			get { return Prefixs.Info; }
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
		/// Uses ValueFunc when it is set, otherwise the empty default, which leaves the list as
		/// Init built it.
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
