using System.ComponentModel;

namespace Welnovel.Chromatogram.Energy.Process
{
    /// <summary>
    /// Класс, описывающий данные строки для таблицы гарантий.
    /// </summary>
    public class SetupTable : INotifyPropertyChanged
    {
        /// <summary>
        /// Индетификатор напряжения.
        /// </summary>
        private int _keyVolt;

        /// <summary>
        /// Идентификатор таблицы уставок.
        /// </summary>
        private int _setupKey;

        /// <summary>
        /// Имя видимое от пользователя.
        /// </summary>
        private string _name;

        /// <summary>
        /// Множитель CO2 для CO лежит.
        /// </summary>
        private bool _multipleCo2;

        /// <summary>
        /// Видимое от пользователя  действующее поле для ЭХА гарантии
        /// </summary>
        private int _guarantee;

        /// <summary>
        /// Видимый от пользователя предел Плен для СО.
        /// </summary>
        private double _mCoPlen;

        /// <summary>
        /// Видимый от пользователя предел Сво для СО.
        /// </summary>
        private double _mCoFree;

        /// <summary>
        /// Видимый от пользователя предел Плен для СО2 до 10.
        /// </summary>
        private double _mCo2PlenBefore10;

        /// <summary>
        /// Видимый от пользователя предел Сво для СО2 до 10.
        /// </summary>
        private double _mCo2FreeBefore10;

        /// <summary>
        /// Видимый от пользователя предел Плен для СО2 после 10.
        /// </summary>
        private double _mCo2PlenAfter10;

        /// <summary>
        /// Видимый от пользователя предел Сво для СО2 после 10.
        /// </summary>
        private double _mCo2FreeAfter10;

        /// <summary>
        /// Видимый от пользователя порог для 𝐻2.
        /// </summary>
        private double _h2;

        /// <summary>
        /// Видимый от пользователя порог для 𝐶𝐻4.
        /// </summary>
        private double _ch4;

        /// <summary>
        /// Видимый от пользователяпорог для 𝐶2𝐻2.
        /// </summary>
        private double _c2H2;

        /// <summary>
        /// Видимый от пользователяпорог для 𝐶2𝐻4.
        /// </summary>
        private double _c2H4;

        /// <summary>
        /// Видимый от пользователя порог для 𝐶2𝐻6.
        /// </summary>
        private double _c2H6;

        /// <summary>
        /// Видимый от пользователя порог для 𝐶𝑂.
        /// </summary>
        private double _co;

        /// <summary>
        /// Видимый от пользователя порог для 𝐶𝑂2
        /// </summary>
        private double _co2;

        /// <summary>
        /// Видимый от пользователя порог для 𝑂2
        /// </summary>
        private double _o2;

        /// <summary>
        /// Видимый от пользователя порог для 𝑁2
        /// </summary>
        private double _n2;

        /// <summary>
        /// Видимый от пользователя порог для 𝐻2𝑂
        /// </summary>
        private double _h2o;

        /// <summary>
        /// Видимый от пользователя порог для ионола
        /// </summary>
        private double _ionol;

        /// <summary>
        /// Видимый от пользователя порог для Сумма 𝐶𝑥𝐻𝑦
        /// </summary>
        private double _eCxHy;

        /// <summary>
        /// Конструктор
        /// </summary>
        public SetupTable()
        {
        }

        /// <summary>
        /// Индетификатор напряжения.
        /// </summary>
        public int KeyVolt
        {
            get
            {
                return _keyVolt;
            }

            set
            {
                _keyVolt = value;
                // The property name is passed as a literal. Renaming the property without changing
                // this string silently stops binding updates.
                OnPropertyChanged("KeyVolt");
            }
        }

        /// <summary>
        /// Идентификатор таблицы уставок.
        /// </summary>
        public int SetupKey
        {
            get
            {
                return _setupKey;
            }

            set
            {
                _setupKey = value;
                OnPropertyChanged("SetupKey");
            }
        }

        /// <summary>
        /// Имя видимое от пользователя.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Множитель CO2 для CO лежит.
        /// </summary>
        public bool MultipleCo2
        {
            get
            {
                return _multipleCo2;
            }

            set
            {
                _multipleCo2 = value;
                // Filled from the MultipleCO2 column, where only the text "1" counts as true.
                OnPropertyChanged("MultipleCo2");
            }
        }

        /// <summary>
        /// Видимое от пользователя  действующее поле для ЭХА гарантии
        /// </summary>
        public int Guarantee
        {
            get
            {
                return _guarantee;
            }

            set
            {
                _guarantee = value;
                // Filled from the uncast Guarantee column as an integer.
                OnPropertyChanged("Guarantee");
            }
        }

        /// <summary>
        /// Видимый от пользователя предел Плен для СО.
        /// </summary>
        public double MCoPlen
        {
            get
            {
                return _mCoPlen;
            }

            set
            {
                _mCoPlen = value;
                // GetSetupTables fills the CO and CO2 limits from the matching CAST columns, with
                // the dot changed to a comma before parsing.
                OnPropertyChanged("MCoPlen");
            }
        }

        /// <summary>
        /// Видимый от пользователя предел Сво для СО.
        /// </summary>
        public double MCoFree
        {
            get
            {
                return _mCoFree;
            }

            set
            {
                _mCoFree = value;
                OnPropertyChanged("MCoFree");
            }
        }

