global using ActionId = Welnovel.Analytic31.Combine.Base.ActionId;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CombineStream
{
  /// <summary>
  /// Request handed to the host. IdCalculation selects the combine calculation that reads
  /// SettingsPath, Project and Package.
  /// </summary>
  public class CombineSettingsString : Welnovel.Analytic31.Calculation.BaseSettings
  {
    public override Welnovel.Analytic31.Calculation.SettingsType SettingsType
    {
      get { return Welnovel.Analytic31.Calculation.SettingsType.Int; }
    }

    public override string IdCalculation
    {
      get { return "Welnovel.Analytic31.Combine"; }
    }

    public string SettingsPath { get; set; }
    public string Project { get; set; }

    public Welnovel.Chromatogram.Model.ChromatogramPackage Package { get; set; }
  }

  /// <summary>
  /// Root of the XML file that Run reads and writes back.
  /// </summary>
  [System.Serializable]
  public class CombineSettingsStore
  {
    public string Name { get; set; }

    public int Version { get; set; }

    public ObservableCollection<CalculationSettings> Calculations { get; set; }
  }

	/// <summary>
	/// One calculation in a combined set. Its Ids and Name fall back to Id when unset.
	/// </summary>
	public class CalculationSettings : INotifyPropertyChanged
  {
    private string[] _ids;
    public string Id { get; set; }
    public bool IsEnabled { get; set; }
    public int Version { get; set; }
    public string[] Ids
    {
      get
      {
        // A null or empty array is replaced by a one-element array holding Id. That array is
        // cached, so a later change to Id does not update it, and no change event is raised.
        if (_ids == null || _ids.Length < 1)
        {
          _ids = new[] { Id };
        }
        return _ids;
      }
      set
      {
        _ids = value;
        OnPropertyChanged("Ids");
      }
    }
    private string _name;
    public string Name
    {
      get
      {
        // An empty name is replaced by Id and cached in the same way. Setting it to null or empty
        // brings the fallback back on the next read.
        if (string.IsNullOrEmpty(_name))
        {
          _name = Id;
        }
        return _name;
      }
      set
      {
        _name = value;
        OnPropertyChanged("Name");
      }
    }

    private int _index;
    public int Index
    {
      get { return _index; }
      set
      {
        _index = value;
        OnPropertyChanged("Index");
      }
    }

    private ObservableCollection<Parameter> _parameters;

    public ObservableCollection<Parameter> Parameters
    {
      get { return _parameters; }
      set
      {
        _parameters = value;
        OnPropertyChanged("Parameters");
      }
    }

    // Declare the event
    public event PropertyChangedEventHandler PropertyChanged;

    // Create the OnPropertyChanged method to raise the event
    protected virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    private bool _isActive;
    public bool IsActive
    {
      get { return _isActive; }
      set
      {
        _isActive = value;
        OnPropertyChanged("IsActive");
      }
    }
  }

#if COMBINESTREAM_OWN_ACTIONID
  /// <summary>
  /// None is 0 and the rest count up from it. Inserting or reordering members shifts the numbers of
  /// every later member.
  /// </summary>
  public enum ActionId
  {
    None = 0,
    SelectItem,
    SelectSeveralItems,
    SelectDir,
    SelectAndEditFile,
    SelectDate,
    EditLongText,
    Reference,
    ValueSource,
    SelectChromatograms,
    SelectReportSections,
    SelectCalculation,
    AdvancedEditor,
    Round,
    ReportStyle,
    ReportFileName
  }
#endif

  /// <summary>
  /// Name and Action identify a parameter, and Run matches on both.
  /// </summary>
  public class Parameter : INotifyPropertyChanged
  {
    private string _name;
    public string Name
    {
      get { return _name; }
      set
      {
        _name = value;
        OnPropertyChanged("Name");
      }
    }

    private object _value;
    /// <summary>
    /// Value is untyped. Run stores a comma-separated string for chromatogram selections and a bool
    /// for ReportOpen.
    /// </summary>
    public object Value
    {
      get { return _value; }
      set
      {
        _value = value;
        OnPropertyChanged("Value");
      }
    }

    public double Min { get; set; }
    public double Max { get; set; }

    public string EnumString { get; set; }

    private List<string> _values;
    public List<string> Values
    {
      get { return _values; }
      set
      {
        _values = value;
        OnPropertyChanged("Values");
      }
    }

    private bool _isNotDirectEdit;
    public bool IsNotDirectEdit
    {
      get { return _isNotDirectEdit; }
      set
      {
        _isNotDirectEdit = value;
        OnPropertyChanged("IsNotDirectEdit");
      }
    }

    private ActionId _action;
    public ActionId Action
    {
      get { return _action; }
      set
      {
        _action = value;
        OnPropertyChanged("Action");
      }
    }

    // Declare the event
    public event PropertyChangedEventHandler PropertyChanged;

    // Create the OnPropertyChanged method to raise the event
    protected virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
