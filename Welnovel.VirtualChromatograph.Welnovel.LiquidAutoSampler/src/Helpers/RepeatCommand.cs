using System;
using System.Xml.Serialization;
using Welnovel.Panel.Periphery.Common.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Вторая и так далее команды в режиме/программе
    /// </summary>
    [Serializable]
    public class RepeatCommand : AsModeCommand
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public RepeatCommand() : base() { }

        /// <summary>
        /// Inherit base constructor
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="id">Id</param>
        public RepeatCommand(string name, string id) : base(name, id)
        {
            // Repeat commands nest their own commands in ModeElements, and ModeValidator walks
            // them Cycles times.
            CommandId = AsModeCommandId.RepeatCommand;

            // One cycle by default, overriding the base default of 255.
            Cycles = 1;
        }
    }
}
