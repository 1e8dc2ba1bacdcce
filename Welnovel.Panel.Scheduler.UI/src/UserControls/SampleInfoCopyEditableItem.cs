/*
 * Editable item that shows one flag of a SampleInfoCopySettings value as a boolean. Reads test the
 * flag on the value returned by the getter delegate. Writes set or clear only that flag on a fresh
 * value from the getter and hand the result to the setter delegate, so items sharing the same
 * delegates edit one settings value.
 */
using System;
using System.ComponentModel;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Scheduler.Helpers;

namespace Welnovel.Panel.Scheduler.UI.UserControls;

internal class SampleInfoCopyEditableItem : NotifyPropertyChanged, IEditableItem
{
	private readonly Func<SampleInfoCopySettings> _settingsGetter;

	private readonly Action<SampleInfoCopySettings> _settingsSetter;

	private readonly SampleInfoCopySettings _itemValue;

	private object _value;

	public string Name { get; }

	public object Value
	{
		get
		{
			return _settingsGetter().HasFlag(_itemValue);
		}
		set
		{
			// Anything other than boxed true, including null, clears the flag.
			bool isSet = true.Equals(value);
			_settingsSetter(_settingsGetter().SetFlag(_itemValue, isSet));
			RaisePropertyChanged("Value");
		}
	}

	public string PostName { get; }

	public SampleInfoCopyEditableItem(Func<SampleInfoCopySettings> settingsGetter, Action<SampleInfoCopySettings> settingsSetter, SampleInfoCopySettings itemValue)
	{
		_settingsGetter = settingsGetter;
		_settingsSetter = settingsSetter;
		_itemValue = itemValue;
		// The display name is the enum converter's text for this flag.
		Name = TypeDescriptor.GetConverter(typeof(SampleInfoCopySettings)).ConvertToString(itemValue);
	}
}
