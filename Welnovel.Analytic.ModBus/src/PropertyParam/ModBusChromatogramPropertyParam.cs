/*
 * Exposes one chromatogram property as a ModBus parameter. ValuePath names a property inside a
 * ChromatogramWrapper tree. Assigning ChromatogramWrapper (subject to SamplingPlaceFilter) or
 * ValuePath clears PropertyWrapper, and its setter then resolves the property again through the
 * wrapper's path indexer. Value reads and writes go through that PropertyWrapper, and Serialize
 * moves the value through a StreamWrapper in the register format chosen by ValueType, whose
 * register count Length reports. The parameter also listens to the property owner's change events
 * and re-raises them as a Value change.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers;
using Welnovel.Chromatogram.Model;
using Welnovel.ModBus.Slave;
using Welnovel.ModBus.Slave.Helpers;
using Welnovel.Converter.Logger;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam
{
  public class ModBusChromatogramPropertyParam : ModBusParam
  {
    // ReSharper disable once InconsistentNaming
    public string SamplingPlaceFilterPropertyName = "SamplingPlaceFilter";
    /// <summary>
    /// Character limit passed to AsString; Length reserves 15 registers for strings, half of this
    /// figure.
    /// </summary>
    private const int MaxStringLength = 30;
    private AnalyticParamValueType _valueType;
    private string _valuePath;
    private string _samplingPlaceFilter;
    private PropertyWrapper _visualPropertyWrapper;
    /// <summary>
    /// _chromatogramWrapper holds only chromatograms that pass SamplingPlaceFilter, while
    /// _visualChromatogramWrapper takes every assigned one.
    /// </summary>
    private ChromatogramWrapper _chromatogramWrapper;
    private ChromatogramWrapper _visualChromatogramWrapper;
    private PropertyWrapper _propertyWrapper;

    /// <summary>
    /// Number of 16-bit ModBus registers the value occupies: 32-bit types take 2, 64-bit doubles
    /// take 4, and DateTime takes 6, one for each field Serialize writes (year, month, day, hour,
    /// minute, second).
    /// </summary>
    public override ushort Length
    {
      get
      {
        switch (ValueType)
        {
          case AnalyticParamValueType.Short:
          case AnalyticParamValueType.UShort:
          case AnalyticParamValueType.Bool:
            return 1;

          case AnalyticParamValueType.Float:
          case AnalyticParamValueType.FloatInverse:
            return 2;

          case AnalyticParamValueType.Double:
          case AnalyticParamValueType.DoubleInverse:
            return 4;

          case AnalyticParamValueType.Int:
          case AnalyticParamValueType.UInt:
            return 2;

          case AnalyticParamValueType.String:
            return 15;

          case AnalyticParamValueType.DateTime:
            return 3 * 2;

          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    /// <summary>
    /// Taken from the bound property's dotted visual path; null while no property is resolved.
    /// </summary>
    public override string Description => PropertyWrapper?.FullVisualName;

    public override string ParamTypeStr => $"{ValueType}";

    /// <summary>
    /// Each case hands the StreamWrapper a getter that converts the current value into the register
    /// type and a setter that stores a decoded value back into Value. Returns 51 when the value
    /// cannot be sent in the chosen format, and 0 otherwise, including when an exception is caught
    /// and logged.
    /// </summary>
    public override Byte Serialize(StreamWrapper wrapper)
    {
      try
      {
        // DateTime values become OLE Automation day counts, so numeric formats receive a number
        // and the DateTime case can rebuild the date with FromOADate; for example 2.5 stands for
        // 1900-01-01 12:00.
        var val = Value is DateTime ? ((DateTime)Value).ToOADate() : Value;

        // Text can only go out through the String or DateTime format; any numeric format refuses
        // it here instead of letting Convert fail.
        if (val is string && ValueType != AnalyticParamValueType.String && ValueType != AnalyticParamValueType.DateTime)
        {
          // Значение надо отправить в виде строки
          return 51;
        }

        switch (ValueType)
        {
          case AnalyticParamValueType.Short:
            wrapper.AsInt16(() => (short)Convert.ToInt32(val),
              s =>
              {
                Value = s;
              });
            break;

          case AnalyticParamValueType.UShort:
            wrapper.AsUInt16(() => (UInt16)Convert.ToInt32(val, new Provider()),
              s =>
              {
                Value = s;
              });
            break;

          case AnalyticParamValueType.Float:
            wrapper.AsSingle(() => Convert.ToSingle(val),
              f =>
              {
                Value = f;
              }, false);
            break;

          case AnalyticParamValueType.FloatInverse:
            wrapper.AsSingle(() => Convert.ToSingle(val),
              f =>
              {
                Value = f;
              }, true);
            break;

          case AnalyticParamValueType.Double:
            wrapper.AsDouble(() => Convert.ToDouble(val),
              d =>
              {
                Value = d;
              }, false);
            break;

          case AnalyticParamValueType.DoubleInverse:
            wrapper.AsDouble(() => Convert.ToDouble(val),
              d =>
              {
                Value = d;
              }, true);
            break;

          case AnalyticParamValueType.Int:
            wrapper.AsInt32(() => Convert.ToInt32(val),
              (vi) =>
              {
                Value = vi;
              });
            break;

          case AnalyticParamValueType.UInt:
            wrapper.AsUInt32(() => (UInt32)Convert.ToInt32(val),
              (vi) =>
              {
                Value = vi;
              });
            break;

          case AnalyticParamValueType.String:
            // The getter reads Value rather than val, so any non-string value yields null here.
            wrapper.AsString(() => Value as string,
              (vi) =>
              {
                Value = vi;
              },
              MaxStringLength);
            break;

          case AnalyticParamValueType.DateTime:
            // Дата может быть переданной, как строка в формате, который распознается в .NET и
            // как Double, как рассчитывает Excel (количество дней до указанной даты).

            var date = new DateTime();

            if (val is string)
            {
              // An unparseable string is refused with 51 before anything is written.
              if (!DateTime.TryParse(val as string, out date))
              {
                return 51;
              }
            }
            else
            {
              var valAsD = Convert.ToDouble(val);
              date = DateTime.FromOADate(valAsD);
            }

            // Six registers are written in this order; the setters are empty, so incoming date
            // registers do not change Value.
            wrapper.AsUInt16(() => (ushort)date.Year, n => { });
            wrapper.AsUInt16(() => (ushort)date.Month, n => { });
            wrapper.AsUInt16(() => (ushort)date.Day, n => { });
            wrapper.AsUInt16(() => (ushort) date.Hour, n => { });
            wrapper.AsUInt16(() => (ushort) date.Minute, n => { });
            wrapper.AsUInt16(() => (ushort) date.Second, n => { });
            break;

          case AnalyticParamValueType.Bool:
            // Convert.ToInt32 maps true to 1 and false to 0 on the way out; on the way in any
            // nonzero register becomes true.
            wrapper.AsUInt16(() => (ushort)Convert.ToInt32(val), s => { Value = s != 0; });
            break;

          default:
            throw new ArgumentOutOfRangeException();
        }

        EventsLogger.Info(this, "Serializing {0} Type={2} Value={1}", ValuePath, val, ValueType);
      }
      catch (Exception e)
      {
        // Conversion or stream failures are logged and swallowed, and the method still falls
        // through to return 0.
        EventsLogger.Error(this, e, "{25690381-BC82-44C6-B94F-96BC472C7C97}");
      }

      return 0;
    }

    public override string Name => ToString();

    [XmlIgnore]
    public object Value
    {
      // Reads the current value through the bound property on each access; null when no property
      // is resolved.
      get { return PropertyWrapper?.Value; }
      // A null value or an unresolved property is ignored without raising a change.
      set
      {
        if (value == null)
        {
          return;
        }

        var wrapper = PropertyWrapper;
        if (wrapper == null)
        {
          return;
        }

        wrapper.Value = value;


        RaisePropertyChanged("Value");
      }
    }

    public AnalyticParamValueType ValueType
    {
      get { return _valueType; }
      set
      {
        // Value and Length are passed as dependent names, since Length is computed from ValueType.
        SetProperty(ref _valueType, value, "ValueType", new[] { "Value", "Length" });
      }
    }

    public string ValuePath
    {
      get { return _valuePath; }
      // Assigning null to the wrapper properties makes their setters look up the new path again in
      // the current chromatogram wrappers.
      set
      {
        SetProperty(ref _valuePath, value, "ValuePath");
        PropertyWrapper = null;
        VisualPropertyWrapper = null;
      }
    }

    public string SamplingPlaceFilter
    {
      get { return _samplingPlaceFilter; }
      set { SetProperty(ref _samplingPlaceFilter, value, SamplingPlaceFilterPropertyName); }
    }

    [XmlIgnore]
    public PropertyWrapper PropertyWrapper
    {
      get { return _propertyWrapper; }
      // A null assignment means resolve: the wrapper is looked up by ValuePath in
      // ChromatogramWrapper. The old owner's PropertyChanged handler is removed before the field
      // changes and the new one is added after, so only the current owner is listened to.
      private set
      {
        if (value == null)
        {
          value = ChromatogramWrapper == null ? null : ChromatogramWrapper[ValuePath];
        }

        SubscribePropertyChanged(_propertyWrapper, changed => changed.PropertyChanged -= SourcePropertyChanged);
        SetProperty(ref _propertyWrapper, value, "PropertyWrapper", new[]{"Value"});
        SubscribePropertyChanged(_propertyWrapper, changed => changed.PropertyChanged += SourcePropertyChanged);
      }
    }

    [XmlIgnore]
    public PropertyWrapper VisualPropertyWrapper
    {
      get { return _visualPropertyWrapper; }
      // Resolves the same way as PropertyWrapper, but against VisualChromatogramWrapper and with
      // no change subscription.
      private set
      {
        if (value == null)
        {
          value = VisualChromatogramWrapper == null ? null : VisualChromatogramWrapper[ValuePath];
        }

        SetProperty(ref _visualPropertyWrapper, value, "VisualPropertyWrapper", new[] { "Value" });
      }
    }

    [XmlIgnore]
    public ChromatogramWrapper ChromatogramWrapper
    {
      get { return _chromatogramWrapper; }
      // The visual wrapper always follows the assigned value. When SamplingPlaceFilter is set and
      // the sample's sampling place differs (compared case-insensitively), the method returns
      // early, so the previously accepted chromatogram stays bound; with filter "Line1" a
      // chromatogram from "LINE1" is taken and one from "Line2" is not. A null value skips the
      // filter and clears the binding.
      set
      {
        VisualChromatogramWrapper = value;

        if (value != null)
        {
          if (!string.IsNullOrEmpty(SamplingPlaceFilter))
          {
            if (!string.Equals(value.Chromatogram.Sample.SamplingPlace, SamplingPlaceFilter, StringComparison.InvariantCultureIgnoreCase))
            {
              return;
            }
          }
        }

        SetProperty(ref _chromatogramWrapper, value, "ChromatogramWrapper");
        PropertyWrapper = null;
      }
    }

    [XmlIgnore]
    public ChromatogramWrapper VisualChromatogramWrapper
    {
      get { return _visualChromatogramWrapper; }
      set
      {
        SetProperty(ref _visualChromatogramWrapper, value, "VisualChromatogramWrapper");
        VisualPropertyWrapper = null;
      }
    }

    /// <summary>
    /// Owner events for other properties are ignored; only a change of the bound property is
    /// re-raised as Value.
    /// </summary>
    private void SourcePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName != PropertyWrapper.Name)
      {
        return;
      }

      RaisePropertyChanged("Value");
    }

    /// <summary>
    /// Applies the subscribe or unsubscribe action to the wrapper's owner, and does nothing when
    /// there is no wrapper or the owner does not implement INotifyPropertyChanged.
    /// </summary>
    private void SubscribePropertyChanged(PropertyWrapper propertyWrapper, Action<INotifyPropertyChanged> subscribe)
    {
      if (propertyWrapper == null)
      {
        return;
      }

      var changed = propertyWrapper.Owner as INotifyPropertyChanged;
      if (changed == null)
      {
        return;
      }

      subscribe(changed);
    }

    public override string ToString()
    {
      return "Свойство хроматограммы";
    }
  }

  /// <summary>
  /// Format provider passed to Convert in the UShort case; GetFormat answers every request with a
  /// boxed 0.
  /// </summary>
  class Provider : IFormatProvider
  {
    public object GetFormat(Type formatType)
    {
      return 0;
    }
  }
}
