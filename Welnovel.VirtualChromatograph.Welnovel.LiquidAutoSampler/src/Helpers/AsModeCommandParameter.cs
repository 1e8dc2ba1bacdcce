using System;
using System.Collections.ObjectModel;
using Welnovel.Panel.Periphery.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Periphery.Common.NotifyPropertyChanged;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers
{
    /// <summary>
    /// Параметр команды
    /// </summary>
    [Serializable]
    public class AsModeCommandParameter : NotifyPropertyChanged
    {
        /// <summary>
        /// Наименование параметра
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Единица измерения параметра
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// Минимсальное значение
        /// </summary>
        public float Min { get; set; }

        /// <summary>
        /// Максимальное значение
        /// </summary>
        public float Max { get; set; }
        #region Value

        private float _value;

        /// <summary>
        /// Value
        /// </summary>
        public float Value
        {
            get { return _value; }
            set
            {
                var val = value;

                // Max of 0 or less means no upper limit; a value above Max becomes Max, below Min
                // becomes Min.
                if (Max > 0 && val > Max)
                {
                    _value = Max;
                }
                else if (val < Min)
                {
                    _value = Min;
                }
                else
                {
                    _value = val;
                }
                RaisePropertyChanged("Value");
            }
        }

        #endregion

        /// <summary>
        /// Конфигурируемое
        /// </summary>
        public bool Configurable { get; set; }

        /// <summary>
        /// Выбираемое
        /// </summary>
        public bool Selectable { get; set; }

        /// <summary>
        /// Редактируемый
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Выбираемое значение
        /// </summary>
        public ObservableCollection<Selectable> Selectables { get; set; }

        /// <summary>
        /// Инициализация объекта <seealso cref="AsModeCommandParameter"/>
        /// </summary>
        public AsModeCommandParameter()
        {
        }

        /// <summary>
        /// Инициализация объекта <seealso cref="AsModeCommandParameter"/>
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="unit">Unit</param>
        /// <param name="min">Min</param>
        /// <param name="max">Max</param>
        /// <param name="value">Value</param>
        /// <param name="isEditable">IsEditable</param>
        public AsModeCommandParameter(string name, string unit, float min, float max,
            float value, bool isEditable = true)
        {
            Name = name;
            Min = min;
            Max = max;
            Unit = unit;
            // Value is assigned after Min and Max so the clamp uses this parameter's range; moving
            // it earlier would clamp against zeros.
            Value = value;
            IsEditable = isEditable;
        }
    }
}
