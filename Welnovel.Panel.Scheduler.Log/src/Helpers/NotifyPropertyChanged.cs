/*
 * Base for objects that notify property changes with old and new values, and that can fold changes
 * between BeginInit and EndInit into one notification.
 */
using System;
using System.ComponentModel;

namespace Welnovel.Panel.Scheduler.Log.Helpers
{
	[Serializable]
	public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
	{
		[NonSerialized]
		private bool _isInitInProgress;
		[NonSerialized]
		private object _initOldValue;

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(params string[] properties)
		{
			PropertyChanged.Raise(this, properties);
		}

		protected bool SetProperty<T>(ref T value, T newValue,
			[System.Runtime.CompilerServices.CallerMemberName] string property = null, params string[] properties)
		{
			// Equal values raise nothing and return false; object.Equals compares reference types
			// without an override by identity.
			if (Equals(value, newValue))
				return false;

			var oldValue = value;

			value = newValue;

			// During initialization the field still changes, but events wait for EndInit.
			if (_isInitInProgress)
				return true;

			PropertyChanged.RaiseEx(this, oldValue, newValue, property);

			if (properties != null && properties.Length > 0)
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

			// One event with no property name, meaning all properties, carrying the old value
			// given to BeginInit.
			PropertyChanged.RaiseEx(this, _initOldValue, newValue);
		}

		void ISupportInitialize.BeginInit()
		{
			BeginInit();
		}

		void ISupportInitialize.EndInit()
		{
			EndInit();
		}
	}
}
