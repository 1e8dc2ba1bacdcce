/*
 * Runs a command console for the view on a background worker and builds the view's child controls.
 * The worker loop reads a line, splits it into a command name and arguments, finds the command by
 * name and runs its action, writing coloured output under a shared lock. The list, get, set, push,
 * pop and connect commands share state. `_list` holds the numbered entries from the last list,
 * `_lastPath` and `_lastObject` hold the last get, and `_savedObjects` is a stack whose top is the
 * current object, or the view itself when the stack is empty. Reflection and path access are tried
 * on the worker thread first and retried through the WPF dispatcher when they throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.MSD;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Analytic31.UserControls.Controls.CalcMiddleControls;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ChannelsControl;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ComponentsTableContols;
using Welnovel.Analytic31.UserControls.Controls.DownControls.MSDQuality;
using Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls;
using Welnovel.Analytic31.UserControls.Controls.DownControls.Processing;
using Welnovel.Analytic31.UserControls.Controls.DownControls.ResultsControls;
using Welnovel.Analytic31.UserControls.Controls.GraduationControls;
using Welnovel.Analytic31.UserControls.Controls.GraphsControls;
using Welnovel.Analytic31.UserControls.Controls.LeftControlControls;
using Welnovel.Analytic31.UserControls.Controls.PDA;
using Welnovel.Analytic31.UserControls.Controls.SubViews;
using Welnovel.Analytic31.ViewModel.UserControls.SmartReport;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;
using LanguageProperies = Welnovel.Analytic31.ViewModel.Properties.Resources;

namespace Welnovel.Analytic31.ViewModel
{
  using Common = Welnovel.Analytic31.CommonClasses.Common;

  public partial class Analytic31View : BaseAsyncCalculation, IWeakEventListener,
    IAnalytic31ViewGui, IAnalytic31View, IView, IProjectViewer, IAnalytic31SpecialView, IDisposable
  {
    #region Console
    /// <summary>
    /// Returns true as soon as any window of the application is active; a null or non-Window entry
    /// is skipped, and with no windows the result is false.
    /// </summary>
    private bool GetIsWindowActive(Application app)
    {
      foreach (var win in app.Windows)
      {
        var window = win as Window;
        if (window != null && window.IsActive)
          return true;
      }
      return false;
    }
    /// <summary>
    /// Does nothing if a console already exists, or if the window is inactive and force is false,
    /// so only a forced start can open the console from an inactive window.
    /// </summary>
    private void StartConsole(bool force)
    {
      if (Analytic31ConsoleView.ConsoleManager.HasConsole || !IsWindowActive && !force)
        return;
      var crtWorker = new BackgroundWorker();
      // The loop lives on a worker thread so that the blocking ReadLine does not stall the UI
      // thread.
      crtWorker.DoWork += ((sender, args) =>
      {
        // The worker thread gets the application's culture so messages and parsing match the UI.
        Language.SetupThreadCulture();
        Analytic31ConsoleView.ConsoleManager.Show();
        Console.OutputEncoding = Encoding.Unicode;
        // Each write group is taken under `_lockObject` so its colour change, text and colour
        // restore stay together against other writers using the same lock.
        lock (_lockObject)
        {
          WriteColor(ConsoleColor.Gray, "Для получения справки введите ");
          WriteColorLine(ConsoleColor.Yellow, "help");
          Console.ForegroundColor = ConsoleColor.White;
        }
        // The loop ends once the console is gone. A command that throws is logged and printed, and
        // the loop then goes on to the next prompt.
        while (Analytic31ConsoleView.ConsoleManager.HasConsole)
        {
          lock (_lockObject)
          {
            WriteColor(ConsoleColor.Gray, ">");
          }
          string[] commandParams;
          // ReadLine blocks outside the lock, so other writers can print while the console waits
          // for input.
          var val = ParseText(Console.ReadLine(), out commandParams);
          lock (_lockObject)
          {
            var command = FindCommand(val);
            if (command == null)
            {
              WriteColor(ConsoleColor.Gray, "Неизвестная команда ");
              WriteColorLine(ConsoleColor.Red, val);
              // `continue` leaves the lock block and skips the trailing blank line for unknown
              // commands.
              continue;
            }
            try
            {
              command.Action(commandParams);
            }
            catch (Exception exc)
            {
              StaticLog.Log(exc, false);
              WriteColor(ConsoleColor.Red, exc.ToString());
            }
            Console.WriteLine();
          }
        }
      });
      crtWorker.RunWorkerAsync();
    }
    public event Action CustomCommand;
    private void OnCommand()
    {
      // The handler is copied to a local first, so an unsubscribe between the null check and the
      // call cannot leave a null delegate.
      var tmp = CustomCommand;
      if (tmp != null)
        tmp();
    }
    /// <summary>
    /// Text is used as a format string with args. The previous foreground colour is restored
    /// afterwards, so only this line is coloured.
    /// </summary>
    private void WriteColorLine(ConsoleColor color, string text, params object[] args)
    {
      var tmp = Console.ForegroundColor;
      Console.ForegroundColor = color;
      Console.WriteLine(text, args);
      Console.ForegroundColor = tmp;
    }
    /// <summary>
    /// Same as WriteColorLine but with no line break, so several colours can share one line.
    /// </summary>
    private void WriteColor(ConsoleColor color, string text, params object[] args)
    {
      var tmp = Console.ForegroundColor;
      Console.ForegroundColor = color;
      Console.Write(text, args);
      Console.ForegroundColor = tmp;
    }
    /// <summary>
    /// With no argument, prints usage. Otherwise it clears and refills `_list`, the numbered list
    /// that get, set and connect later index by position starting at 1.
    /// </summary>
    private void List(string[] args)
    {
      if (args.Length == 0)
      {
        WriteColorLine(ConsoleColor.Gray, "Использование: ");
        WriteColor(ConsoleColor.Green, Panels);
        Console.WriteLine(" получить список запущенных панелей управления");
        WriteColor(ConsoleColor.Green, Props);
        Console.WriteLine(" получить список доступных свойств корневого объекта");
        return;
      }
      _list.Clear();
      IEnumerable<object> enm = null;
      // The argument is lowercased before the switch, so the keyword is matched without regard to
      // case.
      var val = args[0].ToLower();
      switch (val)
      {
        case Panels:
          enm = Panel2Helper.GetActiveWcfSessionId();
          break;
        case Props:
          // Lists the top of the saved stack, or the view itself when the stack is empty.
          var crtObj = _savedObjects.LastOrDefault() ?? this;
          WriteColor(ConsoleColor.Gray, "Список свойств ");
          WriteColorLine(ConsoleColor.Yellow, string.Format("\"{0}\"", crtObj));
          // For a collection, its items are stored in `_list` themselves, not names, so a later
          // get by number returns the item directly.
          if (crtObj is IEnumerable)
          {
            try
            {
              int i = 1;
              foreach (object item in (IEnumerable)crtObj)
              {
                WriteColor(ConsoleColor.Green, "{0}", i++);
                WriteColorLine(ConsoleColor.Gray, ") {0}", item);
                _list.Add(item);
              }
            }
            catch (Exception)
            {
              // Enumeration that throws on this thread is redone on the UI dispatcher. Items
              // already added before the failure stay, so `_list` can hold them twice.
              Application.Current.Dispatcher.Invoke(new Action(() =>
              {
                int i = 1;
                foreach (object item in (IEnumerable)crtObj)
                {
                  WriteColor(ConsoleColor.Green, "{0}", i++);
                  WriteColorLine(ConsoleColor.Gray, ") {0}", item);
                  _list.Add(item);
                }
              }));
            }
          }
          else
          {
            // For a plain object, public properties are listed sorted by name; read-only ones are
            // printed in dark grey.
            IOrderedEnumerable<PropertyInfo> props = null;
            try
            {
              var type = crtObj.GetType();
              props = type.GetProperties().OrderBy(a => a.Name);
            }
            catch (Exception)
            {
              Application.Current.Dispatcher.Invoke(new Action(() => {
                try
                {
                  var type = crtObj.GetType();
                  props = type.GetProperties().OrderBy(a => a.Name);
                }
                catch (Exception e)
                {
                  StaticLog.Log(e, false);
                }
              }));
            }
            // Props stays null only if both the direct and the dispatcher attempts failed.
            if (props == null)
            {
              WriteColorLine(ConsoleColor.Red, "Список свойств недоступен");
              return;
            }
            int j = 1;
            foreach (PropertyInfo item in props)
            {
              var name = item.Name;
              WriteColor(ConsoleColor.Green, "{0}", j++);
              WriteColorLine(item.CanWrite ? ConsoleColor.Gray : ConsoleColor.DarkGray, ") {0}", name);
              // Only the property name is stored, so get and set by number resolve it as a path
              // against the current object.
              _list.Add(name);
            }
          }
          // The props case returns here, so the shared printing below is used only for the panels
          // list.
          return;
        default:
          WriteColor(ConsoleColor.Gray, "Неизвестный параметер ");
          WriteColorLine(ConsoleColor.Red, args[0]);
          return;
      }
      // Panel ids are added to `_list` in the order returned and numbered from 1 for connect.
      if (enm != null)
      {
        int i = 1;
        foreach (var item in enm)
        {
          _list.Add(item);
          WriteColor(ConsoleColor.Green, "{0}", i++);
          WriteColorLine(ConsoleColor.Gray, ") {0}", item);
        }
      }
      else
      {
        WriteColor(ConsoleColor.Gray, "Неизвестный аргумент");
        WriteColorLine(ConsoleColor.Red, args[0]);
      }
    }
    private void Set(string[] args)
    {
      // Needs a path or list number and a value, for example set 1 test after list props.
      if (args.Length < 2)
      {
        WriteColorLine(ConsoleColor.Gray, "Использование: ");
        WriteColorLine(ConsoleColor.Gray, "set ChromatogramPackage.Chromatogram.Sample.Name \"Test\" или set 1 test (после List props)");
        return;
      }
      var val = args[1];
      // Get in hide mode prints nothing and does not touch `_lastObject`. It returns the current
      // object and leaves the resolved path in `_lastPath`, which SetSafeValue then applies.
      var obj = Get(args, true);
      if (obj == null)
      {
        WriteColorLine(ConsoleColor.Red, "Невозможно установить значение");
        return;
      }
      object result;
      if (SetSafeValue(obj, _lastPath, val, out result))
      {
        WriteColorLine(ConsoleColor.Gray, string.Format("{0}={1}", _lastPath, result));
        return;
      }
      WriteColorLine(ConsoleColor.Red, string.Format("Невозможно установить {0}={1}", _lastPath, val));
    }
    /// <summary>
    /// Tries the assignment on the calling thread first. If it throws, for example because a WPF
    /// object belongs to the UI thread, it retries on the dispatcher and reports false if that
    /// fails too.
    /// </summary>
    private bool SetSafeValue(object obj, string path, string val, out object result)
    {
      try
      {
        return SetValue(obj, path, val, out result);
      }
      catch (Exception)
      {
        var res = true;
        object tmp = null;
        Application.Current.Dispatcher.Invoke(new Action(() => {
          try
          {
            res = SetValue(obj, path, val, out tmp);
          }
          catch (Exception e)
          {
            StaticLog.Log(e, false);
            res = false;
          }
        }));
        result = tmp;
        return res;
      }
      
    }
    /// <summary>
    /// The type of the current value picks the conversion of the text. With no known type, or a
    /// null current value, the null or plain string branches are used.
    /// </summary>
    private bool SetValue(object obj, string path, string val, out object result)
    {
      var answer = Common.GetValue(obj, path);
      var ret = false;
      if (answer is double)
      {
        Common.SetValue(obj, path, val.ToDouble());
        ret = true;
      }
      else if (answer is bool)
      {
        Common.SetValue(obj, path, val.ToBool());
        ret = true;
      }
      else if (answer is int)
      {
        Common.SetValue(obj, path, val.ToInt(0));
        ret = true;
      }
      else if (answer is Enum)
      {
        // An enum value is set by position, not by name. For example, "2" picks the third entry of
        // Enum.GetValues, matching the numbers WriteEnum prints from 0. A position out of range
        // changes nothing and returns false.
        var enmVal = Enum.GetValues(answer.GetType());
        var position = val.ToInt(0);
        if (position >= 0 && position < enmVal.Length)
        {
          Common.SetValue(obj, path, enmVal.GetValue(position));
          ret = true;
        }
      }
      else if (string.IsNullOrEmpty(val) || val.ToLowerEx() == "null")
      {
        try
        {
          Common.SetValue(obj, path, null);
          ret = true;
        }
        catch (Exception)
        {
          ret = false;
        }
      }
      else
      {
        try
        {
          Common.SetValue(obj, path, val);
          ret = true;
        }
        catch (Exception)
        {
          ret = false;
        }
      }
      // The value is read back after the attempt, so the caller can print what the property
      // actually holds.
      result = Common.GetValue(obj, path);
      return ret;
    }
    /// <summary>
    /// Resolves a dotted path or a list number against the current object. It always returns that
    /// current object, not the value, and sets `_lastPath`. Only in display mode (hideMode false)
    /// does it print the value and remember it in `_lastObject` for push.
    /// </summary>
    private object Get(string[] args, bool hideMode)
    {
      if (args.Length == 0)
      {
        if (!hideMode)
        {
          WriteColorLine(ConsoleColor.Gray, "Использование: ");
          WriteColorLine(ConsoleColor.Gray, "get ChromatogramPackage.Chromatogram или get 1 (после List props))");
        }
        return null;
      }
      var valPath = string.Empty;
      int numPath;
      object value = null;
      var obj = _savedObjects.LastOrDefault() ?? this;
      // Numbers are 1-based to match the list output, so "1" becomes index 0.
      if (int.TryParse(args[0], out numPath))
      {
        numPath--;
        if (numPath >= 0 && numPath < _list.Count)
        {
          // For a collection entry the stored item is not a string, so valPath becomes null and
          // the item itself is the value.
          valPath = _list[numPath] as string;
          if (obj is IEnumerable)
            value = _list[numPath];
        }
        else
        {
          // An out-of-range number prints an error only in display mode and returns null. Set then
          // reports that the value cannot be set.
          if (!hideMode)
            WriteColorLine(ConsoleColor.Red, _list.Count > 0 ? string.Format("Число должно быть в переделах 1-{0}", _list.Count) : string.Format("Используйте вначале list props"));
          return null;
        }
      }
      else
      {
        valPath = args[0];
      }
      // The path is evaluated only when no collection item was taken. A failure on this thread is
      // retried on the dispatcher, and a second failure is logged and leaves value null.
      if (value == null)
      {
        try
        {
          value = Common.GetValue(obj, valPath);
        }
        catch (Exception)
        {
          Application.Current.Dispatcher.Invoke(new Action(() => {
            try
            {
              value = Common.GetValue(obj, valPath);
            }
            catch (Exception e)
            {
              StaticLog.Log(e, false);
            }
          }));
        }
      }
      if (!hideMode)
      {
        _lastObject = value;
        WriteColor(ConsoleColor.Gray, valPath + "=");
        WriteColorLine(ConsoleColor.Yellow, value == null ? "#null" : "\"" + value + "\"");
        // For enums the possible values are printed with their indices, so set can then select one
        // by number.
        if (value is Enum)
          WriteEnum((Enum)value);
      }
      _lastPath = valPath;
      return obj;
    }
    /// <summary>
    /// Prints every value of the enum type with a 0-based index, the same indexing SetValue uses.
    /// </summary>
    private void WriteEnum(Enum val)
    {
      var arr = Enum.GetValues(val.GetType());
      var grad = 0;
      foreach (var item in arr)
        WriteColor(ConsoleColor.DarkGray, string.Format("{0}){1} ", grad++, item));
      Console.WriteLine();
    }
    /// <summary>
    /// Moves into the last displayed value. It does nothing if that value is null or already the
    /// top of the stack, so the same object is not pushed twice in a row.
    /// </summary>
    private void Push(string[] args)
    {
      if (_savedObjects.LastOrDefault() == _lastObject)
        return;
      if (_lastObject == null)
        return;
      _savedObjects.Add(_lastObject);
      WriteCurrent();
      WriteColorLine(ConsoleColor.Gray, string.Format(" из {0}", _savedObjects.Count));
    }
    /// <summary>
    /// With all true the stack is emptied and the view becomes current again. Otherwise only the
    /// top is removed, and an empty stack is left as is.
    /// </summary>
    private void Pop(string[] args, bool all)
    {
      if (all)
        _savedObjects.Clear();
      else if (_savedObjects.Any())
        _savedObjects.Remove(_savedObjects.Last());
      WriteCurrent();
      Console.WriteLine();
    }
    private void WriteCurrent()
    {
      var current = _savedObjects.LastOrDefault() ?? this;
      WriteColor(ConsoleColor.Gray, string.Format("Текущий объект "));
      WriteColor(ConsoleColor.Yellow, string.Format("\"{0}\"", current));
    }
    /// <summary>
    /// Takes a 1-based number from the panel list filled by list panels. A non-numeric argument
    /// does nothing.
    /// </summary>
    private void ConsoleConnect(string[] args)
    {
      if (args.Length == 0)
      {
        WriteColorLine(ConsoleColor.Gray, "Необходимо указать номер панели. Пример: connect 1");
        return;
      }
      int number;
      if (int.TryParse(args[0], out number))
      {
        number--;
        if (number < 0 || number >= _list.Count)
        {
          WriteColorLine(ConsoleColor.Red, "Панели с порядковым номером {0} нет. Для обновления списка панели используйте list Panels", number + 1);
          return;
        }
        // The entry is taken as a string id, so a number pointing at a non-string entry from list
        // props yields a null id.
        var id = _list[number] as string;
        var connection = new Analytic31.WcfPanelConnection.WcfConnection();
        if (Connect(connection, id))
        {
          WriteColor(ConsoleColor.Gray, "Подключились");
          return;
        }
        WriteColor(ConsoleColor.Red, "Подключиться к \"{0}\" не удалось", id);
      }
    }
    private void ShowHelp()
    {
      // Commands are printed sorted by name.
      foreach (var item in _consoleCommands.OrderBy(a => a.Name))
      {
        WriteColor(ConsoleColor.Yellow, item.Name);
        Console.WriteLine(" {0}", item.Description);
      }
    }
    /// <summary>
    /// Matching ignores case. If two commands share a name, the first added wins.
    /// </summary>
    private ConsoleCommand FindCommand(string name)
    {
      var tmp = name.ToLower();
      return _consoleCommands.FirstOrDefault(a => a.Name.ToLower() == tmp);
    }
    /// <summary>
    /// Splits on single spaces. The first token is the command, and quoted runs of tokens are
    /// joined into one argument. For example, set Name "Test value" x gives "set" with Name, Test
    /// value and x. On an exception it logs, returns null and leaves commandParams null.
    /// </summary>
    private string ParseText(string text, out string[] commandParams)
    {
      commandParams = null;
      try
      {
        var items = text.Split(' ').ToArray();
        var res = items[0];
        var param = items.Skip(1).ToArray();
        var lst = new List<string>();
        int state = 0;
        string sb = string.Empty;
        foreach (var item in param)
        {
          switch (state)
          {
            case 0:
              // A token opening a quote that does not close within itself starts collecting. A
              // token quoted at both ends goes straight to ReplaceEx, which is given the quote
              // character and an empty string.
              if (item.StartsWith("\"") && !item.EndsWith("\""))
              {
                sb = item.Substring(1);
                state = 1;
                break;
              }
              lst.Add(Welnovel.Controls.Common.Utils.ReplaceEx(item, "\"", ""));
              break;
            case 1:
              // The space removed by Split is put back before each following token. Repeated
              // spaces give empty tokens, so they come back as extra spaces.
              sb += " ";
              if (item.EndsWith("\""))
              {
                state = 0;
                lst.Add(sb + item.Substring(0, item.Length - 1));
                sb = null;
              }
              else
              {
                sb += item;
              }
              break;
          }
        }
        // A quote never closed still yields its collected text as the last argument. After a
        // closed quote sb is null and nothing is added.
        if (!string.IsNullOrEmpty(sb))
          lst.Add(sb);
        commandParams = lst.ToArray();
        return res;
      }
      catch (Exception e)
      {
        StaticLog.Log(e, false);
        return null;
      }
    }
    [Localizable(false)]
    private void AddCommand([Localizable(false)]string name, string description, Action<string[]> action)
    {
      _consoleCommands.Add(new ConsoleCommand(name, description, action));
    }
    #endregion


    /// <summary>
    /// Creates the layout objects and the lazy factories for the child controls. Most factories
    /// register their control only when the value is first requested.
    /// </summary>
    private void CreateControls()
    {
      _upAndDown = new Lazy<object>(() => new UpAndDown());
      _downAndUp = new Lazy<object>(() => new DownAndUp());
      _leftAndRight = new Lazy<object>(() => new LeftAndRight());
      _rightAndLeft = new Lazy<object>(() => new RightAndLeft());
      _upAndDownAndRight = new Lazy<object>(() => new UpAndDownAndRight());
      _upOnly = new Lazy<object>(() => new UpOnly());
      _downOnly = new Lazy<object>(() => new DownOnly());

      _mediumLeftControl = new ViewControl();
      _shortLeftControl = new ShortViewControl();

      _viewType = ViewType.Information;
      // While isCreating is true, the stored view type is applied to _viewType; it is cleared at
      // the end so later storage loads do not override the view chosen at run time.
      bool isCreating = true;
      Storage.UniversalStorage.Register("Analytic31ViewType", () => _viewType,
        a =>
        {
          if (isCreating)
            _viewType = (ViewType)a;
        }, null);
      // Whatever the storage load produced, a view type not in the allowed set falls back to
      // Information.
      if (!_allowedViewTypes.Contains(_viewType)) _viewType = ViewType.Information;

      _processing = new Lazy<IAnalytic31ViewControl>(() => Register(new ProcessingEx()));

      AddToLazy(_processing);
      _components = new Lazy<IAnalytic31ViewControl>(() => Register(new ComponentsTableEx().SetDataGridProps("#ComponentsTable", LanguageProperies.Analytic31View_CreateControls_Компоненты, StorageType.MSDSettings)));
      AddToLazy(_components);
      _grad = new Lazy<IAnalytic31ViewControl>(() => Register(new Graduation()));
      AddToLazy(_grad);
      _resultTable = new Lazy<IAnalytic31ViewControl>(() => Register(new ResultTableEx().SetDataGridProps("#ResultTable", StorageType.MSDSettings)));
      AddToLazy(_resultTable);
      _resultMiddle = new Lazy<IAnalytic31ViewControl>(() => Register(new CalcMiddleResultEx().SetDataGridProps("ResultMiddle", StorageType.MSDSettings)));
      AddToLazy(_resultMiddle);
      _report = new Lazy<IAnalytic31ViewControl>(() => Register(new SmartReport()));
      AddToLazy(_report);

      _channelTable = new Lazy<IAnalytic31ViewControl>(() => Register(new ChannelTableEx().SetDataGridProps("#ChannelTable",
        LanguageProperies.Analytic31View_CreateControls_Каналы, StorageType.MSDSettings)));
      AddToLazy(_channelTable);
      _modeAndConfigEx = new Lazy<IAnalytic31ViewControl>(() => Register(new ModeAndConfigEx()));
      AddToLazy(_modeAndConfigEx);

      // On first use the graph is created and registered, becomes the marker control of
      // GraphMarkers, and starts sending marker events to this view.
      _graph = new Lazy<IAnalytic31GraphControl>(() =>
      {
        var tmp = new GraphEx { Id = Prefixs.Graph, AdditionCommands = AdditionCommands }.SetCanEditDelegate(UserRights.CanGraphEdit);
        tmp.BindActiveTriangle(ActiveTriangleProperty, this);
        Register(tmp);
        GraphMarkers.Instance.MarkerControl = tmp;
        tmp.OnMarker += graphEx_OnMarker;
        return tmp;
      });

      _graph3D = new Lazy<IAnalytic31Graph3DControl>(() =>
      {
        var tmp = new Graph3DEx();
        tmp.SetId(Prefixs.PDAGraph, Storage.ProjectStorage);
        return Register(tmp);
      });

      _msdComponents = new Lazy<IAnalytic31ViewControl>(() => new MSDComponentGraphEx() { GetAddChannels = GetAddChannels, FindPeak = FindSupportPeakEx, SavePeaks = MSDComponentsCommon.SaveUserSupportPeaks });
      // The spectrum control takes the project's spectrum settings at the moment it is first
      // created.
      _msdSpectr = new Lazy<IAnalytic31SpectrControl>(() =>
      {
        var tmp = Register(new SpectrEx());
        tmp.SpectrSettings = StorageUI.ProjectSettings.SpectrSettings;
        return tmp;
      });
      _msdQuality = new Lazy<IAnalytic31ViewControl>(() => Register(new QualityResultEx { SynchroGraphSettings = StorageUI.ProjectSettings.SynchroGraphSettings }));
      AddToLazy(_msdQuality);

      // ViewScale follows the GUI object's ViewScale one way; changes never flow back to the
      // source.
      BindingOperations.SetBinding(this, ViewScaleProperty, new Binding("ViewScale") { Source = UserControlClasses.Gui, Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

      DataGridExtension.OnCreateDefaultDataGridContextMenu += DataGridExtension_OnCreateDefaultDataGridContextMenu;
      SetupViews();
      // Runs while isCreating is still true, before the reset at the end, so these calls see the
      // view type read from storage.
      SetupView();
      // Called directly so the initial scale is applied even if the binding raises no change.
      OnViewScaleChanged();
      isCreating = false;
    }


    /// <summary>
    /// Extra channels for a peak are looked up in the view's MsdData.
    /// </summary>
    private Channel[] GetAddChannels(Peak peak)
    {
      return MSDComponentsV2.GetAddChannels(peak, MsdData);
    }

    private Peak FindSupportPeakEx(Channel channel, Peak component, double mass, double time)
    {
      // Uses the chromatogram that owns the component, or the package's chromatogram when the
      // component has no such owner.
      var chrom = component.FindOwner<Welnovel.Chromatogram.Model.Chromatogram>() ?? ChromatogramPackage.Chromatogram;
      return MSDComponentsV2.FindSupportPeak(Storage.ProjectSettings.OnlinePeakFindSettings, chrom, channel, component, mass, time, null);
    }


    private void DataGridExtension_OnCreateDefaultDataGridContextMenu()
    {
      // Every lazy control is created before the default data grid context menu is built.
      InitAllLazy();
    }

    /// <summary>
    /// A static property-changed callback that forwards to the instance handler of the view whose
    /// property changed.
    /// </summary>
    private static void ViewScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((Analytic31View)d).OnViewScaleChanged();
    }

    public ViewScale ViewScale
    {
      get { return (ViewScale)GetValue(ViewScaleProperty); }
      set { SetValue(ViewScaleProperty, value); }
    }

    /// <summary>
    /// Reading or setting this creates the graph control if it does not exist yet, because both go
    /// through `_graph.Value`.
    /// </summary>
    public Channel ActiveChannel
    {
      get { return _graph.Value.ActiveChannel; }
      set { _graph.Value.ActiveChannel = value; }
    }
  }
}
