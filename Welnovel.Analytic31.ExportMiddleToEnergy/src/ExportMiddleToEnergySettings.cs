/*
 * Holds the user-entered fields for the «Энергетик» export as a serializable settings object. Each
 * setter stores its value and raises OnPropertyChanged with the property's own name. The
 * constructor hands Init the values of ExportMiddleToEnergyChromatogramType together with a
 * converter to text. The two bubble sizes recompute AmountGasBuble whenever either one changes.
 * Station, Place and Transformer must be non-empty for the extension to export, and
 * ObservationalError switches on the extra error calculation.
 */
using System;
using Welnovel.Analytic31.Calculation;

namespace Welnovel.Analytic31.ExportMiddleToEnergy
{
    /// <summary>
    /// Настройки экспорта средних в формат «Энергетик»
    /// </summary>
    [Serializable]
    public class ExportMiddleToEnergySettings : BaseSettings
    {
        public ExportMiddleToEnergySettings()
        {
            // Enum.GetValues yields every member of ExportMiddleToEnergyChromatogramType; each one
            // is converted to text through Controls.Common.Enums.ConvertToString.
            Init(a => Controls.Common.Enums.ConvertToString((Enum)a), Enum.GetValues(typeof(ExportMiddleToEnergyChromatogramType)));
        }
        private string _station;
        /// <summary>
        /// Required for export: an empty or null value makes the extension skip the whole export
        /// step.
        /// </summary>
        public string Station 
        {
            get { return _station; }
            set 
            { 
                _station = value; 
                // The name passed to OnPropertyChanged matches the property name in every setter
                // here; a renamed property needs its string changed as well.
                OnPropertyChanged("Station");
            }
        }

        private string _place;
        /// <summary>
        /// Required for export, like Station.
        /// </summary>
        public string Place 
        { 
            get { return _place; }
            set 
            { 
                _place = value;
                OnPropertyChanged("Place");
            }
        }

        private string _transformer;
        /// <summary>
        /// Required for export, like Station.
        /// </summary>
        public string Transformer 
        { 
            get { return _transformer; }
            set 
            { 
                _transformer = value;
                OnPropertyChanged("Transformer");
            }
        }

        private string _samplingPlace;
        public string SamplingPlace 
        { 
            get { return _samplingPlace; }
            set 
            { 
                _samplingPlace = value;
                OnPropertyChanged("SamplingPlace");
            }
        }

        private string _samplingOperator;
        public string SamplingOperator
        {
            get { return _samplingOperator; }
            set
            {
                _samplingOperator = value;
                OnPropertyChanged("SamplingOperator");
            }
        }

        private string _samplingReason;
        public string SamplingReason
        {
            get { return _samplingReason; }
            set
            {
                _samplingReason = value;
                OnPropertyChanged("SamplingReason");
            }
        }

        /// <summary>
        /// Вводимый заряд при отборе
        /// </summary>
        private string _chargeInSampling;
        public string ChargeInSampling
        {
            get { return _chargeInSampling; }
            set
            {
                _chargeInSampling = value;
                OnPropertyChanged("ChargeInSampling");
            }
        }

        private int _oilTemperature;
        /// <summary>
        /// An int, so it defaults to 0 until set.
        /// </summary>
        public int OilTemperature
        {
            get { return _oilTemperature; }
            set
            {
                _oilTemperature = value;
                OnPropertyChanged("OilTemperature");
            }
        }

        private DateTime _analyseDate;
        /// <summary>
        /// Left unset, a DateTime field holds DateTime.MinValue.
        /// </summary>
        public DateTime AnalyseDate
        {
            get { return _analyseDate; }
            set
            {
                _analyseDate = value;
                OnPropertyChanged("AnalyseDate");
            }
        }

        private DateTime _samplingDate;
        public DateTime SamplingDate
        {
            get { return _samplingDate; }
            set
            {
                _samplingDate = value;
                OnPropertyChanged("SamplingDate");
            }
        }

        /// <summary>
        /// Наличие свободного газа
        /// </summary>
        private bool _freeGas;
        public bool FreeGas
        {
            get { return _freeGas; }
            set
            {
                _freeGas = value;
                OnPropertyChanged("FreeGas");
            }
        }

