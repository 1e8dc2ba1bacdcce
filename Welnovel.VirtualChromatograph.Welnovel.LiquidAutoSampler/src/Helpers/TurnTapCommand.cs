using System;
using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Кран
    /// </summary>
    [Serializable]
    public class TurnTapCommand : AsModeCommand
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="TurnTapCommand"/>
        /// </summary>
        public TurnTapCommand() : base() { }

        /// <summary>
        /// Инициализация объекта <seealso cref="TurnTapCommand"/>
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="id">Id команды</param>
        public TurnTapCommand(string name, string id) : base(name, id)
        {
            CommandId = AsModeCommandId.TurnTapCommand;

            // Tap position is offered as A or B while the numeric range runs 0..30.
            Parameters = new ObservableCollection<AsModeCommandParameter> { new AsModeCommandParameter("Mode_TapPosition", "", 0, 30, 0) { Selectable = true, Selectables = new ObservableCollection<Selectable> { new Selectable("A"), new Selectable("B") } } };
        }
    }
}
