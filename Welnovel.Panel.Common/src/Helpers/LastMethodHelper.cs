/*
 * Singleton created eagerly that exposes one string, LastMethod, with a change notification when
 * it is set; the private constructor makes Instance the only way to reach it.
 */
using System.Windows.Threading;
using Welnovel.Converter.Logger;

namespace Welnovel.Panel.Common.Helpers
{
  public class LastMethodHelper : NotifyPropertyChanged
  {
    #region Singleton

    private static readonly LastMethodHelper _instance = new LastMethodHelper();

    public static LastMethodHelper Instance
    {
      get { return _instance; }
    }

    #endregion //Singleton

    #region Fields

    private string _lastMethod;

    #endregion

    private LastMethodHelper()
    { }

    #region Properties

    public string LastMethod
    {
      get { return _lastMethod; }
      set { this.SetProperty(ref _lastMethod, value, nameof(LastMethod)); }
    }
    #endregion //Properties
  }
}
