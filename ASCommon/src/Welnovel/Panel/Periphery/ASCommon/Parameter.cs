/*
 * A typed stage parameter with optional bounds and validation. Assigning Value runs the Validate
 * function if one is set, clamps to Min and Max when NeedRangeCheck is on, stores the result and
 * raises Value, ValueInRange and InErrorState. Min and Max are dependency properties; when either
 * changes, they are copied to dictionary-backed mirrors and the current value is validated again.
 * The ParameterType is fixed at construction from T. SetValue, which ASStage.Load uses, stores a
 * value without validation or clamping.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Welnovel.Panel.Periphery.ASCommon
{
  public class Parameter<T> : BaseParameter where T: IComparable
  {
    bool _reverseOrder = false;
    [Browsable(false)]
    public bool ReverseOrder
    {
      get { return _reverseOrder; }
      set { _reverseOrder = value; OnPropertyChanged("ReverseOrder"); }
    }
    
    /// <summary>
    /// Off at construction time, so the constructors' first Value assignment is never clamped.
    /// </summary>
    bool _needRangeCheck = false;
    [Browsable(false)]
    public bool NeedRangeCheck
    {
      get { return _needRangeCheck; }
      set
      {
        _needRangeCheck = value;
        // Reassigning Value to itself clamps it at once; e.g. Min 0, Max 10, a stored 15 becomes
        // 10.
        if (value)
          Value = Value;
        else
        {
          OnPropertyChanged(ValueInRangeStr);
          OnPropertyChanged(InErrorStateStr);
        }
      }
    }

    /// <summary>
    /// Runs on every Value assignment and after each Min or Max change, but not in SetValue.
    /// </summary>
    public Func<T, T> Validate;

    public const string ValueStr = "Value";
    const string MinStr = "Min";
    const string MaxStr = "Max";
    const string ValueInRangeStr = "ValueInRange";
    public T Value
    {
      get { return Get<T>(ValueStr); }
      set
      {
        T val = value;
        if (Validate != null)
          val = Validate(val);
        // Clamping comes after Validate; with Min 1 and Max 5, a Validate result of 7 is stored as
        // 5.
        Set(ValueStr, NeedRangeCheck ? MakeInRange(val) : val);
        // For enum parameters the change notification is queued on ASStatic.Dispatcher and raised
        // later, while ValueInRange and InErrorState are raised at once.
        if (Type == ParameterType.Enum)
          ASStatic.Dispatcher.BeginInvoke(new Action(()=> OnPropertyChanged(ValueStr)));
        else
          OnPropertyChanged(ValueStr);
        OnPropertyChanged(ValueInRangeStr);
        OnPropertyChanged(InErrorStateStr);
      }
    }

    [Localizable(false)]
    public static readonly DependencyProperty MinProperty = DependencyProperty.Register
    (
      "Min", typeof(T), typeof(Parameter<T>),
      new PropertyMetadata(default(T), PropChanged)
    );

    //------------------------------------------------------------------------
    [Localizable(false)]
    public static readonly DependencyProperty MaxProperty = DependencyProperty.Register
    (
      "Max", typeof(T), typeof(Parameter<T>),
      new PropertyMetadata(default(T), PropChanged)
    );

    //------------------------------------------------------------------------
    static void PropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // The callback is shared by every closed Parameter<T>; anything of another type is ignored.
      var p = d as Parameter<T>;
      if (p == null)
        return;

      // The mirrors are dictionary-backed, so they can be read where the dependency properties
      // cannot, since DependencyObject.GetValue must run on its own thread.
      p.MinThreadSafe = p.Min;
      p.MaxThreadSafe = p.Max;
      // Re-runs Validate on the stored value without clamping; it does nothing while no Validate
      // function is set, as during construction.
      p.DescreteValue();
      p.RaiseAllProperties();
    }

    //------------------------------------------------------------------------
    void DescreteValue()
    {
      if (Validate != null)
        Set(ValueStr, Validate(Value));
    }
      
    //------------------------------------------------------------------------
    [Browsable(false)]
    public T Min
    {
      get { return (T)GetValue(MinProperty); }
      set { SetValue(MinProperty, value); }
    }
      
    //------------------------------------------------------------------------
    public const string MinThreadSafeStr = "MinThreadSafe";
    [Browsable(false)]
    public T MinThreadSafe
    {
      get { return Get<T>(MinThreadSafeStr); }
      private set { Set(MinThreadSafeStr, value); }
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public T Max
    {
      get { return (T)GetValue(MaxProperty); }
      set { SetValue(MaxProperty, value); }
    }

    //------------------------------------------------------------------------
    public const string MaxThreadSafeStr = "MaxThreadSafe";
    [Browsable(false)]
    public T MaxThreadSafe
    {
      get { return Get<T>(MaxThreadSafeStr); }
      private set { Set(MaxThreadSafeStr, value); }
    }
      
    //------------------------------------------------------------------------
    [Browsable(false)]
    public T[] Values { get; set; }

    //------------------------------------------------------------------------
    void RaiseAllProperties()
    {
      OnPropertyChanged(MinStr);
      OnPropertyChanged(MaxStr);
      OnPropertyChanged(ValueInRangeStr);
      OnPropertyChanged(InErrorStateStr);
    }

    //------------------------------------------------------------------------
    public Parameter(T value, T min, T max)
    {
      // Bounds are set before the value; the value is stored unclamped and then clamped by
      // NeedRangeCheck = true, so Parameter<int>(15, 0, 10) ends with Value 10.
      Min = min;
      Max = max;
      Value = value;
      NeedRangeCheck = true;
      Init();
    }

    //------------------------------------------------------------------------
    public Parameter(T value)
    {
      // Without bounds, Min and Max keep default(T) and range checking stays off.
      Value = value;
      NeedRangeCheck = false;
      Init();
    }

    //------------------------------------------------------------------------
    [Localizable(false)]
    void Init()
    {
      // The enum test uses the stored value, the other tests use T itself; any other type throws.
      if (Value is Enum)
        Type = ParameterType.Enum;
      else if (typeof(T) == typeof(bool))
        Type = ParameterType.Bool;
      else if (typeof(T) == typeof(int))
        Type = ParameterType.Int;
      else if (typeof(T) == typeof(double))
        Type = ParameterType.Double;
      else
        throw new Exception("Неизвестный тип параметра [" + typeof(T) + "]");
    }

    //------------------------------------------------------------------------
    public override object GetValue()
    {
      return Value;
    }

    //------------------------------------------------------------------------
    T MakeInRange(T value)
    {
      // Min is tested before Max, so if Min is above Max a value below Min comes back as Min.
      if (value.CompareTo(Min) < 0)
        return Min;
      if (value.CompareTo(Max) > 0)
        return Max;
      return value;
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public bool ValueInRange
    {
      get
      {
        // With checking on, Value assignments keep the value in range, but SetValue can store one
        // outside it, which makes this false.
        if (!NeedRangeCheck) 
          return true;
        if (Value.CompareTo(Min) >= 0 && Value.CompareTo(Max) <= 0)
          return true;
        return false;
      }
    }
      
    //------------------------------------------------------------------------
    bool _inErrorState = false;
    [Browsable(false)]
    public override bool InErrorState
    {
      // A hidden parameter is never in error, whatever its flag or range.
      get { return (_inErrorState || !ValueInRange) && IsVisible ; }
      set { _inErrorState = value; OnPropertyChanged(InErrorStateStr); }
    }

    //------------------------------------------------------------------------
    public override void SetValue(object value)
    {
      // The cast throws InvalidCastException if the boxed type is not exactly T. The notification
      // is raised at once, for enums too.
      Set(ValueStr, (T)value);
      OnPropertyChanged(ValueInRangeStr);
      OnPropertyChanged(InErrorStateStr);
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public override ParameterType Type { get; set; }

    //------------------------------------------------------------------------
    public Parameter<T> SetId(Enum id)
    {
      // Unboxing to int works only for enums whose underlying type is int; others throw
      // InvalidCastException. Returns this so calls can be chained after CreateParameter.
      _id = (int)(object)id;
      return this;
    }
  }
}
