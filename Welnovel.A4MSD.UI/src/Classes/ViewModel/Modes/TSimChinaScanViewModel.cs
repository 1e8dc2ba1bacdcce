/*
 * Wraps one TSimChinaScan for binding. Name, retention time and window width pass straight through
 * to the scan and raise change notifications. Masses are shown and edited as one text string,
 * built by GetSimString and parsed back by GetSimMasses.
 */
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;

namespace Welnovel.A4MSD.UI.Classes.ViewModel.Modes
{
  public class TSimChinaScanViewModel : BaseViewModel
  {
    private TSimChinaScan _;
    public TSimChinaScanViewModel(TSimChinaScan scan)
    {
      _ = scan;
    }

    public TSimChinaScan Scan
    {
      get { return _; }
    }

    public string Name
    {
      get { return _.Name; }
      set
      {
        _.Name = value;
        OnPropertyChanged("Name");
      }
    }

    public double RetentionTime
    {
      get { return _.RetentionTime; }
      set
      {
        _.RetentionTime = value;
        OnPropertyChanged("RetentionTime");
      }
    }

    public double WindowWidth
    {
      get { return _.WindowWidth; }
      set
      {
        _.WindowWidth = value;
        OnPropertyChanged("WindowWidth");
      }
    }

    public string Masses
    {
      get { return GetMasses(); }
      set { SetMasses(value); }
    }

    private string GetMasses()
    {
      return _.Masses.GetSimString(a => a);
    }

    private void SetMasses(string value)
    {
      double[] values = value.GetSimMasses();
      // Text that yields no masses leaves the previous masses in place rather than clearing them.
      if (values.Length == 0) return;
      _.Masses = values;
    }
  }
}
