using System;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Запуск анализа
    /// </summary>
    [Serializable]
    public class StartAnalysisCommand : AsModeCommand
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="StartAnalysisCommand"/>
        /// </summary>
        public StartAnalysisCommand() : base() { }

        /// <summary>
        /// Инициализация объекта <seealso cref="StartAnalysisCommand"/>
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="id">Id команды</param>
        public StartAnalysisCommand(string name, string id) : base(name, id)
        {
            // Carries no parameters, so Parameters stays null.
            CommandId = AsModeCommandId.StartAnalysisCommand;
        }
    }
}
