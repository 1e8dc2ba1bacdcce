/*
 * Holds the four add and remove commands for vials and modes, each forwarding its execute and
 * can-execute calls to the static Sequence or Mode control. Those two fields start null, and every
 * can-execute check returns false until the plugin assigns them. The static constructor builds the
 * commands and then attaches icon brushes looked up by resource key.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows;
using AsHeadSpaceSPME.Properties;
using AsHeadSpaceSPME.UserControls;
using ASCommon.Classes;
using Welnovel.Panel.Periphery.Common;

#endregion

namespace AsHeadSpaceSPME {
  public static class SPMECommands {
    #region Properties: Public

    public static PluginCommandEx AddVial {
      get;
      private set;
    }

    public static PluginCommandEx RemoveVial {
      get;
      private set;
    }

    public static PluginCommandEx AddMode {
      get;
      private set;
    }

    public static PluginCommandEx RemoveMode {
      get;
      private set;
    }

    #endregion

    #region Constructors

    static SPMECommands() {
      // Only the vial commands get a tooltip text from resources; the mode commands are built
      // without one.
      AddVial = new PluginCommandEx("+", AddVialExecuted, AddVialCanExecute, Resources.SPMECommands_SPMECommands_Добавить_анализ);
      RemoveVial = new PluginCommandEx("-", RemoveVialExecuted, RemoveVialCanExecute, Resources.SPMECommands_SPMECommands_Удалить_анализ);
      AddMode = new PluginCommandEx("+", AddModeExecuted, AddModeCanExecute);
      RemoveMode = new PluginCommandEx("-", RemoveModeExecuted, RemoveModeCanExecute);
      SetupIcon(AddVial, "AddInstrSmallIcon", "AddInstrSmallDisabledIcon");
      SetupIcon(RemoveVial, "DeleteRowSmallIcon", "DeleteRowSmallDisabledIcon");
      SetupIcon(AddMode, "AddInstrSmallIcon", "AddInstrSmallDisabledIcon");
      SetupIcon(RemoveMode, "DeleteRowSmallIcon", "DeleteRowSmallDisabledIcon");
    }

    #endregion

    /// <summary>
    /// Assigned by the plugin constructor; until then every CanExecute here returns false, and the
    /// Executed handlers call straight into these fields.
    /// </summary>
    public static Sequence Sequence;
    public static Mode Mode;

    #region Methods: Private

    private static bool RemoveVialCanExecute(object obj) {
      return Sequence != null && Sequence.RemoveVialCanExecute(obj);
    }

    private static void RemoveVialExecuted(object obj) {
      Sequence.RemoveVialExecuted(obj);
    }

    private static bool AddVialCanExecute(object obj) {
      return Sequence != null && Sequence.AddVialCanExecute(obj);
    }

    private static void AddVialExecuted(object obj) {
      Sequence.AddVialExecuted(obj);
    }

    private static bool RemoveModeCanExecute(object obj) {
      return Mode != null && Mode.RemoveModeCanExecute(obj);
    }

    private static void RemoveModeExecuted(object obj) {
      Mode.RemoveModeExecuted(obj);
    }

    private static bool AddModeCanExecute(object obj) {
      return Mode != null && Mode.AddModeCanExecute(obj);
    }

    private static void AddModeExecuted(object obj) {
      Mode.AddModeExecuted(obj);
    }

    #endregion

    #region Methods: Public

    /// <summary>
    /// Looks each key up in the application resources; a missing key or a resource that is not a
    /// Brush leaves the icon null, and any exception is swallowed so the command keeps running
    /// without icons.
    /// </summary>
    [Localizable(false)]
    public static void SetupIcon(PluginCommand command, string icon, string disableIcon) {
      try {
        command.Icon = Application.Current.TryFindResource(icon) as System.Windows.Media.Brush;
        command.DisabledIcon = Application.Current.TryFindResource(disableIcon) as System.Windows.Media.Brush;
      }
      catch(Exception) {
      }
    }

    #endregion
  }
}