        /// <summary>
        /// Видимый от пользователя предел Плен для СО2 до 10.
        /// </summary>
        public double MCo2PlenBefore10
        {
            get
            {
                return _mCo2PlenBefore10;
            }

            set
            {
                _mCo2PlenBefore10 = value;
                OnPropertyChanged("MCo2PlenBefore10");
            }
        }

        /// <summary>
        /// Видимый от пользователя предел Сво для СО2 до 10.
        /// </summary>
        public double MCo2FreeBefore10
        {
            get
            {
                return _mCo2FreeBefore10;
            }

            set
            {
                _mCo2FreeBefore10 = value;
                OnPropertyChanged("MCo2FreeBefore10");
            }
        }

        /// <summary>
        /// Видимый от пользователя предел Плен для СО2 после 10.
        /// </summary>
        public double MCo2PlenAfter10
        {
            get
            {
                return _mCo2PlenAfter10;
            }

            set
            {
                _mCo2PlenAfter10 = value;
                OnPropertyChanged("MCo2PlenAfter10");
            }
        }

        /// <summary>
        /// Видимый от пользователя предел Сво для СО2 после 10.
        /// </summary>
        public double MCo2FreeAfter10
        {
            get
            {
                return _mCo2FreeAfter10;
            }

            set
            {
                _mCo2FreeAfter10 = value;
                OnPropertyChanged("MCo2FreeAfter10");
            }
        }

        /// <summary>
        /// Видимый от пользователя порог для 𝐻2.
        /// </summary>
        public double H2
        {
            get
            {
                return _h2;
            }

            set
            {
                _h2 = value;
                // The gas thresholds H2 through Co2, together with ECxHy, are read from the
                // database. O2, N2, H2O and Ionol are never set by GetSetupTables and stay at
                // zero.
                OnPropertyChanged("H2");
            }
        }

        /// <summary>
        /// Видимый от пользователя порог для 𝐶𝐻4.
        /// </summary>
        public double Ch4
        {
            get
            {
                return _ch4;
            }

            set
            {
                _ch4 = value;
                OnPropertyChanged("Ch4");
            }
        }

        /// <summary>
        /// Видимый от пользователяпорог для 𝐶2𝐻2.
        /// </summary>
        public double C2H2
        {
            get
            {
                return _c2H2;
            }

            set
            {
                _c2H2 = value;
                OnPropertyChanged("C2H2");
            }
        }

        /// <summary>
        /// Видимый от пользователяпорог для 𝐶2𝐻4.
        /// </summary>
        public double C2H4
        {
            get
            {
                return _c2H4;
            }

            set
            {
                _c2H4 = value;
                OnPropertyChanged("C2H4");
            }
        }

        /// <summary>
        /// Видимый от пользователя порог для 𝐶2𝐻6.
        /// </summary>
        public double C2H6
        {
            get
            {
                return _c2H6;
            }

            set
            {
                _c2H6 = value;
                OnPropertyChanged("C2H6");
            }
        }

        /// <summary>
        /// Видимый от пользователя порог для 𝐶𝑂.
        /// </summary>
        public double CO
        {
            get
            {
                return _co;
            }

            set
            {
                _co = value;
                OnPropertyChanged("CO");
            }
        }

        /// <summary>
        /// Видимый от пользователя порог для 𝐶𝑂2
        /// </summary>
        public double Co2
        {
            get
            {
                return _co2;
            }

            set
            {
                _co2 = value;
                OnPropertyChanged("Co2");
            }
        }

        /// <summary>
        /// Видимый от пользователя порог для 𝑂2
        /// </summary>
        public double O2
        {
            get
            {
                return _o2;
            }

            set
            {
                // Stays at its default value of 0 unless something else assigns it.
                _o2 = value;
                OnPropertyChanged("O2");
            }
        }

        /// <summary>
        /// Видимый от пользователя порог для 𝑁2
        /// </summary>
        public double N2
        {
            get
            {
                return _n2;
            }

            set
            {
                _n2 = value;
                OnPropertyChanged("N2");
            }
        }

        /// <summary>
        /// Видимый от пользователя порог для 𝐻2𝑂
        /// </summary>
        public double H2O
        {
            get
            {
                return _h2o;
            }

            set
            {
                _h2o = value;
                OnPropertyChanged("H2O");
            }
        }

        /// <summary>
        /// Видимый от пользователя порог для ионола
        /// </summary>
        public double Ionol
        {
            get
            {
                return _ionol;
            }

            set
            {
                _ionol = value;
                OnPropertyChanged("Ionol");
            }
        }

        /// <summary>
        /// Видимый от пользователя порог для Сумма 𝐶𝑥𝐻𝑦
        /// </summary>
        public double ECxHy
        {
            get
            {
                return _eCxHy;
            }

            set
            {
                _eCxHy = value;
                // Filled from the ECxHy column by GetSetupTables.
                OnPropertyChanged("ECxHy");
            }
        }

        /// <summary>
        /// Выброс события изменения свойства
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Выброс события изменения свойства
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            // Same copy-then-invoke pattern as in Transformer, so a concurrent unsubscribe cannot
            // lead to a null call.
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
