/*
 * Holds the connection and automatic-calculation options as bindable properties. Each setter
 * stores the value and raises PropertyChanged with the property's name, so every assignment
 * notifies listeners, even when the value does not change. No setter checks its range, so zero or
 * negative counts, periods and limits are kept as given.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public class ConnectionSettings : BasePropertyChanged
    {
        /// <summary>
        /// Defaults are no automatic run, period 1, one thread, no forced external notification and
        /// ExecuteCalculation as the end action. Closing the program above a memory limit of 500 is
        /// switched on.
        /// </summary>
        private bool _autoCalc;
        private double _periodCalc = 1;
        private int _maxCalc = 1;
        private bool _forceInformExternal;
        private ActionEndAnalyse _actionEndAnalyse = ActionEndAnalyse.ExecuteCalculation;
        private bool _closeProgramIfExceedsMemory = true;
        private double _memoryLimit = 500;

        /// <summary>
        /// Выполнять автоматически
        /// </summary>
        public bool AutoCalc
        {
            get { return _autoCalc; }
            set
            {
                _autoCalc = value;
                // The name passed to OnPropertyChanged must match the property exactly, because
                // bindings compare it as text; the same holds for every setter below.
                OnPropertyChanged("AutoCalc");
            }
        }

        /// <summary>
        /// Stored and announced as given; this class does not read it or convert its unit.
        /// </summary>
        public double PeriodCalc
        {
            get { return _periodCalc; }
            set
            {
                _periodCalc = value;
                OnPropertyChanged("PeriodCalc");
            }
        }

        /// <summary>
        /// Количество запускаемых потоков
        /// </summary>
        public int MaxCalc
        {
            get { return _maxCalc; }
            set
            {
                _maxCalc = value;
                OnPropertyChanged("MaxCalc");
            }
        }

        /// <summary>
        /// Принудительное оповещение внешних систем о результатах анализа
        /// </summary>
        public bool ForceInformExternal
        {
            get { return _forceInformExternal; }
            set
            {
                _forceInformExternal = value;
                OnPropertyChanged("ForceInformExternal");
            }
        }

        /// <summary>
        /// Действие по окончании анализа
        /// </summary>
        public ActionEndAnalyse ActionEndAnalyse
        {
            get { return _actionEndAnalyse; }
            set
            {
                _actionEndAnalyse = value;
                OnPropertyChanged("ActionEndAnalyse");
            }
        }

        /// <summary>
        /// Закрыть программу, если программа потребляет больше памяти, чем указанно 
        /// </summary>
        public bool CloseProgramIfExceedsMemory
        {
            get { return _closeProgramIfExceedsMemory; }
            set
            {
                _closeProgramIfExceedsMemory = value;
                OnPropertyChanged("CloseProgramIfExceedsMemory");
            }
        }

        /// <summary>
        /// Лимит памяти, который будет потреблять программа
        /// </summary>
        public double MemoryLimit
        {
            get { return _memoryLimit; }
            set
            {
                _memoryLimit = value;
                OnPropertyChanged("MemoryLimit");
            }
        }
    }
}
