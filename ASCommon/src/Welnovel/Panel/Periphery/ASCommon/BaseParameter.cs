/*
 * Abstract base for a single stage parameter. Order, Name, visibility, enabled state, foreground
 * brush and hint are kept in the property dictionary of BasePropertyChanged and raise change
 * notifications when set. The value itself is reached through the abstract GetValue and SetValue,
 * also exposed as IParameter.ObjectValue. The Id comes from _id, which subclasses fill in
 * (Parameter.SetId).
 */
using System.ComponentModel;
using System.Windows.Media;
using Welnovel.Common.CadrWrapper;

namespace Welnovel.Panel.Periphery.ASCommon
{
  public abstract class BaseParameter : BasePropertyChanged, IParameter
  {
    private const string OrderStr = "Order";
    private const string NameStr = "Name";
    private const string IsVisibleStr = "IsVisible";
    private const string IsEnabledStr = "IsEnabled";
    public const string ForegroundStr = "Foreground";
    public const string HintStr = "Hint";
    /// <summary>
    /// Public so owners can match it against PropertyChangedEventArgs.PropertyName, as ASStage does
    /// with the literal "InErrorState".
    /// </summary>
    public const string InErrorStateStr = "InErrorState";

    /// <summary>
    /// Stays 0 until a subclass assigns it.
    /// </summary>
    protected int _id;
    #region IParameter
    int IParameter.Id
    {
      get { return _id; }
    }

    [Browsable(false)]
    object IParameter.ObjectValue
    {
      // Routes through the abstract accessors, so IParameter callers get the same behavior as
      // direct GetValue and SetValue calls.
      get { return GetValue(); }
      set { SetValue(value); }
    }
    #endregion

    //------------------------------------------------------------------------
    public abstract object GetValue();

    //------------------------------------------------------------------------
    public abstract void SetValue(object value);

    //------------------------------------------------------------------------
    [Browsable(false)]
    public int Order
    {
      get { return Get<int>(OrderStr); }
      set { Set(OrderStr, value); }
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public bool IsNewParameter { get; set; }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public string Name
    {
      get { return Get<string>(NameStr); }
      set { Set(NameStr, value); }
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public bool IsVisible
    {
      get { return Get<bool>(IsVisibleStr); }
      // InErrorState in Parameter is false for a hidden parameter, so hiding or showing can change
      // it; ASStage hears this and refreshes HaveError.
      set { Set(IsVisibleStr, value); OnPropertyChanged(InErrorStateStr); }
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public bool IsEnabled
    {
      get { return Get<bool>(IsEnabledStr); }
      set { Set(IsEnabledStr, value); }
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public Brush Foreground
    {
      get { return Get<Brush>(ForegroundStr); }
      set { Set(ForegroundStr, value); }
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public string Hint
    {
      get { return Get<string>(HintStr); }
      set { Set(HintStr, value); }
    }
      
    //------------------------------------------------------------------------
    [Browsable(false)]
    public abstract ParameterType Type { get; set; }
      
    //------------------------------------------------------------------------
    [Browsable(false)]
    public abstract bool InErrorState { get; set; }

    //------------------------------------------------------------------------
    protected BaseParameter()
    {
      // Without these defaults the dictionary would return false for both, and every new parameter
      // would be hidden from text output and from error checks.
      IsVisible = true;
      IsEnabled = true;
    }
  }
}
