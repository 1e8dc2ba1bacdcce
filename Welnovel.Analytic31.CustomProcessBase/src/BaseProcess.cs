/*
 * Base class for processing plugins: subclasses supply Id, Name and Run, and use the helpers to
 * read peaks and channels, edit the chromatogram's process list and declare settings. Each
 * InitSettings call records its key, name and default in _listReinit the first time it is seen.
 * The explicit IPluginInitSettings.InitSettings later replays that list against another Extras
 * collection. Enum settings are stored as int, and GetValue turns them back into the enum type of
 * the recorded default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CustomProcessBase
{
	public abstract class BaseProcess : IProcessPlugin, IPluginInit, IPluginInitSettings
	{
		private string _group = Welnovel.Chromatogram.Model.Properties.Resources.BaseProcess__group_Пользовательские;
		private readonly List<ReinitInfo> _listReinit = new List<ReinitInfo>();

		private int _order;

		private PluginUse _use;
		private bool _blockReinit = false;

		#region IProcessPlugin Members

		public abstract string Id { get; }

		public abstract string Name { get; }

		public abstract void Run(PluginData data, Extras settings, ILog log, ParallelOptions parallel);

		public virtual void Init(PluginData data, Extras settings)
		{
		}

		public virtual void Clear(PluginData data)
		{
		}

		public int Order
		{
			get { return _order; }
			// Order is kept non-positive: 5 becomes -5, while -3 and 0 stay as they are.
			protected set { _order = value > 0 ? -value : value; }
		}

		public PluginUse Use
		{
			get { return _use; }
			set { _use = value; }
		}

		public string Icon { get; protected set; }

		public string Group
		{
			get { return _group; }
			protected set { _group = value; }
		}

		public string Description { get; protected set; }

		#endregion

		#region helpers

		protected IEnumerable<Peak> GetComponents(PluginData data)
		{
			return data.Package.Chromatogram.AllPeaks(true);
		}

		protected IEnumerable<Peak> GetPeaks(PluginData data)
		{
			return data.Package.Chromatogram.AllPeaks(false);
		}

		protected IEnumerable<Channel> GetChannels(PluginData data, bool onlyDetectors = true)
		{
			// With onlyDetectors true (the default), only channels whose IsIntegrable is true are
			// returned.
			if (!onlyDetectors)
				return data.Package.Chromatogram.Channels;
			return data.Package.Chromatogram.Channels.Where(a => a.IsIntegrable);
		}

		protected Channel GetChannel(PluginData data, string channelName)
		{
			// Returns null when no channel has that name, and the first match when several do.
			return data.Package.Chromatogram.Channels.FirstOrDefault(a => a.Name == channelName);
		}

		protected void SetDescription(Extras extras, string description)
		{
			extras.SetExtra("Description", description, null, false);
		}

		protected void AddProcess(PluginData data, string id)
		{
			var processes = data.Package.Chromatogram.Processes;
			// An id already in the list is skipped, so repeated calls add no duplicates.
			if (processes.Any(a => a.Id == id))
				return;
			ProcessesUtils.AddProcess(id, processes, 0);
		}

		protected void RemoveProcess(PluginData data, string id)
		{
			var process = data.Package.Chromatogram.Processes.FirstOrDefault(a => a.Id == id);
			// Only the first process with this id is removed.
			if (process != null)
				data.Package.Chromatogram.Processes.Remove(process);
		}

		protected void InitSettings(Extras settings, string key, string name, object defaultValue)
		{
			// A key is recorded once, and never during a replay, so the list holds the first name
			// and default given for each key.
			if (!_blockReinit && _listReinit.All(a => a.Key != key))
				_listReinit.Add(new ReinitInfo(key, name, defaultValue));

			// Recording happens before this conversion, so ReinitInfo keeps the enum-typed default
			// that GetValue needs.
			if (defaultValue is Enum)
				defaultValue = (int)defaultValue;
			var extra = settings[key];
			var isNew = false;
			if (extra == null)
			{
				extra = new Extra();
				isNew = true;
			}
			extra.Key = key;
			extra.Name = name;
			// A stored value survives only if its runtime type matches the default. For example, a
			// stored string "5" against default 5 is replaced by 5, while a stored 7 is kept.
			if (!IsSameType(extra.Value, defaultValue))
				extra.Value = defaultValue;
			// Existing extras are updated in place; only new ones are added to the collection.
			if (isNew)
				settings.Add(extra);
		}

		private bool IsSameType(object value1, object value2)
		{
			// A null on either side counts as a mismatch, so a null stored value is always
			// replaced by the default.
			if (value1 == null || value2 == null)
				return false;
			return value1.GetType() == value2.GetType();
		}

		protected T GetValue<T>(Extras settings, string key, T defaultValue)
		{
			return settings.GetExtraValue(key, defaultValue);
		}

		protected void InitPassportFields(string key, string name, object defaultValue)
		{
			Storage.ProjectSettings.PassportFields.InitPassportField(key, name, defaultValue);
		}

		protected T GetPassportValue<T>(PluginData data, string key, T defaultValue)
		{
			return data.Package.Chromatogram.Extras.GetExtraValue(key, defaultValue);
		}

		/// <summary>
		/// Установка видимости колонки значением value
		/// </summary>
		/// <param name="bindingPath">Имя поля внутри модели, отображаемой в колонке </param>
		/// <param name="value">Видимость колонки</param>
		protected void SetColumnVisible(string bindingPath, bool value)
		{
			Chromatogram.Model.PluginHelper.DoAction(Chromatogram.Model.PluginHelper.ActionType.Show, new KeyValuePair<string, bool>(bindingPath, value));
		}

		/// <summary>
		/// Установка имени колонки
		/// </summary>
		/// <param name="bindingPath">Имя поля внутри модели, отображаемой в колонке </param>
		/// <param name="name">Новое имя колонки</param>
		protected void SetColumnName(string bindingPath, string name)
		{
			Chromatogram.Model.PluginHelper.DoAction(Chromatogram.Model.PluginHelper.ActionType.Name, new KeyValuePair<string, string>(bindingPath, name));
		}

		protected void RegisterEnum(Type enumType, params string[] values)
		{
			Utils.RegisterEnum(enumType, values);
		}

		#endregion

		void IPluginInitSettings.InitSettings(PluginData data, Extras settings)
		{
			// The flag stops the replayed calls from appending to _listReinit while it is being
			// enumerated.
			_blockReinit = true;
			foreach (var info in _listReinit)
			{
				InitSettings(settings, info.Key, info.Name, info.Value);
			}
			_blockReinit = false;
		}

		public object GetValue(Extra extra)
		{
			// Values are converted back to an enum only for keys whose recorded default was an
			// enum; all other keys return the raw stored value.
			var reinit = _listReinit.FirstOrDefault(a => extra.Key == a.Key);
			if (reinit != null && reinit.Value is Enum)
				return Enum.ToObject(reinit.Value.GetType(), extra.Value);
			return extra.Value;
		}

		public void SetValue(Extra extra, object value)
		{
			// Enums are stored as int, matching how InitSettings stores enum defaults.
			if (value is Enum)
				value = (int)value;
			extra.Value = value;
		}

		bool Chromatogram.Model.IPluginInitSettings.IsFake()
		{
			// This base class always reports itself as a real settings initializer.
			return false;
		}
	}

	/// <summary>
	/// Holds one recorded InitSettings call, with its default in original form so it can be
	/// replayed and used for enum conversion.
	/// </summary>
	internal class ReinitInfo
	{
		public ReinitInfo(string key, string name, object value)
		{
			Key = key;
			Name = name;
			Value = value;
		}

		public string Key { get; private set; }

		public string Name { get; private set; }

		public object Value { get; private set; }
	}
}
