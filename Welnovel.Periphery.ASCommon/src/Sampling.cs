/*
 * Sampling stage that adds a cycle count to the speed, delay and volume it inherits from
 * SamplingBase.
 */
using System;
using Welnovel.PeripheryPlugin.Common;
using System.Runtime.Serialization;

namespace Welnovel.Periphery.ASCommon
{
    /// <summary>
    /// Этап пробы
    /// </summary>
    public class Sampling : SamplingBase
    {
        #region CountStr

        public const String CountStr = "Count";

        private Int32 _count;

        /// <summary>
        /// Количество циклов (0..100)
        /// </summary>
        [DataMember, PropertyOrder(10)]
        public Int32 Count
        {
            get { return _count; }
            // SetProperty is given 0 and 100 as the bounds for the count.
            set { SetProperty(ref _count, value, CountStr, 0, 100); }
        }

        #endregion

    }
}
