using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Analytic31.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.FunctionControls;
using Welnovel.Analytic31.UserControls.Windows;
using Welnovel.Analytic31.ViewModel;
using Welnovel.Analytic31.ViewModel.Classes;
using Welnovel.UI.Chart;
using GUI = Welnovel.Analytic31.Properties.Resources;
using CommandLine = Welnovel.Analytic31.CommonClasses.CommandLine;
using Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Analytic31
{
  /// <summary>
  /// Логика взаимодействия для MainWindow.xaml
  /// </summary>
  public partial class MainWindow : INotifyPropertyChanged
  {
    private bool _showNavigationError;
 
    /// <summary>
    /// Управление TaskBar
    /// </summary>
    private TaskBar _taskBar;

    public MainWindow()
    {
      
      StaticLog.LogDebug("Конструктор");
      InitializeComponent();      

      // The view subscribes to events in the constructor and is set up before the title binding
      // reads from it.
      GuiUtils.SubscribeToShiftEsc(this);
      GuiUtils.SetCostyl(btnCostyl);


      var viewManager = Classes.Analytic31.ViewManager;
      // The main layout (MainView) shows the active view's controls.
      DataContext = viewManager.ActiveView;

      StaticLog.LogDebug("Вид создался");

      viewManager.ActiveView.InitKeyboardHook();

      viewManager.ActiveView.CustomCommand +=
        () => GuiUtils.BeginInvoke(new Action(ActiveView_CustomCommand));

      var title = GUI.MainWindow_MainWindow_Аналитик_ + "3™";
      // The binding order fixes the values[] indices in TitleConverter: 0 provider, 1 number, 2
      // date, 3 sample, 5 name, 6 changed, 8 read-only, 9 extension view. Keep both in step.
      var titleBinding = new MultiBinding { Converter = TitleConverter.Instance, ConverterParameter = title };

      titleBinding.Bindings.Add(new Binding("ActiveView.ProjectProvider") { Source = viewManager });
      titleBinding.Bindings.Add(new Binding("ActiveView.ChromatogramPackage.Chromatogram.Number") { Source = viewManager });
      titleBinding.Bindings.Add(new Binding("ActiveView.ChromatogramPackage.Chromatogram.AnalyseDate") { Source = viewManager });
      titleBinding.Bindings.Add(new Binding("ActiveView.ChromatogramPackage.Chromatogram.Sample.Name") { Source = viewManager });
      titleBinding.Bindings.Add(new Binding("ActiveView.ChromatogramPackage.Chromatogram.Parent") { Source = viewManager });
      titleBinding.Bindings.Add(new Binding("ActiveView.ChromatogramName") { Source = viewManager });
      titleBinding.Bindings.Add(new Binding("ActiveView.IsChromatogramPackageChanged") { Source = viewManager });
      titleBinding.Bindings.Add(new Binding("ActiveView.ProjectProvider.Name") { Source = viewManager });
      titleBinding.Bindings.Add(new Binding("ReadOnly") { Source = RunTimeSettings.Instance });
      titleBinding.Bindings.Add(new Binding("ActiveView.IsExtensionView") { Source = viewManager });

      SetBinding(TitleProperty, titleBinding);
      Loaded += MainWindowLoaded;     
    }

    /// <summary>
    /// Сервисная команда
    /// </summary>
    private void ActiveView_CustomCommand()
    {
      var w = new InputTextWindow();
      w.Setup("Сервисное окно", "", "Введите команду");

      var result = GuiUtils.ShowDialog(w, true);
      if (result == true)
      {
        var command = w.InputText;

        // Any command other than "navigationerror" switches the flag off again.
        ShowNavigationError = Utils.IsSame(command, "navigationerror");
      }
    }

    public bool ShowNavigationError { get { return _showNavigationError; }
      set { _showNavigationError = value; OnPropertyChanged("ShowNavigationError"); } }

    private void MainWindowLoaded(object sender, RoutedEventArgs e)
    {
      StaticLog.LogDebug("MainWindowLoaded");

      // Сделано один раз в начале работы программы
      Loaded -= MainWindowLoaded;

      // Created only once the window is loaded, because taskBarItemInfo belongs to the window.
      _taskBar = new TaskBar(taskBarItemInfo, Classes.Analytic31.ViewManager.ActiveView);

      if (!CommandLine.IsStartFromPanel)
      {        
        UserRights.Instance.ShowLoginWindowIfNeeded();
      }
    }

    /// <summary>
    /// An empty string disables the reminder entirely.
    /// </summary>
    private const string ReminderString = @"";

    private void CheckReminder()
    {
      if (string.IsNullOrEmpty(ReminderString))
        return;

      GuiUtils.ShowInformationMessageBox((ReminderString), 0);
    }

    /// <summary>
    /// Обработчик инициализации приложения (до окна Входа в систему)
    /// </summary>
    protected override void OnInitialized(EventArgs e)
    {   
      // Runs before the login window; the registration message only appears on success.
      if (CommandLine.NeedRegister)
      {
        Analytic31.CommonClasses.StaticLog.Log("Info", "Пытаемся записаться в реестр");
        if (Utils.RegisterAnalytic31())
        {
          GuiUtils.ShowInformationMessageBox(GUI.MainWindow_OnInitialized_Программа__Аналитик_31__успешно_зарегистрирована, 3);
        }
      }

      base.OnInitialized(e);
    }

    /// <summary>
    /// Обработчик закрытия главной формы приложения
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)  
    {
      var viewManager = Classes.Analytic31.ViewManager.ActiveView;
      var result = viewManager.CheckLogChange();
      
      // Closing is refused during recording or when the user cancels the save prompt; nothing is
      // disconnected in that case.
      e.Cancel = viewManager.InRecord || result == LogChangeResult.Cancel;
      if (e.Cancel)
        return;

      // Moving focus off the current control lets a pending edit commit before the view
      // disconnects and saves.
      btnCostyl.Focus();
      viewManager.Disconnect();

      if (result == LogChangeResult.Save) 
      {
        // Если у нас интерфейс отключен во время записи, то MessageBox не вызвается, а 
        // надо привязанное окно пихнуть в диалог чтобы все было красиво
        viewManager.SyncMode = true;
        viewManager.SaveExecute(CommonCommandParam.Close);        
      }

      viewManager.Dispose();

      base.OnClosing(e);      
    }
    
    /// <summary>
    /// Обработчик мыши (для прокрутки списка в функциях)
    /// </summary>
    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
      base.OnPreviewMouseWheel(e);

      // Для выбора пика на ProcessControl
      if (e.Handled)      
        return;

      // The plot and axis handle the wheel themselves for zoom, so they are skipped here.
      if (e.OriginalSource is ChromatogramPlot || e.OriginalSource is Axis)
        return;

      if (UserControlClasses.Gui.ProcessMouseWheel(e))
      {        
        e.Handled = true;
        return;
      }

      var active = FunctionSelect.Active;

      if (active != null)
      {
        GuiUtils.ManualScroll(active.scrollViewer, e);
        e.Handled = true;
      }
    }

    /// <summary>
    /// Обработчик нажатия на клавишу
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      if (e.OriginalSource is TextBox)
      {
        // The numeric-keypad decimal key is replaced with the culture's separator, so the key
        // types a comma where the culture uses one.
        if (e.Key == Key.Decimal)
        {
          e.Handled = true;
          string decimalSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
          if (decimalSep.Length > 0)
          {
            IInputElement target = Keyboard.FocusedElement;
            InputManager inputMan = InputManager.Current;
            target.RaiseEvent(
                new TextCompositionEventArgs(inputMan.PrimaryKeyboardDevice,
                    new TextComposition(inputMan, target, decimalSep))
                {
                  RoutedEvent = TextCompositionManager.TextInputEvent
                });
          }
        }
        return;
      }

      var cell = e.OriginalSource as DataGridCell;
      // Digit hotkeys fire only outside editable cells; for example Key.D3 minus Key.D0 gives 3.
      if (cell == null || cell.IsReadOnly)
      {
        // HotKeys
        if (e.Key >= Key.D0 && e.Key <= Key.D9)
        {
          Analytic31View active = Classes.Analytic31.ViewManager.ActiveView;
          if (active == null) return;

          active.HotKeyPressed((int)e.Key - (int)Key.D0);
        }
      }
    }

    /// <summary>
    /// Символы быстрых клавиш
    /// </summary>
    private const string HotText = "0123456789";

    /// <summary>
    /// Необходим для определения ввода для номеров (на данный момент быстрые клавиши)
    /// </summary>
    protected override void OnPreviewTextInput(TextCompositionEventArgs e)
    {                
      base.OnPreviewTextInput(e);

      // Text boxes and cells keep their digits; elsewhere a typed "7" calls HotKeyPressed(7).
      // Together with OnPreviewKeyDown, one press can reach HotKeyPressed twice.
      if (e.OriginalSource is TextBox || e.OriginalSource is DataGridCell)
        return;

      // HotKeys
      if (HotText.Contains(e.Text))
      {
        Analytic31View active = Classes.Analytic31.ViewManager.ActiveView;
        if (active == null) return;

        active.HotKeyPressed(HotText.IndexOf(e.Text));
      }     
    }

    protected override void OnPreviewKeyUp(KeyEventArgs e)
    {
    }

    /// <summary>
    /// Перехват нажатия правой кнопки мыши для показа специального вида
    /// </summary>
    protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
    {
      // The right button works like holding Ctrl: the peaks view shows while pressed and returns
      // to default on release.
      if (e.ChangedButton == MouseButton.Right)
      {
        ChangeView(Key.RightCtrl, true);
      }
    }

    protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
    {
      if (e.ChangedButton == MouseButton.Right)
      {
        ChangeView(Key.RightCtrl, false);
      }
    }

    /// <summary>
    /// Изменить отображеняемый вид
    /// </summary>
    private void ChangeView(Key key, bool value)
    {
      // Other keys are ignored.
      switch (key)
      {
        case Key.LeftCtrl:
        case Key.RightCtrl:
          UserControlClasses.Gui.ShowView(value ? SpecialViews.CtrlView : SpecialViews.None);
          break;
        case Key.LeftAlt:
        case Key.RightAlt:
          UserControlClasses.Gui.ShowView(value ? SpecialViews.AltView : SpecialViews.None);
          break;
      }
    }
    
    public event PropertyChangedEventHandler PropertyChanged;

    [Localizable(false)]
    protected void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }


}
