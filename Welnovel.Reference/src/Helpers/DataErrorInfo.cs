using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Welnovel.Reference.Helpers
{
  /// <summary>
  /// Base class for all models which support notification when the error lists change.
  /// It implements the IDataErrorInfo interface that is used in WPF to validate bound values.
  /// </summary>
  [System.Serializable]
  public abstract class DataErrorInfo : NotifyPropertyChanged, IDataErrorInfo
  {
    #region Notification properties  
    public bool IsValid
    {
      get { return _errors.Count == 0; }
    }
    #endregion

    /// <summary>
    /// Dictionary of errortext indexed by the property's name.
    /// </summary>
    private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

    /// <summary>
    ///  Represents the error string if direct binding to the property is performed.
    /// If the property is valid it must return null or empty string.
    /// </summary>
    string IDataErrorInfo.this[string property]
    {
      get
      {
        return string.Join(System.Environment.NewLine, _errors.Where(e => e.Key.StartsWith(property + Separator)).Select(e => e.Value));
      }
    }


    internal bool SetError(bool condition, string property, string message, params object[] args)
    {
      var clearAll = string.IsNullOrEmpty(property);
      property += Separator + message;
      message = string.Format(message, args);

      var changed = true;  
      if (condition && !string.IsNullOrEmpty(message))
      {
        string current;
        if (_errors.TryGetValue(property, out current))
        {
          changed = current != message;
        }
        _errors[property] = message;
      }
      else if (!clearAll)
      {
        changed = _errors.Remove(property);
      }
      else
      {
        changed = _errors.Count > 0;
        _errors.Clear();
      }


      if (changed)
      {
        RaisePropertyChanged("IsValid", "Error");
      }
    
      return changed;
    }

    public string Error
    {
      get { return string.Join(System.Environment.NewLine, _errors.Select(e => e.Value)); }  
    }

    private const string Separator = ".";
    
  }
  
  
}
