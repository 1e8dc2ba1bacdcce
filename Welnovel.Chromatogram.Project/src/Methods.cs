/*
 * Keeps a most-recent-first list of method file paths for one MethodsType, stored one path per
 * line as UTF-8 in a text file under the projects data folder and capped at 10 entries for
 * Favorites or 50 otherwise. Add and Remove edit Items, and Save then rewrites the file under a
 * mutex obtained by name from MutexGenerator. Save also stores a fresh GUID under a per-type key
 * in a GlobalCollection. Instances watching that key reload through GlobalChanged and Load. Load
 * and each edit end in OnChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Project
{
  public class Methods : INotifyPropertyChanged
  {
    /// <summary>
    /// Milliseconds TakeMutex waits; a Load that times out leaves Items as they were and raises no
    /// notification.
    /// </summary>
    private const int MaxMutexTimeOut = 2000;
    private string MethodsRefresh = "Refresh_Faivorites_Methods";
    private string FileName = "FavoritesMethods.txt";
    private int MaxFaivorites = 10;
    private double MaxLoadFileTime = 500.0;

    public event Action GuiChanged;
    public event Action Changed;

    public ObservableCollection<string> Items { get; private set; }
    public MethodsType MethodsType { get; private set; }

    private readonly GlobalCollection _global;
    private readonly Mutex _mutex;
    private string _lastGuid;

    public Methods(MethodsType type)
    {
      MethodsType = type;
      // The Favorites key keeps the spelling Refresh_Faivorites_Methods, while other types insert
      // their enum name.
      MethodsRefresh = string.Format("Refresh_{0}_Methods", type==MethodsType.Favorites ? "Faivorites" : type.ToString());
      FileName = string.Format("{0}Methods.txt", type == MethodsType.Favorites ? "Favorites" : type.ToString());
      // The cap is applied by Add, Load and Save alike; MaxLoadFileTime is the milliseconds Load
      // may spend on checking lines.
      MaxFaivorites = type==MethodsType.Favorites ? 10 : 50;
      MaxLoadFileTime = type==MethodsType.Favorites ? 500 : 2500;
      Items = new ObservableCollection<string>();
      _global = new GlobalCollection("Analytic3", ThreadPriority.Lowest, 4096, 10);
      _global.Changed += GlobalChanged;

      // Favorites uses the base mutex name and every other type appends its enum name, so only
      // instances of one type contend.
      _mutex = type == MethodsType.Favorites
        ? MutexGenerator.Instance.Generate(false, "Analytic3.Methods.Mutex")
        : MutexGenerator.Instance.Generate(false, "Analytic3.Methods.Mutex" + MethodsType.ToString());
      Load();
    }

    public string MethodFileName
    {
      get { return Path.Combine(Analytic3DataPath.Projects, FileName); }
    }

    private void GlobalChanged(object sender, GlobalCollectionEventArgs e)
    {
      // A notification that leaves this key at the GUID already seen, such as a change to another
      // key, causes no reload.
      var newGuid = _global[MethodsRefresh];
      if (newGuid == _lastGuid)
      {
        return;
      }

      _lastGuid = newGuid;
      Load();
    }

    public void Add(string method)
    {
      try
      {
        // Re-adding a path moves it to the front instead of duplicating it; with the Favorites cap
        // of 10, an eleventh path drops the last entry.
        if (Items.Contains(method))
          Items.Remove(method);

        Items.Insert(0, method);
        while (Items.Count > MaxFaivorites)
        {
          Items.Remove(Items.Last());
        }
        Save();
        OnChanged();
      }
      catch (Exception)
      {
      }
    }

    public void Remove(string method)
    {
      try
      {
        // Save runs only when the path was present, but listeners are notified either way.
        if (Items.Contains(method))
        {
          Items.Remove(method);
          Save();
        }

        OnChanged();
      }
      catch (Exception)
      {
      }
    }

    private bool TakeMutex()
    {
      try
      {
        return _mutex.WaitOne(MaxMutexTimeOut);
      }
      catch (AbandonedMutexException)
      {
        // The wait has taken ownership of a mutex its previous holder never released, so the
        // caller goes on and releases it as usual.
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    private void Load()
    {
      bool mutexAcquired = false;
      try
      {
        if (TakeMutex())
        {
          mutexAcquired = true;
          Items.Clear();
          var i = 0;
          var line = string.Empty;

          if (File.Exists(MethodFileName))
          {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            var start = stopwatch.ElapsedMilliseconds;
            using (var reader = new StreamReader(MethodFileName, Encoding.UTF8))
            {
              while ((line = reader.ReadLine()) != null)
              {
                // Lines naming files that no longer exist are skipped and do not count toward the
                // cap.
                if (File.Exists(line))
                {
                  i++;
                  Items.Add(line);
                  if (i >= MaxFaivorites)
                    break;
                }
                // When the time budget runs out, only the entries checked so far are kept.
                if (stopwatch.ElapsedMilliseconds - start > MaxLoadFileTime)
                {
                  break;
                }
              }
            }
          }
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        if (mutexAcquired)
        {
          _mutex.ReleaseMutex();
          // Notification depends only on having held the mutex, so it also fires after a read that
          // threw partway.
          OnChanged();
        }
      }
    }

    private void Save()
    {
      bool mutexAcquired = false;
      try
      {
        if (TakeMutex())
        {
          mutexAcquired = true;
          using (SecureUser.TryImpersonate())
          {
            using (var writer = new StreamWriter(MethodFileName, false, Encoding.UTF8))
            {
              var i = 0;
              foreach (var item in Items)
              {
                i++;
                writer.WriteLine(item);
                if (i >= MaxFaivorites)
                  break;
              }
            }
          }
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        if (mutexAcquired)
          _mutex.ReleaseMutex();

        // The handler is detached while the new GUID is written, so a Changed raised during the
        // assignment does not reload this instance.
        _global.Changed -= GlobalChanged;
        _global[MethodsRefresh] = Guid.NewGuid().ToString();
        _global.Changed += GlobalChanged;
      }
    }

    public object CollectionChanged { get; private set; }

    private void OnChanged()
    {
      // A new object always differs from the previous value, so bindings on CollectionChanged
      // re-evaluate although the list instance is the same.
      CollectionChanged = new Object();
      OnPropertyChanged("CollectionChanged");
      var handler = Changed;
      if (handler != null)
        handler();

      handler = GuiChanged;
      if (handler != null)
        InvokeInGui(handler);
    }

    /// <summary>
    /// Runs the handler on the WPF application's thread; kept apart so that without GUI handlers
    /// no WPF assembly is needed.
    /// </summary>
    private static void InvokeInGui(Action handler)
    {
      Application.Current.Dispatcher.Invoke((Delegate)handler);
    }

    public event PropertyChangedEventHandler PropertyChanged;
    protected void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
