/*
 * Holds the MSD report options as bindable properties: whether to run the calculation with the
 * report, MaxCandidates, MinProbability and a settings type. Each setter stores its value and then
 * raises a change notification under the property's name, so bound views refresh.
 */
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.ViewModel.Classes
{
  public class MSDReportSettings : BasePropertyChanged
  {
    private bool _executeCalcWithReport;

    public bool ExecuteCalcWithReport
    {
      get { return _executeCalcWithReport; }
      set
      {
        // There is no equality check, so assigning the same value still raises the notification.
        _executeCalcWithReport = value;
        OnPropertyChanged("ExecuteCalcWithReport");
      }
    }

    private int _maxCandidates;

    public int MaxCandidates
    {
      get { return _maxCandidates; }
      set
      {
        _maxCandidates = value;
        OnPropertyChanged("MaxCandidates");
      }
    }

    private double _minProbability;

    public double MinProbability
    {
      get { return _minProbability; }
      set
      {
        _minProbability = value;
        OnPropertyChanged("MinProbability");
      }
    }

    private MSDReportSettingsType _type;

    public MSDReportSettingsType Type
    {
      get { return _type; }
      set
      {
        _type = value;
        OnPropertyChanged("Type");
      }
    }
  }
}
