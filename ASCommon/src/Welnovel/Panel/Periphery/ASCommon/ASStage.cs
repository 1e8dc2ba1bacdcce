/*
 * Base class for a stage whose settings are a list of typed parameters. The CreateParameter
 * overloads build each parameter and register it through AddParameter, which also listens for its
 * error changes. Init must run before any parameter is created, because it allocates the
 * Parameters list. Enabled and visible flags, like Guid, live in the property dictionary inherited
 * from BasePropertyChanged. Save writes the Guid, the enabled flag, then one type byte and one
 * value per parameter in list order; Load reads the same layout back. ParametersToString renders
 * an enabled stage as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Welnovel.Controls.Common;

namespace Welnovel.Panel.Periphery.ASCommon
{
  public abstract class ASStage : BasePropertyChanged
  {
    private const string IsEnabledStr = "IsEnabled";
    private const string IsVisibleStr = "IsVisible";

    [Localizable(false)]
    [Browsable(false)]
    public string Guid
    {
      get
      {
        // A guid is stored only when Init received a non-empty one; otherwise the stage is
        // identified by its Name, which is what Save writes and Load compares.
        string Guid = Get<string>("Guid");
        if (!string.IsNullOrEmpty(Guid))
          return Guid;
        return Name;
      }
      protected set { Set("Guid", value); }
    }

    //------------------------------------------------------------------------
    bool _needApdateError;
    /// <summary>
    /// Cached answer for HaveError, valid only while _needApdateError is false; adding a parameter,
    /// loading, or an InErrorState change marks it stale.
    /// </summary>
    bool _haveError;
    /// <summary>
    /// Raised by hand whenever anything HaveError depends on changes, since HaveError has no setter
    /// of its own.
    /// </summary>
    public const string HaveErrorStr = "HaveError";
    [Browsable(false)]
    public string Name { get; private set; }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public bool IsPermanent { get; private set; }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public bool IsSpecialParams { get; protected set; }

    //------------------------------------------------------------------------
    protected bool IsInit = false;

    //------------------------------------------------------------------------
    [Browsable(false)]
    protected bool IsEnabledForSave
    {
      // The raw stored flag, without the IsPermanent and IsVisible terms of IsEnabled, so Save and
      // Load round-trip exactly what was set.
      get { return Get<bool>(IsEnabledStr); }
      set { Set(IsEnabledStr, value); }
    }

    //------------------------------------------------------------------------
    public bool IsEnabled
    {
      // A permanent stage counts as enabled whatever its stored flag, but a hidden stage never
      // does; e.g. permanent, stored false, visible true gives true.
      get { return (IsPermanent || Get<bool>(IsEnabledStr)) && IsVisible; }
      // HaveError returns false for a disabled stage, so its value may change here too.
      set { Set(IsEnabledStr, value); OnPropertyChanged(HaveErrorStr); }
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public bool IsVisible
    {
      get { return Get<bool>(IsVisibleStr); }
      // Both IsEnabled and HaveError read IsVisible, so their listeners are told as well.
      set { Set(IsVisibleStr, value); OnPropertyChanged(IsEnabledStr); OnPropertyChanged(HaveErrorStr); }
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public List<BaseParameter> Parameters { get; private set; }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public int Order { get; set; }

    //------------------------------------------------------------------------
    protected Parameter<double> CreateParameter(string name, double defValue, double min = double.NegativeInfinity, double max = double.PositiveInfinity)
    {
      // Range checking is on; with the infinite defaults, clamping never changes a value.
      var res = new Parameter<double>(defValue, min, max) { Name = name };
      AddParameter(res);
      return res;
    }

    //------------------------------------------------------------------------
    public override string ToString()
    {
      return ParametersToString();
    }

    //------------------------------------------------------------------------
    protected string ParametersToString()
    {
      // A disabled or hidden stage contributes nothing to the text.
      if (!IsEnabled)
        return string.Empty;
      var res = new StringBuilder();
      // Stages with special parameters leave out the name header line.
      if (!IsSpecialParams)
        res.AppendLine(" " + Name);
      foreach (var param in Parameters)
      {
        if (!param.IsVisible)
          continue;
        // Enums and bools use their own text conversions; everything else is formatted with the
        // invariant culture, so 0.5 becomes "\tName: '0.5'" whatever the UI culture.
        var value = param.GetValue();
        res.AppendLine(string.Format("\t{0}: '{1}'"
            , param.Name
            , (value is Enum) ? ((Enum)value).ConvertToString()
            : (value is bool) ? ((bool)value).BoolToString() : string.Format(CultureInfo.InvariantCulture, "{0}", value)));
      }
      return ASStatic.ToString(res);
    }

    //------------------------------------------------------------------------
    protected void ToStringEnum(StringBuilder sb, string text, BaseParameter param)
    {
      // text is a format string with {0}; the parameter's value must be an Enum, or the cast
      // throws.
      if (!param.IsVisible)
        return;
      sb.AppendLine(string.Format(text, ((Enum)param.GetValue()).ConvertToString()));
    }

    //------------------------------------------------------------------------
    protected void ToStringBool(StringBuilder sb, string text, BaseParameter param)
    {
      if (!param.IsVisible)
        return;
      sb.AppendLine(string.Format(text, ((bool)param.GetValue()).BoolToString()));
    }
      
    //------------------------------------------------------------------------
    protected void ToString(StringBuilder sb, string text, BaseParameter param)
    {
      if (!param.IsVisible)
        return;
      sb.AppendLine(string.Format(text, param.GetValue()));
    }

    //------------------------------------------------------------------------
    protected Parameter<double> CreateParameter(string name, double defValue, double[] values)
    {
      // No bounds are given, so this parameter is not range checked; the allowed values are only
      // stored in Values.
      var res = new Parameter<double>(defValue) { Name = name };
      res.Values = values;
      AddParameter(res);
      return res;
    }

    //------------------------------------------------------------------------
    protected Parameter<int> CreateNewParameter(string name, int defValue, int min = int.MinValue, int max = int.MaxValue)
    {
      // New parameters are read by Load only when present, so streams written before they existed
      // still load.
      var res = CreateParameter(name, defValue, min, max);
      res.IsNewParameter = true;
      return res;
    }

    //------------------------------------------------------------------------
    protected Parameter<int> CreateParameter(string name, int defValue, int min = int.MinValue, int max = int.MaxValue)
    {
      var res = new Parameter<int>(defValue, min, max) { Name = name };
      AddParameter(res);
      return res;
    }

    //------------------------------------------------------------------------
    protected Parameter<bool> CreateParameter(string name, bool defValue)
    {
      var res = new Parameter<bool>(defValue) { Name = name };
      AddParameter(res);
      return res;
    }

    //------------------------------------------------------------------------
    protected Parameter<T> CreateParameter<T>(string name, T defValue) where T : System.IComparable
    {
      // The Parameter constructor throws for any T that is not an enum, bool, int or double.
      var res = new Parameter<T>(defValue) { Name = name };
      AddParameter(res);
      return res;
    }

    //------------------------------------------------------------------------
    void AddParameter(BaseParameter parameter)
    {
      // The new parameter may already be in error, so the cached HaveError result is marked stale.
      Parameters.Add(parameter);
      _needApdateError = true;
      // Removing before adding keeps exactly one handler attached, even if the same parameter
      // object is added again.
      parameter.PropertyChanged -= ParameterPropertyChanged;
      parameter.PropertyChanged += ParameterPropertyChanged;
    }

    //------------------------------------------------------------------------
    void ParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only error changes matter here; value changes reach the stage through the InErrorState
      // notification that every Value set raises.
      if (e.PropertyName == "InErrorState")
      {
        _needApdateError = true;
        OnPropertyChanged(HaveErrorStr);
      }
    }

    //------------------------------------------------------------------------
    public bool HaveError
    {
      get
      {
        // IsEnabled already includes IsVisible. A disabled stage answers false without touching
        // the cache, so the cache stays stale until it is next read while enabled.
        if (!IsVisible || !IsEnabled)
          return false;
        if (_needApdateError)
        {
          // One parameter in error is enough; an empty list gives false.
          _haveError = Parameters.Any(a => a.InErrorState);
          _needApdateError = false;
        }
        return _haveError;
      }
    }

    //------------------------------------------------------------------------
    protected void Init(string name, bool isPermanent, [Localizable(false)]string guid = null)
    {
      // IsInit is set first, so change callbacks in derived classes may run their hooks from here
      // on.
      IsInit = true;
      Name = name;
      IsPermanent = isPermanent;
      IsEnabled = true;
      IsVisible = true;
      // Parameters is null until this line, so CreateParameter before Init throws. A second Init
      // replaces the list, and parameters created earlier drop out of Save and Load.
      Parameters = new List<BaseParameter>();
      // An empty guid leaves Guid unset, so it falls back to Name.
      if (!string.IsNullOrEmpty(guid))
        Guid = guid;
    }

    /// <summary>
    /// A stage that may be removed from the method (the washings of Welnovel.Panel.Periphery.AS2M).
    /// </summary>
    protected void Init(string name)
    {
      Init(name, false);
    }

    //------------------------------------------------------------------------
    protected void SetIndex(BaseParameter parameter, int index)
    {
      // Unknown parameters are ignored. The index counts positions after removal; a value above
      // the remaining count throws ArgumentOutOfRangeException. Because Save and Load follow list
      // order, moving a parameter changes the stream layout.
      if (!Parameters.Contains(parameter))
        return;
      Parameters.Remove(parameter);
      Parameters.Insert(index, parameter);
    }

    //------------------------------------------------------------------------
    public virtual void Compile(IASCompiler compiler, int startChannel)
    {
    }

    //------------------------------------------------------------------------
    public virtual bool Load(Stream stream)
    {
      // Remembered so a failed load leaves the stream where it started.
      var position = stream.Position;
      // Values are about to be replaced, so the cached error state is recomputed on next read.
      _needApdateError = true;
      try
      {
        // A different Guid means the data at this position belongs to another stage: rewind and
        // return false.
        if (stream.ReadString() == Guid)
        {
          bool resOk = true;
          IsEnabledForSave = stream.ReadBool();
          foreach (var param in Parameters)
          {
            // Whether or not a value is found, loading goes on; a missing new parameter keeps its
            // current value.
            if (param.IsNewParameter)
            {
              TryReadNewValue(stream, param);
              continue;
            }
            // A type byte that differs from the parameter's own type ends the load as failed.
            ParameterType type = (ParameterType)stream.ReadByte();
            if (type != param.Type)
            {
              resOk = false;
              break;
            }

            switch (type)
            {
              case ParameterType.Enum:
                // SetValue stores the value without running Validate or clamping to Min and Max,
                // so a loaded value can be out of range and show as an error.
                param.SetValue(stream.ReadEnum());
                break;
              case ParameterType.Bool:
                param.SetValue(stream.ReadBool());
                break;
              case ParameterType.Int:
                param.SetValue(stream.ReadInt());
                break;
              case ParameterType.Double:
                param.SetValue(stream.ReadDouble());
                break;
              // Enum, Bool, Int and Double are the only types handled; any other type ends the
              // load as failed.
              default:
                resOk = false;
                break;
            }
            if (!resOk)
              break;
          }
          if (resOk)
            return true;
        }
      }
      catch (System.Exception)
      {
      }
      // The stream is rewound, but parameters read before the failure keep their loaded values.
      stream.Position = position;
      return false;
    }

    //------------------------------------------------------------------------
    private static bool TryReadNewValue(Stream stream, BaseParameter param)
    {
      // On any failure the stream goes back here, so the next parameter reads the same bytes.
      var position = stream.Position;
      try
      {
        // At end of stream nothing is read. A type byte that does not match is put back by the
        // rewind and read again for the following parameter.
        if (position < stream.Length && (ParameterType)stream.ReadByte() == param.Type)
        {
          switch (param.Type)
          {
            case ParameterType.Enum:
              param.SetValue(stream.ReadEnum());
              return true;
            case ParameterType.Bool:
              param.SetValue(stream.ReadBool());
              return true;
            case ParameterType.Int:
              param.SetValue(stream.ReadInt());
              return true;
            case ParameterType.Double:
              param.SetValue(stream.ReadDouble());
              return true;
          }
        }
      }
      catch (System.Exception)
      {
      }
      stream.Position = position;
      return false;
    }

    //------------------------------------------------------------------------
    [Localizable(false)]
    public virtual bool Save(Stream stream)
    {
      try
      {
        // Layout: Guid string, enabled flag, then per parameter one type byte followed by its
        // value, in list order.
        stream.WriteString(Guid);
        stream.WriteBool(IsEnabledForSave);
        // Save writes every parameter, new ones included; Load reads a new one only where its type
        // byte stands, so streams written before it existed still load.
        foreach (var param in Parameters)
        {
          stream.WriteByte((byte)param.Type);
          switch (param.Type)
          {
            case ParameterType.Enum:
              stream.WriteEnum(param.GetValue());
              break;
            case ParameterType.Bool:
              stream.WriteBool((bool)param.GetValue());
              break;
            case ParameterType.Int:
              stream.WriteInt((int)param.GetValue());
              break;
            case ParameterType.Double:
              stream.WriteDouble((double)param.GetValue());
              break;
            default:
              // The exception is caught below and turns into false; bytes written before it stay
              // in the stream.
              throw new System.Exception("Неизвестный тип [" + param.Type + "]");
          }
        }
      }
      catch (System.Exception)
      {
        return false;
      }
      return true;
    }
  }
}
