/*
 * Holds four shared toolbar commands: add vial, remove vial, add mode and remove mode. Each
 * command's execute and can-execute calls are forwarded to whichever Sequence and Mode controls
 * are stored in the two static fields. The static constructor creates all four commands first and
 * then attaches their icons. While a field is null, the matching can-execute handlers return
 * false; the executed handlers call through to the field without checking it.
 */
using System;
using System.Windows;
using ASCommon.Classes;
using Welnovel.Panel.Periphery.TDS.Classes;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.TDS.UserControls;

namespace Welnovel.Panel.Periphery.TDS.Classes
{
    public static class TDSCommands
    {


        /// <summary>
        /// Target of the vial commands. MethodIdTo also reads this field's Model, so its
        /// conversions return the error text until the field is set.
        /// </summary>
        public static Sequence Sequence;
        /// <summary>
        /// Target of the mode commands; the Alt-click handler in Sequence sets its Method and then
        /// activates it.
        /// </summary>
        public static Mode Mode;


        #region AddSample

        public static PluginCommandEx AddVial { get; private set; }

        #endregion

        #region DeleteSamples

        public static PluginCommandEx RemoveVial { get; private set; }

        #endregion

        #region AddMode

        public static PluginCommandEx AddMode { get; private set; }

        #endregion

        #region RemoveMode

        public static PluginCommandEx RemoveMode { get; private set; }

        #endregion


        #region .ctor

        static TDSCommands()
        {
            AddVial = new PluginCommandEx("+",
                                            AddVialExecuted,
                                            AddVialCanExecute, 
                                            "Добавить анализ");

            RemoveVial = new PluginCommandEx("-",
                                            RemoveVialExecuted,
                                            RemoveVialCanExecute, 
                                            "Удалить анализ");

            AddMode = new PluginCommandEx("+",
                                            AddModeExecuted,
                                            AddModeCanExecute,
                                            null);

            RemoveMode = new PluginCommandEx("-",
                                            RemoveModeExecuted,
                                            RemoveModeCanExecute,
                                            null);
            // Icons are attached only after all four commands exist, because SetupIcon writes to
            // the command objects. Both add commands share one icon pair and both remove commands
            // share the other.
            SetupIcon(AddVial, "AddInstrSmallIcon", "AddInstrSmallDisabledIcon");
            SetupIcon(RemoveVial, "DeleteRowSmallIcon", "DeleteRowSmallDisabledIcon");
            SetupIcon(AddMode, "AddInstrSmallIcon", "AddInstrSmallDisabledIcon");
            SetupIcon(RemoveMode, "DeleteRowSmallIcon", "DeleteRowSmallDisabledIcon");

        }
        #endregion

        #region Sequence

        /// <summary>
        /// Needs a Sequence control and leaves the rest of the decision to it; the other three
        /// can-execute handlers follow the same pattern with their own field.
        /// </summary>
        private static bool RemoveVialCanExecute(object obj)
        {
            return Sequence != null && Sequence.RemoveVialCanExecute(obj);
        }

        private static void RemoveVialExecuted(object obj)
        {
            Sequence.RemoveVialExecuted(obj);
        }

        private static bool AddVialCanExecute(object obj)
        {
            return Sequence != null && Sequence.AddVialCanExecute(obj);
        }

        private static void AddVialExecuted(object obj)
        {
            Sequence.AddVialExecuted(obj);
        }
        #endregion

        #region Mode


        private static bool RemoveModeCanExecute(object obj)
        {
            return Mode != null && Mode.RemoveModeCanExecute(obj);
        }

        private static void RemoveModeExecuted(object obj)
        {
            Mode.RemoveModeExecuted(obj);
        }

        private static bool AddModeCanExecute(object obj)
        {
            return Mode != null && Mode.AddModeCanExecute(obj);
        }

        private static void AddModeExecuted(object obj)
        {
            Mode.AddModeExecuted(obj);
        }
        #endregion



        #region Icon


        /// <summary>
        /// Looks up both brushes in the application resources. A missing key, or a resource that is
        /// not a Brush, leaves that icon null. Any exception, such as Application.Current being
        /// null when no WPF Application runs, is swallowed and the command keeps the icons it
        /// already had.
        /// </summary>
        [System.ComponentModel.Localizable(false)]

        public static void SetupIcon(PluginCommand command, string icon, string disableIcon)
        {
            try
            {
                command.Icon = Application.Current.TryFindResource(icon) as System.Windows.Media.Brush;
                command.DisabledIcon = Application.Current.TryFindResource(disableIcon) as System.Windows.Media.Brush;
            }
            catch (Exception) { }
        }

        #endregion
    }
}
