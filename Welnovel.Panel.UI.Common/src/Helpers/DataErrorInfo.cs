using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Welnovel.Panel.UI.Common.Helpers
{
	/// <summary>
	/// Represents an object that provides custom error information about a component.
	/// </summary>
	[Serializable]
	public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
	{
		private const string Separator = ".";

		private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

		/// <summary>
		/// Keys are "property.messageFormat", so one property can hold several errors with
		/// different formats at once.
		/// </summary>
		internal bool SetError(bool condition, string property, string message, params object[] args)
		{
			var clearAll = string.IsNullOrEmpty(property);
			property += Separator + message;
			message = string.Format(message, args);

			bool result = true;

			// A false condition or an empty message removes this exact key; result is true only if
			// it existed.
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
				result = (_errors.Count > 0);
				_errors.Clear();
			}
			// Validity and the summary text are re-announced only when the error set actually
			// changed.
			if (result)
				RaisePropertyChanged(new[] { "IsValid", "Error" });

			return result;
		}

		#region IDataErrorInfo members

		/// <summary>
		/// Gets a value indicating whether the object is valid.
		/// </summary>
		public bool IsValid
		{
			get { return (_errors.Count == 0); }
		}

		string IDataErrorInfo.this[string property]
		{
			// Matches on "property." so that "Name" does not pick up errors of "NameX".
			get { return string.Join(Environment.NewLine, _errors.Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value).ToArray()); }
		}

		/// <summary>
		/// Gets an error message indicating the current error state of this object.
		/// </summary>
		public string Error
		{
			get { return string.Join(Environment.NewLine, _errors.Select(e => e.Value).ToArray()); }
		}

		#endregion
	}
}
