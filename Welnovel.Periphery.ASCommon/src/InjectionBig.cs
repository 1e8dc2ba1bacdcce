using System;

using Welnovel.PeripheryPlugin.Common;

using System.Runtime.Serialization;

namespace Welnovel.Periphery.ASCommon
{
    /// <summary>
    /// Этап ввода пробы из места забора последовательно порциями
    /// </summary>
    public class InjectionBig : Injection
    {
        public InjectionBig()
        {
        }

        private Int32 _countInjection = 1;
        /// <summary>
        /// Количество циклов (1..99)
        /// </summary>
        [DataMember, PropertyOrder(40)]
        public Int32 CountInjection
        {
            get { return _countInjection; }
            // At least one portion; 1..99 is enforced by SetProperty.
            set { SetProperty(ref _countInjection, value, "CountInjection", 1, 99); }
        }

        private Double _delay;
        /// <summary>
        /// Задержка после ввода порции (0..60)
        /// </summary>
        [DataMember, PropertyOrder(50)]
        public Double Delay
        {
            // This hides Injection's members by name only; it is a separate field bounded to
            // 0..60.
            get { return _delay; }
            set { SetProperty(ref _delay, value, "Delay", 0, 60); }
        }
    }
}
