/*
 * Extends a stage with three WPF dependency properties, ASType, IsSpecialEdition2M and
 * SyringeMaxVolume, which the constructor binds to configuration keys, and with a plain
 * InjectionCount property. Each property's change handler calls an empty virtual hook for derived
 * stages to override. A hook runs only once IsInit is true, that is after ASStage.Init, so values
 * that arrive during construction reach no hook and are only visible by reading the property.
 */
using System.ComponentModel;
using System.Windows;

namespace Welnovel.Panel.Periphery.ASCommon
{
  public abstract class ASStageEx : ASStage
  {
    [Localizable(false)]
    public static readonly DependencyProperty ASTypeProperty = DependencyProperty.Register
    (
      "ASType", typeof(ASType), typeof(ASStage),
      new PropertyMetadata(ASType.Undefined, ASTypeChanged)
    );

    //------------------------------------------------------------------------
    static void ASTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Config bindings from the constructor can fire this before Init; the hook is skipped until
      // the stage is set up.
      var stg = (ASStageEx)d;
      if (stg.IsInit)
        stg.ASTypeChanged();
    }

    //------------------------------------------------------------------------
    [Localizable(false)]
    public static readonly DependencyProperty IsSpecialEdition2MProperty = DependencyProperty.Register
    (
      "IsSpecialEdition2M", typeof(bool), typeof(ASStageEx),
      new PropertyMetadata(false, IsSpecialEditionChanged)
    );
      
    //------------------------------------------------------------------------
    static void IsSpecialEditionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var stg = (ASStageEx)d;
      // A plain copy of the flag that can be read without going through the dependency property;
      // it follows every change, also one that arrives before Init.
      stg.IsSpecialEdition2MNoGui = (bool)e.NewValue;
      if (stg.IsInit)
      {
        stg.IsSpecialEditionChanged();
      }
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public bool IsSpecialEdition2M
    {
      // Being a dependency property, this is read through GetValue and so from the object's own
      // thread; IsSpecialEdition2MNoGui holds the same flag as a plain property.
      get { return (bool)GetValue(IsSpecialEdition2MProperty); }
      set { SetValue(IsSpecialEdition2MProperty, value); }
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public bool IsSpecialEdition2MNoGui { get; set; }

    //------------------------------------------------------------------------
    protected virtual void ASTypeChanged()
    {
    }

    //------------------------------------------------------------------------
    protected virtual void IsSpecialEditionChanged()
    {
    }

    //------------------------------------------------------------------------
    [Browsable(false)]
    public ASType ASType
    {
      // Starts as ASType.Undefined until the configuration binding or a caller sets it.
      get { return (ASType)GetValue(ASTypeProperty); }
      set { SetValue(ASTypeProperty, value); }
    }

    //------------------------------------------------------------------------
    [Localizable(false)]
    public static readonly DependencyProperty SyringeMaxVolumeProperty = DependencyProperty.Register
    (
      "SyringeMaxVolume", typeof(double), typeof(ASStage),
      new PropertyMetadata(0.0, SyringeMaxVolumeChanged)
    );

    //------------------------------------------------------------------------
    static void SyringeMaxVolumeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // As with ASType, a change before Init reaches no hook.
      var stg = (ASStageEx)d;
      if (stg.IsInit)
        stg.SyringeMaxVolumeChanged();
    }

    /// <summary>
    /// Derived stages override this to react to a new SyringeMaxVolume after Init.
    /// </summary>
    protected virtual void SyringeMaxVolumeChanged()
    { }

    [Browsable(false)]
    public double SyringeMaxVolume
    {
      // Defaults to 0.0 until the "Syringe.MaxVolume" configuration binding supplies a value.
      get { return (double)GetValue(SyringeMaxVolumeProperty); }
      set { SetValue(SyringeMaxVolumeProperty, value); }
    }

    /// <summary>
    /// A plain field, not bound to configuration and raising no PropertyChanged.
    /// </summary>
    int _injectionCount = 0;

    protected virtual void InjectionCountChanged()
    { }

    [Browsable(false)]
    public int InjectionCount
    {
      get { return _injectionCount; }
      set
      {
        // The hook runs on every assignment after Init, even when the count is unchanged.
        _injectionCount = value;
        if (IsInit)
          InjectionCountChanged();
      }
    }

    //------------------------------------------------------------------------
    protected ASStageEx()
    {
      // Binds these properties to configuration keys. The callbacks above pass no change that
      // arrives before Init on to their hooks.
      ASStatic.AddConfigBinding("IsSpecialEdition2M", this, IsSpecialEdition2MProperty);
      ASStatic.AddConfigBinding("ASType", this, ASTypeProperty);
      ASStatic.AddConfigBinding("Syringe.MaxVolume", this, SyringeMaxVolumeProperty);
    }
  }
}
