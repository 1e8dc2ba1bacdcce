/*
 * Splits a panel command string at the first '@' into a command word and an argument, and maps the
 * word to a PanelCommands value.
 */
using System;
using Welnovel.Analytic31.CommonClasses.Connection;

namespace Welnovel.Analytic31.CommonClasses
{
	public class PanelCommandArgs
	{
		public static string[] GetCommands(string command)
		{
			if (string.IsNullOrEmpty(command))
				return new string[0];
			int index = command.IndexOf('@');
			// Since index must be above 0, "setreject@5" gives ["setreject","5"], while "@x" stays
			// ["@x"].
			return index > 0
								 ? new[] { command.Substring(0, index), command.Substring(index + 1) }
								 : new[] { command };
		}

		public PanelCommandArgs(string command)
		{
			StringCommand = command;
			// "show" must match the whole string; "setreject" is checked only before '@'. If
			// neither matches, Command keeps its default value.
			if (Utils.IsSame(command, "show"))
				Command = PanelCommands.Show;
			var commands = GetCommands(command);
			if (commands.Length > 0 && Utils.IsSame(commands[0], "setreject"))
			{
				Command = PanelCommands.SetReject;
				CommandArgs = commands.Length > 1 ? commands[1] : "";
			}
		}

		public PanelCommands Command { get; private set; }

		public string StringCommand { get; private set; }

		public string CommandArgs { get; private set; }

		public bool? IsProcessed { get; set; }

	}
}
