using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace Welnovel.Panel.UI.Common.Helpers
{
	/// <summary>
	/// Represents the base class that may serve for the notification about the changes of the properties.
	/// </summary>
	[Serializable]
	[XmlType("PeripheryCommonNotifyPropertyChanged")]
	public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
	{
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises an event to notify about the changes.
		/// </summary>
		/// <param name="properties">The collection of the property names that have been changed.</param>
		protected void RaisePropertyChanged(params string[] properties)
		{
			PropertyChanged.Raise(this, properties);
		}

		/// <summary>
		/// Updates the property value if the value has been changed.
		/// </summary>
		/// <typeparam name="T">The type of the property.</typeparam>
		/// <param name="value">
		/// The reference to the property.
		/// Will be replaced by <paramref name="newValue">new value</paramref> if the value has been changed.
		/// </param>
		/// <param name="newValue">The new property value.</param>
		/// <param name="property">The name of the property; <c>null</c> to notify about all properties.</param>
		/// <param name="properties">The collection of the property names that have been changed.</param>
		/// <returns>
		/// <c>True</c> if <paramref name="value">value</paramref> has been replaced with
		/// <paramref name="newValue">new value</paramref>; otherwise, <c>false</c> if
		/// <paramref name="value">value</paramref> and <paramref name="newValue">new value</paramref> are equal.
		/// </returns>
		protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
		{
			// Uses object.Equals, so value types are boxed and references compare by their Equals
			// override.
			if (Equals(value, newValue))
				return false;

			var oldValue = value;

			value = newValue;

			// During BeginInit/EndInit the field is still assigned but no events are raised.
			if (!_isInitInProgress)
			{
				PropertyChanged.RaiseEx(this, oldValue, newValue, property);

				// Extra dependent property names are announced only after the main property's
				// event.
				if (properties != null && properties.Length > 0)
					RaisePropertyChanged(properties);
			}

			return true;
		}

		[NonSerialized]
		private bool _isInitInProgress;

		[NonSerialized]
		private object _initOldValue;

		/// <summary>
		/// The old value given here is reported once, as a single all-properties event, when
		/// EndInit runs.
		/// </summary>
		public void BeginInit(object oldValue = null)
		{
			_isInitInProgress = true;
			_initOldValue = oldValue;
		}

		public void EndInit(object newValue = null)
		{
			_isInitInProgress = false;
			// Raised with a null property name, so bindings refresh every property of the object.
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
