/*
 * Keeps a list of command strings inside each plugin data's calculation info dictionary, stored
 * under one fixed key and created when missing. Adding a command drops entries equal to the bare
 * command, then appends it, with any parameter joined by a null character. The parse method splits
 * that character back out.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic3.ProcessCommand
{
    /// <summary>
    ///     解析命令类
    /// </summary>
    public static class Analytic3ProcessCommand
    {
        /// <summary>
        /// One lock shared across all plugin data. Monitor locks are reentrant, so the add and
        /// clear methods can call the getter while already holding it.
        /// </summary>
        private static readonly object _lockObject = new object();
        public const string ProcessCommand = "ProcessCommand";

        /// <summary>
        ///     添加命令
        /// </summary>
        public static void AddCommand(PluginData pluginData, string command, string commandParameter = null)
        {
            lock (_lockObject)
            {
                var commandsList = GetCommandsList(pluginData);
                while (commandsList.Contains(command))
                {
                    commandsList.Remove(command);
                }
                var comm = command;
                if (!string.IsNullOrEmpty(commandParameter))
                {
                    // For example, "StopPlanner" with parameter "x" is stored as "StopPlanner\0x".
                    comm = comm + "\0" + commandParameter;
                }

                commandsList.Add(comm);
            }
        }

        /// <summary>
        ///     清空命令列表
        /// </summary>
        public static void ClearCommandList(PluginData pluginData)
        {
            lock (_lockObject)
            {
                var commandsList = GetCommandsList(pluginData);
                commandsList.Clear();
            }
        }

        /// <summary>
        ///     获取命令列表
        /// </summary>
        public static List<string> GetCommandsList(PluginData pluginData)
        {
            lock (_lockObject)
            {
                List<string> commandsList = null;
                object tempObject;
                if (pluginData.CalculationInfo.TryGetValue(ProcessCommand, out tempObject))
                {
                    commandsList = tempObject as List<string>;
                }
                if (commandsList == null)
                {
                    commandsList = new List<string>();
                }
                // Writing the key back replaces a missing or non-list value, so later calls get
                // this same list instance.
                pluginData.CalculationInfo[ProcessCommand] = commandsList;

                return commandsList;
            }
        }

        /// <summary>
        ///     解析命令和参数，返回命令和参数列表
        /// </summary>
        public static List<string> ParseCommandWithParameters(string command)
        {
            // "StopPlanner\0x" yields ["StopPlanner", "x"]; a command without a parameter yields a
            // one-element list.
            return command.Split('\0').ToList();
        }
    }
}
