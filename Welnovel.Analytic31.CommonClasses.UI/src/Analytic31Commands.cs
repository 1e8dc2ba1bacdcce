/*
 * A static registry that lets a command be looked up by its Analytic31CommandType. It holds at
 * most one command per type and never stores Undefined ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    public static class Analytic31Commands
    {
        private static readonly List<IAnalytic31Command> RegisteredCommand = new List<IAnalytic31Command>();

        public static void RegisterCommand(IAnalytic31Command command)
        {
            if (command.Type == Analytic31CommandType.Undefined) return;
            // A second command with an already registered type throws Analytic31Exception, and the
            // first one stays registered.
            if (RegisteredCommand.Any(a => a.Type == command.Type))
            {
                throw new Analytic31Exception("Команда с таким идентификатором уже зарегестрирована " + command.Type);
            }
            RegisteredCommand.Add(command);
        }

        public static IAnalytic31Command GetCommand(Analytic31CommandType type)
        {
            // Returns null when no command of that type is registered.
            return RegisteredCommand.FirstOrDefault(a => a.Type == type);
        }
    }
}
