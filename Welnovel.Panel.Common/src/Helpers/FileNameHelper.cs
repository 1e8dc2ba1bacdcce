/*
 * Forwards open-file prompts to an installed delegate; calling before it is set throws
 * NullReferenceException.
 */
using System;

namespace Welnovel.Panel.Common.Helpers
{
  public class FileNameHelper
  {
    public static Func<string, string, string> GetOpenFileNameDelegate { get; set; }

    public static string GetOpenFileName(string initialDir, string title)
    {
      return GetOpenFileNameDelegate(initialDir, title);
    }
  }
}
