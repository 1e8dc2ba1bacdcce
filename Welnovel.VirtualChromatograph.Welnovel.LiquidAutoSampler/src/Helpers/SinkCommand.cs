using System;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Воздух в шприце
    /// </summary>
    [Serializable]
    public class SinkCommand : AsModeCommand
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="SinkCommand"/>
        /// </summary>
        public SinkCommand() : base() { }

        /// <summary>
        /// Инициализация объекта <seealso cref="SinkCommand"/>
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="id">Id команды</param>
        public SinkCommand(string name, string id) : base(name, id)
        {
            // Carries no parameters, so Parameters stays null; ModeValidator ignores this command.
            CommandId = AsModeCommandId.SinkCommand;
        }
    }
}
