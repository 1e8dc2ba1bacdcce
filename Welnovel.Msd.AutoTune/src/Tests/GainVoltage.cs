/*
 * Holds one named set of gain voltage readings with their largest deviation and a validity flag.
 * Each setter goes through SetProperty, and only code in this assembly can set the values or clear
 * them.
 */
namespace Welnovel.Msd.AutoTune.Tests
{
  #region Using Directives

  using Welnovel.Msd.Communication.Helpers;
  using System.Collections.Generic;

  #endregion Using Directives


  public class GainVoltage : NotifyPropertyChanged
  {
    #region Fields

    /// <summary>
    /// These are the two names the rest of the code can pass to the constructor. Name returns
    /// whatever string the constructor received.
    /// </summary>
    public const string Detector = "Detector";
    public const string Modulator = "Modulator";

    private readonly string _name;
    private IList<double> _values;
    private double _maxDeviation;
    private bool _isValid;

    #endregion Fields


    #region Methods

    public string Name
    {
      get { return _name; }
    }


    public IList<double> Values
    {
      get { return _values; }
      internal set { SetProperty(ref _values, value); }
    }


    public double MaxDeviation
    {
      get { return _maxDeviation; }
      internal set { SetProperty(ref _maxDeviation, value); }
    }


    public bool IsValid
    {
      get { return _isValid; }
      internal set { SetProperty(ref _isValid, value); }
    }


    /// <summary>
    /// Resets the three results to their unmeasured state: no values, zero deviation and not valid.
    /// BeginInit and EndInit bracket the three property changes.
    /// </summary>
    internal void Clear()
    {
      BeginInit();
      {
        Values = null;
        MaxDeviation = 0;
        IsValid = false;
      }
      EndInit();
    }


    internal GainVoltage(string name)
    {
      _name = name;
    }

    #endregion Methods
  }
}
