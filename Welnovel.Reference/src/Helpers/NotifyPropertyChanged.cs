using System;
using System.ComponentModel;

namespace Welnovel.Reference.Helpers
{

  /// <summary>
  ///   Base class for all Notifying classes. Use the methods <see cref="RaisePropertyChanged">RaisePropertyChanged()</see> to raise
  ///   property changed events. For setting properties use
  ///   <see cref="SetProperty{T}">SetProperty(...)</see>.
  ///   You also can set several Properties at once when ever you want by
  ///   <see cref="RaisePropertyChanged">RaisePropertyChanged(...)</see>.
  ///   For setting several properties at once you can use
  ///   <see cref="BeginInit">BeginInit()</see> and
  ///   <see cref="EndInit">EndInit()</see>.
  /// </summary>
  [Serializable]
  public abstract class NotifyPropertyChanged : INotifyPropertyChanged, ISupportInitialize
  {
    /// <summary>
    /// Not serialized, so a deserialized instance always starts with notifications enabled.
    /// </summary>
    [NonSerialized]
    private bool _isInitInProgress;

    [NonSerialized]
    private object _initOldValue;

    /// <summary>
    ///   Notifies about changes in the property value.
    /// </summary>
    [field: NonSerializedAttribute]
    public event PropertyChangedEventHandler PropertyChanged;
    
    /// <summary>
    /// Fires a PropertyChangedEvent for the passed properties
    /// </summary>
    protected void RaisePropertyChanged(params string[] properties)
    {
      // During an init, events are dropped rather than queued; EndInit raises one event in their
      // place.
      if (_isInitInProgress) return;
      PropertyChanged.Raise(this, properties);
    }

    /// <summary>
    /// Sets the new <paramref name="value"/> and raises a <see cref="PropertyChanged" /> event for
    /// <paramref name="property" /> and the additional <paramref name="properties">passed properties</paramref>.
    /// </summary>
    /// <param name="value">The current value</param>
    /// <param name="newValue">The new value</param>
    /// <param name="properties">Additional properties for the <see cref="PropertyChanged" /> event.</param>
    /// <returns>True if the value was changed.</returns>
    protected bool SetProperty<T>(ref T value, T newValue, string property = null, params string[] properties)
    {
      // Equals(object, object) handles null on either side; an equal value leaves the field alone
      // and raises nothing.
      if (Equals(value, newValue))
      {
        return false;
      }

      var oldValue = value;
      value = newValue;
      // The field is still updated during an init; only the notification is skipped.
      if (_isInitInProgress) return true;
      // Only the primary property carries old and new values; the additional properties get plain
      // args.
      PropertyChanged.RaiseEx(this, oldValue, newValue, property);
      if (properties != null && properties.Length > 0)
      {
        RaisePropertyChanged(properties);
      }
      return true;
    }

    /// <summary>
    ///   Stops raising property changed events until the matching call of
    ///   <see cref="EndInit" />
    /// </summary>
    public void BeginInit(object oldValue = null)
    {
      // Calls do not nest: a second BeginInit overwrites the stored old value, and the first
      // EndInit turns events back on.
      _isInitInProgress = true;
      _initOldValue = oldValue;
    }

    public void EndInit(object newValue = null)
    {
      _isInitInProgress = false;
      // The property name is null, so listeners see an all-properties change carrying the
      // BeginInit and EndInit values.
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
