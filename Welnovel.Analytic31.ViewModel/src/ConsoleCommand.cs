/*
 * Holds a named console command, its description and the action called with the argument array;
 * all are fixed at construction.
 */
using System;

namespace Welnovel.Analytic31.ViewModel
{
    internal class ConsoleCommand
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public Action<string[]> Action { get; private set; }

        public ConsoleCommand(string text, string description, Action<string[]> action)
        {
            Name = text;
            Description = description;
            Action = action;
        }
    }
}
