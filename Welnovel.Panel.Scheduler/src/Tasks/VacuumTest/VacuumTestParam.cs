/*
 * Pairs a parameter identifier with a numeric value, each exposed as a property that reports
 * changes through SetProperty with its own name constant.
 */
using System.ComponentModel.DataAnnotations;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.VacuumTest
{
    public class VacuumTestParam : NotifyPropertyChanged
    {
        /// <summary>
        /// Starts as a new ParamId rather than null, so readers need no null check unless a setter
        /// assigns null.
        /// </summary>
        private ParamId _paramId = new ParamId();
        
        public const string ParamIdPropertyName = "ParamId";

        /// <summary>
        /// Параметр
        /// </summary>
        public ParamId ParamId
        {
            get
            {
                return _paramId;
            }
            set
            {
                SetProperty(ref _paramId, value, ParamIdPropertyName);
            }
        }

        public const string ValuePropertyName = "Value";
        /// <summary>
        /// Defaults to 0 until assigned.
        /// </summary>
        private double _value;

        /// <summary>
        /// Значение
        /// </summary>
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                SetProperty(ref _value, value, ValuePropertyName);
            }
        }
    }
}
