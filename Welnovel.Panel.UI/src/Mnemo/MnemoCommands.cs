/*
 * Defines three shared routed UI commands, for state, mode and configuration, whose display text
 * comes from the localized resources.
 */
using System.Windows.Input;
using Welnovel.Panel.UI.Properties;

namespace Welnovel.Panel.UI.Mnemo
{
	public static class MnemoCommands
	{
		/// <summary>
		/// Created once in a static initializer, so every binding that names the command refers to
		/// the same instance.
		/// </summary>
		private static readonly RoutedUICommand _commandState = new RoutedUICommand { Text = Resources.MnemoCommands_State };
		public static RoutedUICommand CommandState
		{
			get { return _commandState; }
		}
		private static readonly RoutedUICommand _commandRegime = new RoutedUICommand { Text = Resources.MnemoCommands_Mode };
		public static RoutedUICommand CommandRegime
		{
			get { return _commandRegime; }
		}
		private static readonly RoutedUICommand _commandConfig = new RoutedUICommand { Text = Resources.MnemoCommands_Config };
		public static RoutedUICommand CommandConfig
		{
			get { return _commandConfig; }
		}
	}
}
