/*
 * Exposes one analysis's export parameters as typed properties over a shared Extras bag. Each
 * static Extra descriptor supplies a key, a display name and a default value, and each property
 * reads or writes the Value of the entry that Extras.Item returns for its descriptor. The
 * constructor touches every descriptor once, so the bag holds an entry for each before any
 * property is used. The three gas-bubble properties are linked: setting either size recomputes the
 * bubble volume, and that volume setter raises PropertyChanged, so bindings see the derived value
 * after each size change.
 */
using System;
using System.ComponentModel;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.Energy.Process
{
    public class EnergySettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only by the AmountGasBuble setter, which the two size setters also reach. The
        /// other setters write to the bag without notifying, so a bound view does not refresh for
        /// them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The descriptors are shared static instances. The Value set on each also fixes the type
        /// that its getter's cast expects. If a default's type changes, for example 0 to 0.0 for an
        /// int property, the getter's unboxing cast throws InvalidCastException.
        /// </summary>
        private static readonly Extra StationExtra = new Extra  {Key = "StationExtra", Name = Properties.Resources.EnergySettings_StationExtra_Предприятие, Value = string.Empty};
        private static readonly Extra PlaceExtra  = new Extra   {Key = "PlaceExtra", Name = Properties.Resources.EnergySettings_PlaceExtra_Подстанция, Value = string.Empty };
        private static readonly Extra TransformerExtra = new Extra {Key = "TransformerExtra", Name = Properties.Resources.EnergySettings_TransformerExtra_Трансформатор, Value = string.Empty};
        private static readonly Extra SamplingPlaceExtra = new Extra { Key = "SamplingPlaceExtra", Name = Properties.Resources.EnergySettings_SamplingPlaceExtra_Место_отбора_пробы, Value = string.Empty };
        private static readonly Extra SamplingOperatorExtra = new Extra { Key = "SamplingOperatorExtra", Name = Properties.Resources.EnergySettings_SamplingOperatorExtra_Оператор, Value = string.Empty };
        private static readonly Extra SamplingReasonExtra = new Extra { Key = "SamplingReasonExtra", Name = Properties.Resources.EnergySettings_SamplingReasonExtra_Причина_отбора_пробы, Value = string.Empty };
        private static readonly Extra ChargeInSamplingExtra = new Extra { Key = "ChargeInSamplingExtra", Name = Properties.Resources.EnergySettings_ChargeInSamplingExtra_Нагрузка, Value = string.Empty };
        /// <summary>
        /// The default is a boxed int, matching the (int) unboxing in OilTemperature; a boxed
        /// double or long here would make that getter throw.
        /// </summary>
        private static readonly Extra OilTemperatureExtra = new Extra { Key = "OilTemperatureExtra", Name = Properties.Resources.EnergySettings_OilTemperatureExtra_Температура_масла, Value = 0 };
        /// <summary>
        /// new DateTime() equals DateTime.MinValue, so an unset analysis or sampling date reads
        /// back as that minimum until someone assigns it.
        /// </summary>
        private static readonly Extra AnalyseDateExtra = new Extra { Key = "AnalyseDateExtra", Name = Properties.Resources.EnergySettings_AnalyseDateExtra_Дата_анализа, Value = new DateTime() };
        private static readonly Extra SamplingDateExtra = new Extra { Key = "SamplingDateExtra", Name = Properties.Resources.EnergySettings_SamplingDateExtra_Дата_отбора_пробы, Value = new DateTime() };
        private static readonly Extra FreeGasExtra = new Extra { Key = "FreeGasExtra", Name = Properties.Resources.EnergySettings_FreeGasExtra_Свободный_газ, Value = false };
        private static readonly Extra EvolvedGasExtra = new Extra { Key = "EvolvedGasExtra", Name = Properties.Resources.EnergySettings_EvolvedGasExtra_Учет_выделившегося_газа, Value = false };
        /// <summary>
        /// Matches the size setters' formula applied to the two 0.5 size defaults: 0.52 × 0.5 ×
        /// 0.5² = 0.52 × 0.5 × 0.25 = 0.065. The three defaults therefore start out consistent.
        /// </summary>
        private static readonly Extra AmountGasBubleExtra = new Extra { Key = "AmountGasBubleExtra", Name = Properties.Resources.EnergySettings_AmountGasBubleExtra_Объем_газового_пузырька, Value = 0.065 };
        private static readonly Extra BiggerSizeBubleExtra = new Extra { Key = "BiggerSizeBubleExtra", Name = Properties.Resources.EnergySettings_BiggerSizeBubleExtra_Больший___продольный_размер_газового_пузырька, Value = 0.5 };
        private static readonly Extra LesserSizeBubleExtra = new Extra { Key = "LesserSizeBubleExtra", Name = Properties.Resources.EnergySettings_LesserSizeBubleExtra_Меньший___поперечный_размер_газового_пузырька, Value = 0.5 };
        /// <summary>
        /// The default is a boxed int 10. This is why the double getters parse ToString text
        /// instead of casting: unboxing an int as double throws, while "10" parses to 10.0.
        /// </summary>
        private static readonly Extra AmountOilExtra = new Extra { Key = "AmountOilExtra", Name = Properties.Resources.EnergySettings_AmountOilExtra_Объем_масла_в_шприце, Value = 10 };
        private static readonly Extra FactorIncreaseExtra = new Extra { Key = "FactorIncreaseExtra", Name = Properties.Resources.EnergySettings_FactorIncreaseExtra_Факторы_вызывающие_увеличение_газов, Value = string.Empty };
        private static readonly Extra FactorDecreaseExtra = new Extra { Key = "FactorDecreaseExtra", Name = Properties.Resources.EnergySettings_FactorDecreaseExtra_Факторы_вызывающие_уменьшение_газов, Value = string.Empty };
        /// <summary>
        /// The enum value itself is stored, and UnitConcentration unboxes it with a direct cast.
        /// </summary>
        private static readonly Extra UnitConcentrationExtra = new Extra { Key = "UnitConcentrationExtra", Name = Properties.Resources.EnergySettings_UnitIsPpmExtra_Концентрации_в_ppm_, Value = ConcentrationUnit.VOLUMEPERCENT };
        private static readonly Extra OperatorAnalysisExtra = new Extra { Key = "OperatorAnalysisExtra", Name = Properties.Resources.EnergySettings_OperatorAnalysisExtra_Оператор_анализа, Value = string.Empty };
        
        /// <summary>
        /// Like the other string properties, this uses a direct (string) cast. A null Value reads
        /// back as null, and a non-string Value throws InvalidCastException.
        /// </summary>
        public string Station
        { 
            get
            {
                return (string)Extras.Item(StationExtra).Value;
            }
            set
            {
                Extras.Item(StationExtra).Value = value;
            }
        }

        public string Place
        {
            get
            {
                return (string)Extras.Item(PlaceExtra).Value;
            }
            set
            {
                Extras.Item(PlaceExtra).Value = value;
            }
        }

        public string Transformer
        {
            get
            {
                return (string)Extras.Item(TransformerExtra).Value;
            }
            set
            {
                Extras.Item(TransformerExtra).Value = value;
            }
        }

        public string SamplingPlace
        {
            get
            {
                return (string)Extras.Item(SamplingPlaceExtra).Value;
            }
            set
            {
                Extras.Item(SamplingPlaceExtra).Value = value;
            }
        }

        public string SamplingOperator
        {
            get
            {
                return (string)Extras.Item(SamplingOperatorExtra).Value;
            }
            set
            {
                Extras.Item(SamplingOperatorExtra).Value = value;
            }
        }

        public string SamplingReason
        {
            get
            {
                return (string)Extras.Item(SamplingReasonExtra).Value;
            }
            set
            {
                Extras.Item(SamplingReasonExtra).Value = value;
            }
        }

        public string ChargeInSampling
        {
            get
            {
                return (string)Extras.Item(ChargeInSamplingExtra).Value;
            }
            set
            {
                Extras.Item(ChargeInSamplingExtra).Value = value;
            }
        }

        public int OilTemperature
        {
            get
            {
                return (int)Extras.Item(OilTemperatureExtra).Value;
            }
            set
            {
                Extras.Item(OilTemperatureExtra).Value = value;
            }
        }

        public DateTime AnalyseDate
        {
            get
            {
                return (DateTime)Extras.Item(AnalyseDateExtra).Value;
            }
            set
            {
                Extras.Item(AnalyseDateExtra).Value = value;
            }
        }

        /// <summary>
        /// EnergyProcess.Init assigns this. It stores the analysis date here instead when the
        /// sample date matches its fixed placeholder text.
        /// </summary>
        public DateTime SamplingDate
        {
            get
            {
                return (DateTime)Extras.Item(SamplingDateExtra).Value;
            }
            set
            {
                Extras.Item(SamplingDateExtra).Value = value;
            }
        }

        public bool FreeGas
        {
            get
            {
                return (bool)Extras.Item(FreeGasExtra).Value;
            }
            set
            {
                Extras.Item(FreeGasExtra).Value = value;
            }
        }

        public bool EvolvedGas
        {
            get
            {
                return (bool)Extras.Item(EvolvedGasExtra).Value;
            }
            set
            {
                Extras.Item(EvolvedGasExtra).Value = value;
            }
        }

        /// <summary>
        /// Parsing the stored value's text accepts an int, a double or a numeric string.
        /// double.Parse uses the current culture, so a stored string must use that culture's
        /// decimal separator.
        /// </summary>
        public double AmountGasBuble
        {
            get
            {
                return double.Parse( Extras.Item(AmountGasBubleExtra).Value.ToString());
            }
            set
            {
                Extras.Item(AmountGasBubleExtra).Value = value;
                // Raised after the bag is updated, so a handler that reads AmountGasBuble gets the
                // new value.
                PropertyChanged.Raise(this, "AmountGasBuble");
            }
        }

        public double BiggerSizeBuble
        {
            get
            {
                return double.Parse(Extras.Item(BiggerSizeBubleExtra).Value.ToString());
            }
            set
            {
                Extras.Item(BiggerSizeBubleExtra).Value = value;
                // Recomputes the volume from the new bigger size and the currently stored lesser
                // size. For example, setting 1.0 with lesser 0.5 gives 0.52 × 1.0 × 0.25 = 0.13. A
                // volume assigned directly to AmountGasBuble is overwritten by the next size
                // change.
                AmountGasBuble = 0.52 * BiggerSizeBuble * Math.Pow(LesserSizeBuble, 2);
            }
        }

        public double LesserSizeBuble
        {
            get
            {
                return double.Parse(Extras.Item(LesserSizeBubleExtra).Value.ToString());
            }
            set
            {
                Extras.Item(LesserSizeBubleExtra).Value = value;
                // Same formula, with this lesser size squared. For example, with bigger 0.5,
                // setting 0.2 gives 0.52 × 0.5 × 0.04 = 0.0104.
                AmountGasBuble = 0.52 * BiggerSizeBuble * Math.Pow(LesserSizeBuble, 2);
            }
        }

        public double AmountOil
        {
            get
            {
                return double.Parse(Extras.Item(AmountOilExtra).Value.ToString());
            }
            set
            {
                Extras.Item(AmountOilExtra).Value = value;
            }
        }

        public string FactorIncrease
        {
            get
            {
                return (string)Extras.Item(FactorIncreaseExtra).Value;
            }
            set
            {
                Extras.Item(FactorIncreaseExtra).Value = value;
            }
        }

        public string FactorDecrease
        {
            get
            {
                return (string)Extras.Item(FactorDecreaseExtra).Value;
            }
            set
            {
                Extras.Item(FactorDecreaseExtra).Value = value;
            }
        }

        public ConcentrationUnit UnitConcentration
        {
            get
            {
                return (ConcentrationUnit)Extras.Item(UnitConcentrationExtra).Value;
            }
            set
            {
                Extras.Item(UnitConcentrationExtra).Value = value;
            }
        }

        public string OperatorAnalysis
        {
            get
            {
                return (string)Extras.Item(OperatorAnalysisExtra).Value;
            }
            set
            {
                Extras.Item(OperatorAnalysisExtra).Value = value;
            }
        }

        /// <summary>
        /// Set only by the constructor, and every property reads and writes through it.
        /// </summary>
        protected Extras Extras { get; private set; }

        /// <summary>
        /// Binds the wrapper to the given bag, then touches all twenty descriptors. A bag shared by
        /// several EnergySettings instances therefore holds the same keys for each.
        /// </summary>
        public EnergySettings(Extras extras)
        {
            Extras = extras;

            // The results are discarded; each Item call is done only for its effect of
            // registering the descriptor in the bag with its default when absent, so every key
            // below must stay listed.
            object extra;
            extra = Extras.Item(StationExtra);
            extra = Extras.Item(PlaceExtra);
            extra = Extras.Item(TransformerExtra);
            extra = Extras.Item(SamplingPlaceExtra);
            extra = Extras.Item(SamplingOperatorExtra);
            extra = Extras.Item(SamplingReasonExtra);
            extra = Extras.Item(ChargeInSamplingExtra);
            extra = Extras.Item(OilTemperatureExtra);
            extra = Extras.Item(AnalyseDateExtra);
            extra = Extras.Item(SamplingDateExtra);
            extra = Extras.Item(FreeGasExtra);
            extra = Extras.Item(EvolvedGasExtra);
            extra = Extras.Item(AmountGasBubleExtra);
            extra = Extras.Item(BiggerSizeBubleExtra);
            extra = Extras.Item(LesserSizeBubleExtra);
            extra = Extras.Item(AmountOilExtra);
            extra = Extras.Item(FactorIncreaseExtra);
            extra = Extras.Item(FactorDecreaseExtra);
            extra = Extras.Item(UnitConcentrationExtra);
            extra = Extras.Item(OperatorAnalysisExtra);
        }
    }
}
