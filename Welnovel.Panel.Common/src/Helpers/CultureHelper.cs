/*
 * Picks the thread culture at startup. The command-line flags are checked in the order Rus, Eng,
 * Chn, and the first one set wins; after them comes a Language value read from HKEY_LOCAL_MACHINE,
 * and otherwise the thread's existing culture is kept. SetCulture applies the choice to both
 * CurrentCulture and CurrentUICulture, passes it to PanelThreadHelper and caches it for
 * CurrentCulture and IsCn.
 */
using System.Globalization;
using System.Threading;
using Welnovel.Panel.Common.Primitives.Helpers;
using Microsoft.Win32;

namespace Welnovel.Panel.Common.Helpers
{
 public static class CultureHelper
 {
  private static CultureInfo _culture = null;

  public static string Ru = "ru-RU";
  public static string En = "en-US";
  public static string Cn = "zh-CN";

  public static CultureInfo AdjustCulture()
  {
   if (CommandLine.Rus)
    return SetCulture(CultureInfo.GetCultureInfo(Ru));

   if (CommandLine.Eng)
    return SetCulture(CultureInfo.GetCultureInfo(En));

   if (CommandLine.Chn)
    return SetCulture(CultureInfo.GetCultureInfo(Cn));

   // SetByRegistry returns false only when the value is absent; SetCulture() with no argument then
   // re-applies the existing thread culture so it still gets cached.
   if (!SetByRegistry())
    return SetCulture();

   // Reached when the registry value exists; if it was not one of the three known codes, nothing
   // was applied and _culture may still be null.
   return Thread.CurrentThread.CurrentCulture;
  }

  /// <summary>
  /// A null argument means "keep the current thread culture but propagate and cache it".
  /// </summary>
  public static CultureInfo SetCulture(CultureInfo culture = null)
  {
   if (culture == null)
    culture = Thread.CurrentThread.CurrentCulture;

   Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = culture;

   PanelThreadHelper.SetCulture(culture);
   _culture = culture;
   return culture;
  }

  private static bool SetByRegistry()
  {
   object culture = null;
   using (RegistryKey local = Registry.LocalMachine)
   using (RegistryKey software = local.OpenSubKey(@"Software\Welnovel\Panels"))
    if (software != null)
     culture = software.GetValue(@"Language");
   if (culture == null)
    return false;

   // Only "eng", "rus" and "chn" are acted on, in any letter case: "RUS" gives ru-RU, while any
   // other non-null value still returns true.
   var cultureName = culture.ToString().ToLower();

   if (string.Equals(cultureName, @"eng", System.StringComparison.InvariantCultureIgnoreCase))
    SetCulture(CultureInfo.GetCultureInfo(En));
   if (string.Equals(cultureName, @"rus", System.StringComparison.InvariantCultureIgnoreCase))
    SetCulture(CultureInfo.GetCultureInfo(Ru));
   if (string.Equals(cultureName, @"chn", System.StringComparison.InvariantCultureIgnoreCase))
    SetCulture(CultureInfo.GetCultureInfo(Cn));

   return true;
  }

  /// <summary>
  /// Writes the value that SetByRegistry reads back on the next AdjustCulture call.
  /// </summary>
  public static void SetRegistryCulture(string culture)
  {
   Welnovel.Globals.Executor.GlobalExecutor.Instance.SetRegistryValue(@"HKEY_LOCAL_MACHINE\Software\Welnovel\Panels\", "Language", culture);
  }

  public static CultureInfo CurrentCulture
  {
   get { return _culture; }
  }

  public static bool IsCn
  {
   get
   {
    // Depends on a prior SetCulture call; while _culture is null this throws
    // NullReferenceException.
    return CurrentCulture.Name == Cn;
   }
  }
 }
}
