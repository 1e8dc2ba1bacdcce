/*
 * Holds a device configuration of vial and evaporator counts, needle depths, type, edition flag
 * and syringe, and raises PropertyChanged using the name constants below. Setting ASType is the
 * main path. It copies a type-specific set of constants into the shared ASStatic.PP3 to PP7 and
 * resets counts through their own setters, so listeners see each change. SetSubNumber maps a raw
 * integer onto ASType. The PP3 value copied here is later read by ASSyringe.VolumeToSteps, so the
 * configured type changes how volumes are converted into steps.
 */
using System;
using System.ComponentModel;
using System.Linq;


namespace Welnovel.Panel.Periphery.ASCommon
{
  public class ASConfig : INotifyPropertyChanged
  {
    /// <summary>
    /// The default branch of the ASType setter copies PP3 to PP7 of this set into ASStatic.
    /// </summary>
    public const double AS2M_PP1 = 1;
    public const double AS2M_PP2 = 0;
    public const double AS2M_PP3 = 0.274;
    public const double AS2M_PP4 = 0.314;
    public const double AS2M_PP5 = 76.3;
    public const double AS2M_PP6 = 18.0;
    public const double AS2M_PP7 = 77.27;
    public const double AS2M_PP8 = 17;

    /// <summary>
    /// AS3D copies PP3 to PP7 from this set; AS3DU and ASSPME take PP3 and PP4 from the AS3DU
    /// constants and PP5 to PP7 from this set.
    /// </summary>
    public const double AS3D_PP1 = 1;
    public const double AS3D_PP2 = 0;
    public const double AS3D_PP3 = 0.274;
    public const double AS3DU_PP3 = 0.075;
    public const double AS3DU_PP4 = 0.075;
    public const double AS3D_PP4 = 0.3;
    public const double AS3D_PP5 = 76.3;
    public const double AS3D_PP6 = 18.0;
    public const double AS3D_PP7 = 77.27;
    public const double AS3D_PP8 = 17;

    /// <summary>
    /// These strings are passed to OnPropertyChanged as property names, so each must match its
    /// property's name exactly for bindings to refresh.
    /// </summary>
    public const string CountVialsStr = "CountVials";
    private int _countVials;
    private const string CountSlivVialsStr = "CountSlivVials";
    private int _countSlivVials;

    public const string MaxVialDepthStr = "MaxVialDepth";
    private int _maxVialDepth;
    public const string MinVialDepthStr = "MinVialDepth";
    private int _minVialDepth;

    public const string EvaporatorsCountStr = "EvaporatorsCount";
    private int _evaporatorsCount;

    public const string MaxEvaporatorDepthStr = "MaxEvaporatorDepth";
    private int _maxEvaporatorDepth;
    public const string MinEvaporatorDepthStr = "MinEvaporatorDepth";
    private int _minEvaporatorDepth;

    public const string ASTypeStr = "ASType";
    private ASType _asType;

    public const string IsSpecialEdition2MStr = "IsSpecialEdition2M";
    private bool _isSpecialEdition2M;

    public const string SyringeStr = "Syringe";
    public const string SyringeMaxVolume = "Syringe.MaxVolume";
    private ASSyringe _syringe;

    public int CountVials
    {
      get { return _countVials; }
      set
      {
        // Zero and negative values are ignored silently: the previous count stays and no
        // notification is raised.
        if (value <= 0)
          return;
        _countVials = value;
        OnPropertyChanged(CountVialsStr);
      }
    }
    public int CountSlivVials
    {
      get { return _countSlivVials; }
      set
      {
        // Same rule as CountVials: values below one are dropped without notification.
        if (value <= 0)
          return;
        _countSlivVials = value;
        OnPropertyChanged(CountSlivVialsStr);
      }
    }

    public int MaxVialDepth
    {
      get { return _maxVialDepth; }
      set
      {
        // Values below one are dropped, keeping the previous depth.
        if (value <= 0)
          return;
        _maxVialDepth = value;
        OnPropertyChanged(MaxVialDepthStr);
      }
    }
    public int MinVialDepth
    {
      get { return _minVialDepth; }
      set
      {
        // Unlike MaxVialDepth, any value is stored here, including zero and negative ones.
        _minVialDepth = value;
        OnPropertyChanged(MinVialDepthStr);
      }
    }

    public int EvaporatorsCount
    {
      get { return _evaporatorsCount; }
      set
      {
        _evaporatorsCount = value;
        OnPropertyChanged(EvaporatorsCountStr);
      }
    }

