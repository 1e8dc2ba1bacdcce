/*
 * Holds injectable process-launching callbacks and process-wide flags. Until Init runs, Execute
 * returns false, ExecuteAsync returns -1 and IsActive is false. Init replaces all three at once,
 * so passing null for any of them makes that call throw.
 */
using System;

namespace Welnovel.Panel.Common.Helpers
{
  public static class GlobalExecutorHelper
  {
    private static Func<string, string, int, bool> _execute = (s, s1, arg3) => false;
    private static Func<string, string, int> _executeAsync = (s, s1) => -1;
    private static Func<bool> _isActive = () => false;

    public static void Init(Func<string, string, int, bool> execute, Func<string, string, int> executeAsync, Func<bool> isActive)
    {
      _execute = execute;
      _executeAsync = executeAsync;
      _isActive = isActive;
    }

    public static bool Execute(string fileName, string args, int waitForExit)
    {
      return _execute(fileName, args, waitForExit);
    }

    public static int ExecuteAsync(string fileName, string args)
    {
      return _executeAsync(fileName, args);
    }

    public static bool IsActive
    {
      get { return _isActive(); }
    }
  }

  public static class Flags
  {
    /// <summary>
    /// Defaults to true, while IsTablet starts false and LogSuffix null.
    /// </summary>
    private static bool isWindows = true;

    public static bool IsTablet { get; set; }
    public static bool IsWindows { get { return isWindows; } set { isWindows = value; } }
    public static string LogSuffix { get; set; }
  }
}
