/*
 * Defines the outtake step. Its named constructor tags it with its command id and five parameters,
 * four of which ModeValidator adds to its volume balance.
 */
using System;
using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Сброс
    /// </summary>
    [Serializable]
    public class OuttakeCommand : AsModeCommand
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="OuttakeCommand"/>
        /// </summary>
        public OuttakeCommand() : base() { }

        /// <summary>
        /// Инициализация объекта <seealso cref="OuttakeCommand"/>
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="id">Id команды</param>
        public OuttakeCommand(string name, string id) : base(name, id)
        {
            // ModeValidator recognises outtakes only through this id.
            CommandId = AsModeCommandId.OuttakeCommand;

            // Air segment, additional volume and empty volume are capped at 10, and sample volume
            // at 975. Mode_MaxTotalVolume has Max 0, so the setter skips the upper clamp and only
            // raises negative values to 0; it is also created non-editable and not selectable.
            Parameters = new ObservableCollection<AsModeCommandParameter> { new AsModeCommandParameter("Configuration_AirSegment", "Unit_uL", 0, 10f, 0), new AsModeCommandParameter("Mode_SampleVolume", "Unit_uL", 0, 975f, 0), new AsModeCommandParameter("Configuration_AdditionalVolume", "Unit_uL", 0, 10f, 0), new AsModeCommandParameter("Configuration_EmptyVolume", "Unit_uL", 0, 10f, 0), new AsModeCommandParameter("Mode_MaxTotalVolume", "Unit_uL", 0, 0, 0, false) { Selectable = false } };
        }
    }
}
