/*
 * Base for objects that announce property changes. SetProperty stores a value and raises an event
 * carrying the old and new values. BeginInit and EndInit suppress these events and replace them
 * with one all-properties event at the end.
 */
using System;

namespace Welnovel.MoxaManagement.Helpers
{
	using System.ComponentModel;

	/// <summary>
	/// INotifyPropertyChanged implementation.
	/// </summary>
	[Serializable]
	public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
	{
		[NonSerialized]
		private bool _isInitInProgress;
		[NonSerialized]
		private object _initOldValue;

		#region INotifyPropertyChanged Members

		/// <summary>
		/// The event's backing field is excluded from serialization, so a deserialized object
		/// starts with no subscribers.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		protected void RaisePropertyChanged(params string[] properties) { PropertyChanged.Raise(this, properties); }

        protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
		{
			// Equality uses object.Equals, so an unchanged value raises nothing and returns false.
			if (Equals(value, newValue)) return false;
			T oldValue = value;
			value = newValue;
			// During initialization the field is still updated but no event is raised.
			if (_isInitInProgress) return true;
            PropertyChanged.RaiseEx(this, oldValue, newValue, property);
            if (properties != null && properties.Length != 0)
                RaisePropertyChanged(properties);
			return true;
		}

		public void BeginInit(object oldValue = null)
		{
			_isInitInProgress = true;
			_initOldValue = oldValue;
		}

		public void EndInit(object newValue = null)
		{
			_isInitInProgress = false;
            PropertyChanged.RaiseEx(this, _initOldValue, newValue);
		}

		void ISupportInitialize.BeginInit() { BeginInit(); }

		void ISupportInitialize.EndInit() { EndInit(); }
	}
}
