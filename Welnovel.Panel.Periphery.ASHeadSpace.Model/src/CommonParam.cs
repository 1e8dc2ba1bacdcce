/*
 * Holds method-wide flags: deferred preparation, and whether each of four thermostat positions is
 * used. The four position flags are watched together so that at least one stays on: turning off
 * the last enabled position switches it straight back on.
 */
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    public class CommonParam : Welnovel.Panel.Periphery.ASCommon.ASStage
    {
        /// <summary>
        /// Один холостой прогон для внесения поправки на движение механизмов
        /// </summary>
        public Welnovel.Panel.Periphery.ASCommon.Parameter<bool> UseDeferredPrepare { get; set; }

        /// <summary>
        /// Место 1 термостата
        /// </summary>
        public Welnovel.Panel.Periphery.ASCommon.Parameter<bool> UsePos1 { get; set; }
        public Welnovel.Panel.Periphery.ASCommon.Parameter<bool> UsePos2 { get; set; }
        public Welnovel.Panel.Periphery.ASCommon.Parameter<bool> UsePos3 { get; set; }
        public Welnovel.Panel.Periphery.ASCommon.Parameter<bool> UsePos4 { get; set; }
        internal Welnovel.Panel.Periphery.ASCommon.Parameter<bool>[] UsePos { get; private set; }

        public CommonParam()
        {
            Init(Resources.CommonParam_CommonParam_Общие_параметры , true, "{32CA3700-7D20-4019-830D-F6B7E7BD5507}");
            // Created off; ASHSMethod.Default turns it on.
            UseDeferredPrepare = CreateParameter(Resources.CommonParam_CommonParam_Отложенная_подготовка_для_1_го_анализа, false);
            UsePos1 = CreateParameter(string.Format(Resources.CommonParam_CommonParam_Использовать_позицию_термостата___0_ ,  1), true);
            UsePos2 = CreateParameter(string.Format(Resources.CommonParam_CommonParam_Использовать_позицию_термостата___0_ ,  2), true);
            UsePos3 = CreateParameter(string.Format(Resources.CommonParam_CommonParam_Использовать_позицию_термостата___0_ ,  3), true);
            UsePos4 = CreateParameter(string.Format(Resources.CommonParam_CommonParam_Использовать_позицию_термостата___0_ ,  4), true);
            // The array and the handlers are built from the instances that exist at this point. A
            // parameter assigned later through a public setter is neither in the array nor
            // watched.
            UsePos = new[] { UsePos1, UsePos2, UsePos3, UsePos4 };

            foreach (var parameter in UsePos)
                parameter.PropertyChanged += parameter_PropertyChanged;
        }

        void parameter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to Value matter; other property notifications from a parameter are
            // ignored.
            if (e.PropertyName == "Value")
                CheckAll((Welnovel.Panel.Periphery.ASCommon.Parameter<bool>)sender);
        }

        /// <summary>
        /// Example: positions 1, 2 and 4 are off and 3 is on; clearing 3 finds no true value, so 3
        /// is set back to true. If that reassignment raises Value again, CheckAll finds position 3
        /// on and returns.
        /// </summary>
        void CheckAll(Welnovel.Panel.Periphery.ASCommon.Parameter<bool> sender)
        {
            foreach (var parameter in UsePos)
                if (parameter.Value) //есть какой-то включенный
                    return;
            //если все выключены то это последнее! оно не выключается, а включается обратно
            sender.Value = true;
        }
    }
}
