/*
 * Resolves the Analytic 3 data root folder and builds fixed-name subfolders under it. Root is
 * chosen in this order: a non-null TmpRoot, then the cached value, then the "Data" value under
 * HKLM\Software\Welnovel\Analytic30, and finally an "Analytic 3" folder at the root of the Windows
 * drive. Setting Root writes the value to the registry, or deletes it when the value is blank.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace Welnovel.GLPLibrary
{
  /// <summary>
  /// Расположение рабочих данных <see cref="Analytic3"/>
  /// </summary>
  public static class Analytic3DataPath
  {
    const string RegKey = @"Software\Welnovel\Analytic30";
    const string RegVal = "Data";

    /// <summary>
    /// Cached root. Null means the next read of Root consults the registry again.
    /// </summary>
    static string _root;

    static string GetRoot()
    {
      object result = null;
      using (var sub = Registry.LocalMachine.OpenSubKey(RegKey))
      {
        if (sub != null)
        {
          result = sub.GetValue(RegVal);
        }
      }
      if (result == null)
      {
        // If Windows is at C:\Windows, GetPathRoot gives C:\ and the result is "C:\Analytic 3".
        return Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows)), "Analytic 3");
      }
      return result.ToString();
    }

    /// <summary>
    /// Временная директория для отладки
    /// </summary>
    public static string TmpRoot { get; set; }

    /// <summary>
    /// Профиль пользователя
    /// </summary>
    public static string Root
    {
      // TmpRoot wins even over a value just assigned through the setter, because the setter writes
      // only _root.
      get { return TmpRoot ?? _root ?? (_root = GetRoot()); }
      set
      {
        // A blank value removes the registry value (passing false means no error if it is absent)
        // and clears the cache, so the next read falls back to the default.
        if (string.IsNullOrWhiteSpace(value))
        {
          using (var sub = Registry.LocalMachine.OpenSubKey(RegKey, true))
            if (sub != null)
              sub.DeleteValue(RegVal, false);
          _root = null;
          return;
        }
        // Relative input is resolved against the current directory, so the registry always
        // receives an absolute path.
        value = Path.GetFullPath(value);
        using (var sub = Registry.LocalMachine.CreateSubKey(RegKey))
          if (sub != null)
            sub.SetValue(RegVal, value);
        _root = value;
      }
    }

    /// <summary>
    /// Экспериментальные данные
    /// </summary>
    public static string Projects
    {
      get
      {
        // Each subfolder property is recomputed from Root on every call, so a change to TmpRoot or
        // Root applies at once.
        return Path.Combine(Root, "Projects");
      }
    }

    /// <summary>
    /// Справочные данные
    /// </summary>
    public static string References
    {
      get
      {
        return Path.Combine(Root, "References");
      }
    }
    /// <summary>
    /// Отчёты
    /// </summary>
    public static string Reports
    {
      get
      {
        return Path.Combine(Root, "Reports");
      }
    }

    /// <summary>
    /// Шаблоны отчётов
    /// </summary>
    public static string Templates
    {
      get
      {
        return Path.Combine(Root, "Templates");
      }
    }
  }
}
