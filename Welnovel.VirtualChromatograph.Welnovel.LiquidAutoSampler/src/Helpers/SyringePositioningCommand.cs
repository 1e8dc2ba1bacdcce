/*
 * Defines the syringe-positioning step. Its named constructor tags it with its command id and one
 * position parameter that is both selectable and configurable.
 */
using System;
using System.Collections.ObjectModel;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Позиционирование шприца
    /// </summary>
    [Serializable]
    public class SyringePositioningCommand : AsModeCommand
    {
        /// <summary>
        /// Инициализация объекта <seealso cref="SyringePositioningCommand"/>
        /// </summary>
        public SyringePositioningCommand()
            : base() { }

        /// <summary>
        /// Инициализация объекта <seealso cref="SyringePositioningCommand"/>
        /// </summary>
        /// <param name="name">Имя команды</param>
        /// <param name="id">Id команды</param>
        public SyringePositioningCommand(string name, string id) : base(name, id)
        {
            // ModeValidator matches this id and leaves the volume balance unchanged for it.
            CommandId = AsModeCommandId.SyringePositioningCommand;

            // The 0 to 255 range spans the values a byte can hold, and the parameter starts at 0.
            // Eight choices are listed: the sequence vial, home, tap, washing port and solvent
            // vials A to D. Their order is the order a selection list shows them in.
            Parameters = new ObservableCollection<AsModeCommandParameter> { new AsModeCommandParameter("Position", "", 0, 255, 0) { Selectable = true, Configurable = true, Selectables = new ObservableCollection<Selectable>
            {
              new Selectable("SequenceVial"),
              new Selectable("Position_Home"),
              new Selectable("Position_Tap"),
              new Selectable("Position_WashingPort"),
              new Selectable("Mode_VialA"),
              new Selectable("Mode_VialB"),
              new Selectable("Mode_VialC"),
              new Selectable("Mode_VialD")
              
            }
          }
        };
        }
    }
}
