/*
 * Holds the plugin's toolbar commands as static instances built once in the static constructor,
 * each pairing an execute handler with a can-execute check. Adding and removing vials and
 * compiling pass straight to the shared Sequence, which must be assigned before these commands can
 * run. The clipboard commands move the plugin's serialized state in and out through
 * ASStatic.Plugin.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ASCommon.Classes;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;
using Welnovel.Panel.Periphery.ASHeadSpace.UserControls;
using Welnovel.Panel.Periphery.Common;

// ReSharper disable once CheckNamespace
namespace Welnovel.Panel.Periphery.ASHeadSpace {
	public static class ASHeadSpaceCommands {
		public static Sequence Sequence { get; set; }
		public static PluginCommandEx AddVial { get; private set; }
		public static PluginCommandEx RemoveVial { get; private set; }
		public static PluginCommandEx CompileToClipboard { get; private set; }
		public static PluginCommandEx ModelToClipboard { get; private set; }
		public static PluginCommandEx ModelFromClipboard { get; private set; }

		[Localizable(false)]
		public static void SetupIcon(PluginCommand command, string icon, string disableIcon) {
			try {
				command.Icon = Application.Current.TryFindResource(icon) as Brush;
				command.DisabledIcon = Application.Current.TryFindResource(disableIcon) as Brush;
			}
			catch (System.Exception) {
			}
		}

		static ASHeadSpaceCommands() {
			AddVial = new PluginCommandEx("+", AddVialExecuted, AddVialCanExecute, Resources.ASHeadSpaceCommands_AddVial);
			RemoveVial = new PluginCommandEx("-", RemoveVialExecuted, RemoveVialCanExecute, Resources.ASHeadSpaceCommands_RemoveVial);
			// The \r\n breaks split each caption over four lines, and these three commands are
			// flagged as admin commands.
			CompileToClipboard = new PluginCommandEx("Скомпи\r\nлировать\r\nв буфер\r\nобмена", CompileToClipboardExecuted, CompileToClipboardCanExecuted,
				Resources.ASHeadSpaceCommands_Compile) {AdminCommand = true};
			ModelToClipboard = new PluginCommandEx("Копировать\r\nрежим\r\nв буфер\r\nобмена", ModelToClipboardExecuted, ModelToClipboardCanExecute,
				Resources.ASHeadSpaceCommands_ModelToClipboard) {AdminCommand = true};
			ModelFromClipboard = new PluginCommandEx("Вставить\r\nрежим\r\nиз буфера\r\nобмена", ModelFromClipboardExecuted, ModelFromClipboardCanExecute,
				Resources.ASHeadSpaceCommands_ModelFromClipboard) {AdminCommand = true};

			CompileToClipboard.CreateIcon(Colors.Blue, Colors.White);
			ModelToClipboard.CreateIcon(Colors.DeepSkyBlue);
			ModelFromClipboard.CreateIcon(Colors.Pink);

			// Add and remove use icons from the application's resources, while the three admin
			// commands draw their own coloured icons.
			SetupIcon(AddVial, "AddInstrSmallIcon", "AddInstrSmallDisabledIcon");
			SetupIcon(RemoveVial, "DeleteRowSmallIcon", "DeleteRowSmallDisabledIcon");
		}

		#region ModelFromClipboard

		private static bool ModelFromClipboardCanExecute(object parameter) {
			// Pasting a mode also needs adding a vial to be allowed, so it stays disabled whenever
			// Sequence is unset.
			return ASStatic.Plugin != null && AddVialCanExecute(parameter);
		}

		private static void ModelFromClipboardExecuted(object parameter) {
			if (ASStatic.Plugin == null)
				return;

			// The text is loaded into a scratch ASModel only to check it. The plugin receives the
			// original string, and only when that load succeeds.
			var value = Clipboard.GetText();
			var model = new ASModel();
			if (model.LoadFromBase64String(value))
				ASStatic.Plugin.SetState(value, false);
		}

		#endregion ModelFromClipboard

		#region ModelToClipboard

		private static bool ModelToClipboardCanExecute(object parameter) {
			return ASStatic.Plugin != null;
		}

		private static void ModelToClipboardExecuted(object parameter) {
			if (ASStatic.Plugin == null)
				return;

			var state = ASStatic.Plugin.GetState();
			// Clipboard.SetText rejects null, so an absent state becomes an empty string.
			Clipboard.SetText(state ?? string.Empty);
		}

		#endregion ModelToClipboard

		#region Compile

		private static bool CompileToClipboardCanExecuted(object parameter) {
			return Sequence != null;
		}

		private static void CompileToClipboardExecuted(object parameter) {
			// This handler and the vial handlers use Sequence without a null check, so they rely
			// on their can-execute check having found it set.
			Sequence.CompileToClipboard();
		}

		#endregion Compile

		#region RemoveVial

		private static void RemoveVialExecuted(object parameter) {
			Sequence.RemoveVialExecuted(parameter);
		}

		private static bool RemoveVialCanExecute(object parameter) {
			if (Sequence == null)
				return false;
			return Sequence.RemoveVialCanExecute(parameter);
		}

		#endregion RemoveVial

		#region AddVial

		private static void AddVialExecuted(object parameter) {
			Sequence.AddVialExecuted(parameter);
		}

		private static bool AddVialCanExecute(object parameter) {
			if (Sequence == null)
				return false;
			return Sequence.AddVialCanExecute(parameter);
		}

		#endregion AddVial

	}
}