        private string _factorIncrease;
        public string FactorIncrease 
        {
            get { return _factorIncrease; }
            set { _factorIncrease = value; OnPropertyChanged("FactorIncrease");}
        }

        private string _factorDecrease;
        public string FactorDecrease
        {
            get { return _factorDecrease; }
            set { _factorDecrease = value; OnPropertyChanged("FactorDecrease"); }
        }

        /// <summary>
        /// Ед. измерения концентрации
        /// </summary>
        private ConcentrationUnit _unitConcentration;
        public ConcentrationUnit UnitConcentration
        {
            get { return _unitConcentration; }
            set
            {
                _unitConcentration = value;
                OnPropertyChanged("UnitConcentration");
            }
        }

        private string _operatorAnlysis;
        /// <summary>
        /// Оператор выполняющий анализ
        /// </summary>
        public string OperatorAnalysis
        {
            get { return _operatorAnlysis; }
            set { _operatorAnlysis = value; OnPropertyChanged("OperatorAnalysis"); }
        }

        /// <summary>
        /// Расчёт границы обнаружения газа, мл/л
        /// </summary>
        private bool _observationalError;
        /// <summary>
        /// When true, Calculate runs the observational error calculation before exporting.
        /// </summary>
        public bool ObservationalError
        {
            get { return _observationalError; }
            set
            {
                _observationalError = value;
                OnPropertyChanged("ObservationalError");
            }
        }
        #region Для расчета значения поля Газ-пузырек, мл - gas_buble

        /// <summary>
        /// Газ-пузырек  выделившийся , мл
        /// </summary>
        private bool _evolvedGas;
        public bool EvolvedGas
        {
            get { return _evolvedGas; }
            set
            {
                _evolvedGas = value; OnPropertyChanged("EvolvedGas");
            }
        }

        private double _amountGasBuble;
        /// <summary>
        /// количество газа в пузырьке, мл
        /// </summary>
        public double AmountGasBuble
        {
            get { return _amountGasBuble; }
            set
            {
                _amountGasBuble = value;
                OnPropertyChanged("AmountGasBuble");
            }
        }

        private double _biggerSizeBuble;
        /// <summary>
        /// Больший размер пузырька, мм
        /// </summary>
        public double BiggerSizeBuble
        {
            get { return _biggerSizeBuble; }
            set
            {
                _biggerSizeBuble = value;
                // Volume from the two sizes: 0.52 × bigger × lesser². E.g. bigger 10, lesser 4 →
                // 0.52 × 10 × 16 = 83.2; while lesser is still 0 the result is 0.
                AmountGasBuble = (double)(0.52 * BiggerSizeBuble * Math.Pow(LesserSizeBuble, 2));
                // The AmountGasBuble change is raised before this property's own change
                // notification.
                OnPropertyChanged("BiggerSizeBuble");
            }
        }

        private double _lesserSizeBuble;
        /// <summary>
        /// Меньший размер пузырька, мм
        /// </summary>
        public double LesserSizeBuble
        {
            get { return _lesserSizeBuble; }
            set
            {
                _lesserSizeBuble = value;
                // Same formula as in BiggerSizeBuble, so the order of setting the two sizes does
                // not affect the final volume.
                AmountGasBuble = (double)(0.52 * BiggerSizeBuble * Math.Pow(LesserSizeBuble, 2));
                OnPropertyChanged("LesserSizeBuble");
            }
        }
        #endregion

        #region Для расчета значения поля Доля газ-масла, мл/л- fraction_gas_oil
        /// <summary>
        /// Количество масла
        /// </summary>
        private double _amountOil;
        public double AmountOil
        {
            get { return _amountOil; }
            set
            {
                _amountOil = value;
                OnPropertyChanged("AmountOil");
            }
        }
        #endregion

        public override SettingsType SettingsType
        {
            // Marks these as additional settings.
            get { return SettingsType.Additionally; }
        }

        public override string IdCalculation
        {
            // Must equal the extension's Id; both use the same literal.
            get { return "Welnovel.Analytic31.ExportMiddleToEnergy"; }
        }
    }

    public enum ExportMiddleToEnergyChromatogramType
    {
        /// <summary>
        /// The only member, so Init receives a single value.
        /// </summary>
        BeforeObtaining
    }
}