    //Максимальная глубина погружения иглы
    public int MaxEvaporatorDepth
    {
      get { return _maxEvaporatorDepth; }
      set
      {
        _maxEvaporatorDepth = value;
        OnPropertyChanged(MaxEvaporatorDepthStr);
      }
    }

    public int MinEvaporatorDepth
    {
      get { return _minEvaporatorDepth; }
      set
      {
        _minEvaporatorDepth = value;
        OnPropertyChanged(MinEvaporatorDepthStr);
      }
    }

    public ASType ASType
    {
      get { return _asType; }
      set
      {
        // Because of this early return, setting the current type again does not re-apply the
        // ASStatic values or counts and raises no notification.
        if (_asType == value)
          return;
        _asType = value;
        // Counts go through their properties, so each raises its own notification before ASTypeStr
        // is announced. A case that does not assign a value leaves what the previous type set.
        switch (value)
        {
          case ASType.AS3D:
            ASStatic.PP3 = AS3D_PP3;
            ASStatic.PP4 = AS3D_PP4;
            ASStatic.PP5 = AS3D_PP5;
            ASStatic.PP6 = AS3D_PP6;
            ASStatic.PP7 = AS3D_PP7;
            CountVials = 78;
            EvaporatorsCount = 3;
            break;
          // Only the shared ASStatic values change here; CountVials and EvaporatorsCount keep the
          // values left by the previous type.
          case ASType.AS3DU:
            ASStatic.PP3 = AS3DU_PP3;
            ASStatic.PP4 = AS3DU_PP4;
            ASStatic.PP5 = AS3D_PP5;
            ASStatic.PP6 = AS3D_PP6;
            ASStatic.PP7 = AS3D_PP7;
            break;
          // Only the vial count changes; the ASStatic values remain as the previous type left
          // them.
          case ASType.AS3DHS:
            CountVials = 30;
            break;
          case ASType.ASSPME:
            CountVials = 26;
            ASStatic.PP3 = AS3DU_PP3;
            ASStatic.PP4 = AS3DU_PP4;
            ASStatic.PP5 = AS3D_PP5;
            ASStatic.PP6 = AS3D_PP6;
            ASStatic.PP7 = AS3D_PP7;
            break;
          case ASType.TDS:
            CountVials = 50;
            break;
          // Any type not listed above lands here, including Undefined from SetSubNumber. For
          // example, AS2M18 gives 18 vials and any other such type gives 14, each with one
          // evaporator and the 2M constants.
          default:
            CountVials = value == ASType.AS2M18 ? 18 : 14;
            EvaporatorsCount = 1;
            ASStatic.PP3 = AS2M_PP3;
            ASStatic.PP4 = AS2M_PP4;
            ASStatic.PP5 = AS2M_PP5;
            ASStatic.PP6 = AS2M_PP6;
            ASStatic.PP7 = AS2M_PP7;
            break;
        }
        OnPropertyChanged(ASTypeStr);
      }
    }

    /// <summary>
    /// True only for AS3D and AS3DU; AS3DHS, ASSPME and TDS report false.
    /// </summary>
    public bool Is3D => ASType == ASType.AS3D || ASType == ASType.AS3DU;

    public bool IsSpecialEdition2M
    {
      get { return _isSpecialEdition2M; }
      set
      {
        _isSpecialEdition2M = value;
        OnPropertyChanged(IsSpecialEdition2MStr);
      }
    }

    /// <summary>
    /// An integer that matches no ASType member becomes Undefined, which then takes the setter's
    /// default branch unless the type is already Undefined.
    /// </summary>
    public void SetSubNumber(int subNumber)
    {
      if (Enum.GetValues(typeof(ASType)).Cast<ASType>().Any(value => subNumber == (int)value))
        ASType = (ASType)subNumber;
      else
        ASType = ASType.Undefined;
    }

    public ASSyringe Syringe
    {
      get { return _syringe; }
      set
      {
        _syringe = value;
        OnPropertyChanged(SyringeStr);
      }
    }

    /// <summary>
    /// ASStatic.ASSyringes must hold at least one syringe, because First throws
    /// InvalidOperationException on an empty sequence. ASType is not set here, so ASStatic is left
    /// untouched.
    /// </summary>
    public ASConfig()
    {
      Syringe = ASStatic.ASSyringes.First();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [Localizable(false)]
    private void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
