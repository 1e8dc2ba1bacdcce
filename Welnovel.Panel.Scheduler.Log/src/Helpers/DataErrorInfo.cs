/*
 * Keeps validation messages per property and exposes them through IDataErrorInfo, raising IsValid
 * and Error when the messages change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Panel.Scheduler.Log.Helpers
{
	[Serializable]
	public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
	{
		private const string Separator = ".";

		private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

		/// <summary>
		/// Keys are the property, the separator and the unformatted message, so one property can
		/// hold several messages. A repeat call with new args replaces its own entry:
		/// SetError(true, "Age", "Must be {0}", 5) stores "Must be 5" under "Age.Must be {0}". A
		/// false condition removes that entry, or clears all entries when property is empty. The
		/// result tells whether anything changed.
		/// </summary>
		protected bool SetError(bool condition, string property, string message, params object[] args)
		{
			var clearAll = string.IsNullOrEmpty(property);
			property += Separator + message;

			message = string.Format(message, args);

			var result = true;

			if (condition && !string.IsNullOrEmpty(message))
			{
				string oldMessage;
				if (_errors.TryGetValue(property, out oldMessage))
					result = oldMessage != message;
				_errors[property] = message;
			}
			else if (!clearAll)
				result = _errors.Remove(property);
			else
			{
				result = _errors.Count > 0;
				_errors.Clear();
			}

			if (result)
				RaisePropertyChanged("IsValid", "Error");

			return result;
		}

		public bool IsValid { get { return _errors.Count == 0; } }

		string IDataErrorInfo.this[string property]
		{
			get
			{
				return string.Join(Environment.NewLine,
					_errors.ToArray().Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value));
			}
		}

		public string Error
		{
			get { return string.Join(Environment.NewLine, _errors.Select(e => e.Value)); }
		}

		protected DataErrorInfo()
		{
		}
	}
}
