/*
 * Holds the single command executor that Modbus command parameters read each time they run; it
 * stays null until something assigns it.
 */
using Welnovel.Panel.ModBus.Interfaces;

namespace Welnovel.Panel.ModBus.Helper
{
    public static class ModBusCommandExecutorProvider
    {
        public static IModBusCommandExecutor CommandExecutor { get; set; }
    }
}
