/*
 * Holds the plugin's toolbar commands as static singletons and routes their execute and
 * can-execute checks to the Sequence and Mode controls that the AS2MPlugin constructor stores in
 * the static properties. The static constructor builds every command and its icon once, on first
 * use of the class, so the commands exist before any control is assigned. The can-execute checks
 * for removing vials, adding modes and removing modes return false while their target is still
 * null. The clipboard commands move the plugin state as text through ASStatic.Plugin, and
 * compiling to the clipboard is limited to AS3DU.
 */
using ASCommon.Classes;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.AS2M.UserControls;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.AS2M.Properties;
using System;
using System.Windows;
using System.Windows.Media;

namespace Welnovel.Panel.Periphery.AS2M
{
    public static class AS2MCommands
    {
        /// <summary>
        /// Set by the AS2MPlugin constructor; the vial and compile commands delegate to this
        /// instance.
        /// </summary>
        public static Sequence Sequence { get; set; }
        /// <summary>
        /// Set by the AS2MPlugin constructor; the add and remove mode commands delegate to this
        /// instance.
        /// </summary>
        public static Mode Mode { get; set; }

        public static PluginCommandEx AddVial { get; private set; }
        public static PluginCommandEx RemoveVial { get; private set; }
        public static PluginCommandEx CompileToClipboard { get; private set; }
        public static PluginCommandEx ModelToClipboard { get; private set; }
        public static PluginCommandEx ModelFromClipboard { get; private set; }
        public static PluginCommandEx AddMode { get; private set; }
        public static PluginCommandEx RemoveMode { get; private set; }

        [System.ComponentModel.Localizable(false)]
        public static void SetupIcon(PluginCommand command, string icon, string disableIcon)
        {
            // A resource that is missing or is not a Brush leaves that icon null. An exception
            // here, for example when Application.Current is null, is swallowed so it cannot abort
            // the static constructor.
            try
            {
                command.Icon = Application.Current.TryFindResource(icon) as Brush;
                command.DisabledIcon = Application.Current.TryFindResource(disableIcon) as Brush;
            }
            catch (Exception)
            {
            }
        }

        static AS2MCommands()
        {
            AddVial = new PluginCommandEx("+", AddVialExecuted, AddVialCanExecute, Resources.AS2MCommands_AddVial);
            RemoveVial = new PluginCommandEx("-", RemoveVialExecuted, RemoveVialCanExecute, Resources.AS2MCommands_RemoveVial);
            // The three clipboard commands are marked as admin commands and get generated icons
            // instead of resource icons.
            CompileToClipboard = new PluginCommandEx("Скомпи\r\nлировать\r\nв буфер\r\nобмена", CompileToClipboardExecuted, CompileToClipboardCanExecuted, Resources.AS2MCommands_Compile) { AdminCommand = true };
            ModelToClipboard = new PluginCommandEx("Копировать\r\nрежим\r\nв буфер\r\nобмена", ModelToClipboardExecuted, ModelToClipboardCanExecute, "Копировать режим в буфер обмена") { AdminCommand = true };
            ModelFromClipboard = new PluginCommandEx("Вставить\r\nрежим\r\nиз буфера\r\nобмена", ModelFromClipboardExecuted, ModelFromClipboardCanExecute, "Вставить режим из буфера обмена") { AdminCommand = true };
            CompileToClipboard.CreateIcon(Colors.Blue, Colors.White);
            ModelToClipboard.CreateIcon(Colors.DeepSkyBlue);
            ModelFromClipboard.CreateIcon(Colors.Pink);

            AddMode = new PluginCommandEx("+", AddModeExecuted, AddModeCanExecute, Resources.AS2MCommands_AddMode);
            RemoveMode = new PluginCommandEx("-", RemoveModeExecuted, RemoveModeCanExecute, Resources.AS2MCommands_RemoveMode);

            // The add and remove buttons for vials and for modes share the same pair of resource
            // icons.
            SetupIcon(AddVial, "AddInstrSmallIcon", "AddInstrSmallDisabledIcon");
            SetupIcon(RemoveVial, "DeleteRowSmallIcon", "DeleteRowSmallDisabledIcon");

            SetupIcon(AddMode, "AddInstrSmallIcon", "AddInstrSmallDisabledIcon");
            SetupIcon(RemoveMode, "DeleteRowSmallIcon", "DeleteRowSmallDisabledIcon");
        }

        #region ModelFromClipboard

        private static bool ModelFromClipboardCanExecute(object obj)
        {
            // Pasting a mode is offered only while the sequence would also allow adding a vial.
            return ASStatic.Plugin != null && AddVialCanExecute(obj);
        }

        private static void ModelFromClipboardExecuted(object obj)
        {
            if (ASStatic.Plugin == null)
                return;
            // The clipboard text is first parsed into a throwaway model. Only if that succeeds is
            // the same raw text handed to the plugin, so unparsable clipboard content leaves the
            // current state untouched.
            var state = Clipboard.GetText();
            if (new AS2Model().LoadFromBase64String(state))
                ASStatic.Plugin.SetState(state, false);
        }

        #endregion ModelFromClipboard

        #region ModelToClipboard

        private static bool ModelToClipboardCanExecute(object obj)
        {
            return ASStatic.Plugin != null;
        }

        private static void ModelToClipboardExecuted(object obj)
        {
            if (ASStatic.Plugin == null)
                return;

            // Copies the plugin's current state string, the same text format that
            // ModelFromClipboardExecuted accepts.
            Clipboard.SetText(ASStatic.Plugin.GetState());
        }

        #endregion ModelToClipboard

        #region CompileToClipboard

        private static bool CompileToClipboardCanExecuted(object obj)
        {
            // Compiling to the clipboard is offered only on AS3DU, once Sequence is assigned.
            return Sequence != null && ASStatic.Config.ASType == ASType.AS3DU;
        }

        private static void CompileToClipboardExecuted(object obj)
        {
            Sequence.CompileToClipboard();
        }

        #endregion CompileToClipboard

        #region RemoveMode

        private static bool RemoveModeCanExecute(object parameter)
        {
            // Mode stays null until the plugin constructor assigns it, so the command is disabled
            // until then.
            if (Mode == null)
                return false;
            return Mode.RemoveModeCanExecute(parameter);
        }

        private static void RemoveModeExecuted(object parameter)
        {
            Mode.RemoveModeExecuted(parameter);
        }

        #endregion RemoveMode

        #region AddMode

        private static bool AddModeCanExecute(object parameter)
        {
            if (Mode == null)
                return false;
            return Mode.AddModeCanExecuted(parameter);
        }

        private static void AddModeExecuted(object parameter)
        {
            Mode.AddModeExecuted();
        }

        #endregion AddMode

        #region RemoveVial

        private static void RemoveVialExecuted(object parameter)
        {
            Sequence.RemoveVialExecuted(parameter);
        }

        private static bool RemoveVialCanExecute(object parameter)
        {
            if (Sequence == null)
                return false;
            return Sequence.RemoveVialCanExecute(parameter);
        }

        #endregion RemoveVial

        #region AddVial

        private static void AddVialExecuted(object parameter)
        {
            Sequence.AddVialExecuted(parameter);
        }

        private static bool AddVialCanExecute(object parameter)
        {
            return Sequence.AddVialCanExecute(parameter);
        }

        #endregion AddVial
    }
}
