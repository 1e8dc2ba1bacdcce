/*
 * Process-wide string settings persisted as a serialized dictionary in GlobalSettings.xml under
 * the app folder. The file is loaded once in the constructor. Each indexer write notifies
 * listeners with an empty property name, meaning all properties, and restarts a one-shot
 * one-second timer that saves the whole dictionary, so a burst of writes produces one save one
 * second after the last.
 */
using System;
using System.IO;
using System.Threading;
using Welnovel.Converter.Logger;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.Common.Helpers
{
  public class GlobalStorage : NotifyPropertyChanged
  {
    #region Fields

    private const string FileName = "GlobalSettings.xml";

    #endregion

    #region Singleton

    private static GlobalStorage _instance;
    public static GlobalStorage Instance => _instance ?? (_instance = new GlobalStorage());
    #endregion

    #region ctor

    private GlobalStorage()
    {
      // Field initializers run before this body, so if the file is absent or fails to load, the
      // empty dictionary stays in use and the failure is only logged.
      Restore();
      _storeTimer = new Timer(state => Store());
    }

    #endregion

    #region Internal Methods

    private void Restore()
    {
      var path = GetFileName();
      try
      {
        if (File.Exists(path))
          _innerStorage = Primitives.Helpers.Serializer.DeserializeFromFile<SerializableDictionary<string, string>>(path);
      }
      catch (Exception ex)
      {
        EventsLogger.Error(this, ex,"{6383cffb-a206-4e10-8a28-eff3ccdaf18a}");
      }
    }

    private void Store()
    {
      var path = GetFileName();
      try
      {
        // Runs on a timer thread, and a failed save is only logged, so no caller ever sees the
        // error.
        Primitives.Helpers.Serializer.SerializeToFile(_innerStorage, path);
      }
      catch (Exception ex)
      {
        EventsLogger.Error(this, ex, "{28fc85a4-669c-42bc-8865-0e39f3f47718}");
      }
    }

    #endregion

    #region Storage Methods/ idexer

    public string this[string key]
    {
      get
      {
        // The dictionary's indexer gives null for a missing key.
        return _innerStorage[key];
      }
      set
      {
        _innerStorage[key] = value;
        RaisePropertyChanged(String.Empty);
        // A period of 0 makes the timer fire once; each write pushes the save back by another
        // second.
        _storeTimer.Change(1000, 0);
      }
    }

    private static string GetFileName()
    {
      // Creates the app folder when missing, so both loading and saving can rely on it.
      var appFolder = PathHelper.GetAppFolder();
      if (!Directory.Exists(appFolder))
        Directory.CreateDirectory(appFolder);

      return Path.Combine(appFolder, FileName);
    }
    #endregion

    private SerializableDictionary<string, string> _innerStorage = new SerializableDictionary<string, string>();
    private readonly Timer _storeTimer;

    public void SetDefault(string key, string value)
    {
      // Only a null or empty value is replaced: an existing "x" is kept, while "" gets overwritten
      // and triggers a save.
      if (!String.IsNullOrEmpty(this[key]))
        return;

      this[key] = value;
    }
  }
}
