/*
 * Dumps the flash pages of the connected Msd as text lines for display. Reading runs on a
 * background task, and every change to the bound list goes through Wpf.Invoke on the UI thread.
 */
#region using

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Tuner.Helpers;

#endregion

namespace Welnovel.Msd.Tuner.Pages
{
  internal class DebugTextPageViewModel : NotifyPropertyChanged
  {

    #region Fields

    private readonly IList<string> _strings = new ObservableCollection<string>();

    #endregion

    #region Constructors

    public DebugTextPageViewModel()
    {
    }

    #endregion

    #region Properties

    public IList<string> Strings
    {
      get { return _strings; }
    }

    #endregion

    #region Read Routine

    public ICommand Read
    {
      get { return new Command(OnRead, obj => Globals.Msd != null); }
    }

    private void OnRead(object obj)
    {
      Task.Factory.StartNew(() =>
        {
          Wpf.Invoke(Strings.Clear);

          // A run of empty pages produces a single "[....]" line. Pages 0, 1, 2 and 3 holding "a",
          // "", "" and "b" yield "[0000]   a", "[....]", "[0003]   b".
          bool isLastEmpty = false;

          foreach (var pair in Globals.Msd.Flash.Pages) {
            if (!string.IsNullOrEmpty(pair.Value)) {
              var p = pair;
              Wpf.Invoke(() => Strings.Add(string.Format("[{0}]   {1}", p.Key.ToString("X4"), p.Value)));
              isLastEmpty = false;
            }
            else if (!isLastEmpty) {
              Wpf.Invoke(() => Strings.Add("[....]"));
              isLastEmpty = true;
            }
          }
        });
    }

    #endregion

  }
}
