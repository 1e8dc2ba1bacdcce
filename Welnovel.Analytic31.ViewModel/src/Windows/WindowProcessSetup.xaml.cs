/*
 * Generic setup dialog. The caller supplies an edit control and a settings object through
 * properties that raise PropertyChanged, so the XAML picks them up. OK and Cancel set DialogResult
 * and close, and closing passes the window's name to UpdateStoreStartWith.
 */
using System.ComponentModel;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.ViewModel.Windows
{
  public partial class WindowProcessSetup : INotifyPropertyChanged
  {
    private object _editControl;
    private object _settings;

    public WindowProcessSetup()
    {
      InitializeComponent();
    }

    public object EditControl
    {
      get { return _editControl; }
      set { _editControl = value; OnPropertyChanged("EditControl"); }
    }

    public object Settings
    {
      get { return _settings; }
      set { _settings = value; OnPropertyChanged("Settings"); }
    }

    /// <summary>
    /// e.Cancel is never set here, so closing always proceeds.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
      Storage.UniversalStorage.UpdateStoreStartWith("WindowProcessSetup");
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;

      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }

    private void ButtonOkClick(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }

    private void ButtonCancelClick(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }
  }
}
