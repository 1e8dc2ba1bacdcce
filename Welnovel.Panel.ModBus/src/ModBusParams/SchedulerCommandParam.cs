/*
 * Turns a value written to a ushort register into a scheduler command. The low byte selects the
 * command and the high byte gives a zero-based channel. The command is passed to the global
 * command executor. The method returns 51 when no executor is set or the executor reports failure,
 * and 0 otherwise.
 */
using System;
using System.Linq;
using Welnovel.ModBus.Slave;
using Welnovel.Panel.ModBus.Helper;

namespace Welnovel.Panel.ModBus.ModBusParams
{
    public class SchedulerCommandParam : UShortParam
    {
        public override string Description => string.Join(", ", Enum.GetNames(typeof(SchedulerCommand)));

        protected override byte SetValue(ushort value)
        {
            base.SetValue(value);

            // For example, 0x0204 gives channel index 2 and command 4 (RepeatCurrent), and the
            // executor receives channel 3.
            var channelIndex = (byte)(value >> 8);
            var command = (SchedulerCommand)(value & 0xff);

            var commandExecutor = ModBusCommandExecutorProvider.CommandExecutor;
            if (commandExecutor == null)
                return 51;

            switch (command)
            {
                case SchedulerCommand.None:
                    break;
                case SchedulerCommand.Start:
                    if (!commandExecutor.StartPlan(null))
                        return 51;
                    break;
                case SchedulerCommand.Stop:
                    if (!commandExecutor.StopPlan())
                        return 51;
                    break;
                case SchedulerCommand.Pause:
                    if (!commandExecutor.PausePlan())
                        return 51;
                    break;
                case SchedulerCommand.RepeatCurrent:
                    if (!commandExecutor.RepeatCurrentTask(channelIndex + 1))
                        return 51;
                    break;
                case SchedulerCommand.SkipCurrent:
                    if (!commandExecutor.SkipCurrentTask(channelIndex + 1))
                        return 51;
                    break;
                default:
                    // Low-byte codes above SkipCurrent have no matching member, so they throw here
                    // instead of returning 51.
                    throw new ArgumentOutOfRangeException();
            }

            return 0;
        }

        public override string Name => ToString();

        public override string ToString()
        {
            return "Команда планировщика";
        }
    }
}
