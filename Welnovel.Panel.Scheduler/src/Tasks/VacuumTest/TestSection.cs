using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;

namespace Welnovel.Panel.Scheduler.Tasks.VacuumTest
{
    /// <summary>
    /// Settings and live state of one vacuum-test section: delays, two measurements, parameter
    /// sets, the pass rule and the valid vacuum range.
    /// </summary>
    public class TestSection : NotifyPropertyChanged
    {
        public const string NamePropertyName = "Name";
        private string _name;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value, NamePropertyName);
            }
        }

        public const string SampleNamePropertyName = "SampleName";
        private string _sampleName;

        public string SampleName
        {
            get
            {
                return _sampleName;
            }
            set
            {
                SetProperty(ref _sampleName, value, SampleNamePropertyName);
            }
        }

        public const string Delay1PropertyName = "Delay1";
        private double _delay1;

        public double Delay1
        {
            get
            {
                return _delay1;
            }
            set
            {
                SetProperty(ref _delay1, value, Delay1PropertyName);
            }
        }

        public const string Delay2PropertyName = "Delay2";
        private double _delay2;

        public double Delay2
        {
            get
            {
                return _delay2;
            }
            set
            {
                SetProperty(ref _delay2, value, Delay2PropertyName);
            }
        }

        public const string Delay3PropertyName = "Delay3";
        private double _delay3;

        public double Delay3
        {
            get
            {
                return _delay3;
            }
            set
            {
                SetProperty(ref _delay3, value, Delay3PropertyName);
            }
        }

        public const string Measurement1PropertyName = "Measurement1";
        public const string Measurement2PropertyName = "Measurement2";
        public const string AspgParamsSetPropertyName = "AspgParamsSet";
        public const string Valve1ParamsSetPropertyName = "Valve1ParamsSet";
        public const string Valve2ParamsSetPropertyName = "Valve2ParamsSet";
        public const string StagePropertyName = "Stage";
        public const string DeltaNormativePropertyName = "DeltaNormative";
        public const string DeltaPropertyName = "Delta";
        public const string IsGoodPropertyName = "IsGood";
        public const string VacuumDiapasonMinPropertyName = "VacuumDiapasonMin";
        public const string VacuumDiapasonMaxPropertyName = "VacuumDiapasonMax";
        public const string IsActivePropertyName = "IsActive";
        /// <summary>
        /// The constant name differs from its value; the value matches the FinishParamsSet
        /// property.
        /// </summary>
        public const string FinoshParamsSetPropertyName = "FinishParamsSet";

        private VacuumTestParam _measurement1 = new VacuumTestParam();
        private VacuumTestParam _measurement2 = new VacuumTestParam();

        /// <summary>
        /// Набор параметров для ASPG при выполнении данного шага
        /// </summary>
        private AssignableParamsSet _aspgParamsSet = new AssignableParamsSet();

        /// <summary>
        /// Набор параметров для клапанов при выполнении данного шага
        /// </summary>
        private AssignableParamsSet _valve1ParamsSet;

        /// <summary>
        /// Набор параметров для клапанов при выполнении данного шага
        /// </summary>
        private AssignableParamsSet _valve2ParamsSet;

        /// <summary>
        /// Текущая стадия выполнения проверки
        /// </summary>
        private TestStage _stage;

        /// <summary>
        /// Максимально допустимый для успешной проверки перепад
        /// </summary>
        private double _deltaNormative = 0.1;

        /// <summary>
        /// Текущее значение перепада
        /// </summary>
        private double _delta;

        /// <summary>
        /// Границы диапазона вакуума корректности проверки
        /// </summary>
        private double _vacuumDiapasonMin = -110;

        /// <summary>
        /// Границы диапазона вакуума корректности проверки
        /// </summary>
        private double _vacuumDiapasonMax = -95;

        /// <summary>
        /// Выполнять ли данный шаг. Если выставлено в false, то шаг будет пропущен
        /// </summary>
        private bool _isActive = true;

        /// <summary>
        /// Набор параметров для ASPG при выполнении данного шага
        /// </summary>
        private AssignableParamsSet _finishParamsSet = new AssignableParamsSet();

        /// <summary>
        /// Замер №1
        /// </summary>
        public VacuumTestParam Measurement1
        {
            get
            {
                return _measurement1;
            }
            set
            {
                SetProperty(ref _measurement1, value, Measurement1PropertyName);
            }
        }

        /// <summary>
        /// Замер №2
        /// </summary>
        public VacuumTestParam Measurement2
        {
            get
            {
                return _measurement2;
            }
            set
            {
                SetProperty(ref _measurement2, value, Measurement2PropertyName);
            }
        }

        /// <summary>
        /// Набор параметров для ASPG при выполнении данного шага
        /// </summary>
        public AssignableParamsSet AspgParamsSet
        {
            get
            {
                return _aspgParamsSet;
            }
            set
            {
                SetProperty(ref _aspgParamsSet, value, AspgParamsSetPropertyName);
            }
        }

        /// <summary>
        /// Набор параметров для клапанов при выполнении данного шага
        /// </summary>
        public AssignableParamsSet Valve1ParamsSet
        {
            get
            {
                return _valve1ParamsSet;
            }
            set
            {
                SetProperty(ref _valve1ParamsSet, value, Valve1ParamsSetPropertyName);
            }
        }

        /// <summary>
        /// Набор параметров для клапанов при выполнении данного шага
        /// </summary>
        public AssignableParamsSet Valve2ParamsSet
        {
            get
            {
                return _valve2ParamsSet;
            }
            set
            {
                SetProperty(ref _valve2ParamsSet, value, Valve2ParamsSetPropertyName);
            }
        }

        /// <summary>
        /// Текущая стадия выполнения проверки
        /// </summary>
        [XmlIgnore]
        public TestStage Stage
        {
            get
            {
                return _stage;
            }
            set
            {
                SetProperty(ref _stage, value, StagePropertyName);
            }
        }

        /// <summary>
        /// Максимально допустимый для успешной проверки перепад
        /// </summary>
        public double DeltaNormative
        {
            get
            {
                return _deltaNormative;
            }
            set
            {
                // Changing either operand also announces IsGood, because IsGood is computed from
                // both.
                SetProperty(ref _deltaNormative, value, DeltaNormativePropertyName, IsGoodPropertyName);
            }
        }

        /// <summary>
        /// Текущее значение перепада
        /// </summary>
        public double Delta
        {
            get
            {
                return _delta;
            }
            set
            {
                SetProperty(ref _delta, value, DeltaPropertyName, IsGoodPropertyName);
            }
        }

        /// <summary>
        /// Годен ли тест
        /// </summary>
        public bool IsGood
        {
            get
            {
                // Strict comparison: Delta 0.09 with normative 0.1 passes, while Delta 0.1 fails.
                return Delta < DeltaNormative;
            }
        }

        /// <summary>
        /// Границы диапазона вакуума корректности проверки
        /// </summary>
        public double VacuumDiapasonMin
        {
            get
            {
                return _vacuumDiapasonMin;
            }
            set
            {
                SetProperty(ref _vacuumDiapasonMin, value, VacuumDiapasonMinPropertyName);
            }
        }

        /// <summary>
        /// Границы диапазона вакуума корректности проверки
        /// </summary>
        public double VacuumDiapasonMax
        {
            get
            {
                return _vacuumDiapasonMax;
            }
            set
            {
                SetProperty(ref _vacuumDiapasonMax, value, VacuumDiapasonMaxPropertyName);
            }
        }

        /// <summary>
        /// Выполнять ли данный шаг. Если выставлено в false, то шаг будет пропущен
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                SetProperty(ref _isActive, value, IsActivePropertyName);
            }
        }

        /// <summary>
        /// Набор параметров для ASPG при выполнении данного шага
        /// </summary>
        public AssignableParamsSet FinishParamsSet
        {
            get
            {
                return _finishParamsSet;
            }
            set
            {
                SetProperty(ref _finishParamsSet, value, FinoshParamsSetPropertyName);
            }
        }
    }
}
