/*
 * Base for objects that are both WPF DependencyObjects and INotifyPropertyChanged sources. Plain
 * properties keep their values in a string-keyed dictionary through Get and Set, and Set raises
 * PropertyChanged for the key it wrote. After every notification the overridable
 * PropertyChangedEventRaised hook runs, so subclasses can react without subscribing to their own
 * event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Welnovel.Panel.Periphery.ASCommon
{
  public class BasePropertyChanged : DependencyObject, INotifyPropertyChanged
  {
    readonly Dictionary<string, object> _dictionary = new Dictionary<string, object>();

    /// <summary>
    /// A missing key and a stored null both come back as null.
    /// </summary>
    object GetValue(string key)
    {
      if (_dictionary.ContainsKey(key))
        return _dictionary[key];
      return null;
    }

    //------------------------------------------------------------------------
    void SetValue(string key, object value)
    {
      // Adds the key on first write, replaces the value afterwards.
      if (!_dictionary.ContainsKey(key))
        _dictionary.Add(key, value);
      else
        _dictionary[key] = value;
    }

    /// <summary>
    /// An unset key gives default(T), e.g. false for bool or 0 for int. A stored value of another
    /// type throws InvalidCastException; a boxed int read as double is one case.
    /// </summary>
    protected T Get<T>(string propertyName)
    {
      object value = GetValue(propertyName);
      if (value != null)
        return (T)value;
      return default(T);
    }

    //------------------------------------------------------------------------
    protected void Set(string propertyName, object value)
    {
      // Raises the notification even when the new value equals the old one.
      SetValue(propertyName, value);
      OnPropertyChanged(propertyName);
    }

    //------------------------------------------------------------------------
    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    //------------------------------------------------------------------------
    protected virtual void PropertyChangedEventRaised(string propertyName)
    {
    }

    //------------------------------------------------------------------------
    [Localizable(false)]
    public void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));      
      // The hook runs whether or not anyone is subscribed.
      PropertyChangedEventRaised(propertyName);
    }

    //------------------------------------------------------------------------
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetCallingPropertyName(int level = 2)
    {
      // Frame 0 is this method and frame 1 its caller, so the default level 2 is the caller's
      // caller; NoInlining keeps this frame on the stack so the count stays right. Substring(4)
      // drops the "get_" or "set_" prefix, so "set_Value" gives "Value"; a name shorter than four
      // characters throws.
      var frame = new StackTrace().GetFrame(level);
      return frame.GetMethod().Name.Substring(4);
    }
    #endregion
  }
}
