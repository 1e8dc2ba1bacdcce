using System;
using System.ComponentModel;

namespace Welnovel.Chromatogram.Energy.Process
{
    /// <summary>
    /// Модель данных строки трансформатора.
    /// </summary>
    public class Transformer : INotifyPropertyChanged
    {
        /// <summary>
        /// Идентификатор трансформатора
        /// </summary>
        private int _key;
        /// <summary>
        /// Станция
        /// </summary>
        private string _station;
        /// <summary>
        /// Место
        /// </summary>
        private string _place;
        /// <summary>
        /// Название трансформатора
        /// </summary>
        private string _transformerName;

        /// <summary>
        /// Название отчета
        /// </summary>
        private string _reportName;

        /// <summary>
        /// Максимальная дата анализа
        /// </summary>
        private DateTime? _maxAnalyseDate;
        /// <summary>
        /// Класс напряжения
        /// </summary>
        private string _voltageClass;
        /// <summary>
        /// Дата следующего анализа
        /// </summary>
        private DateTime? _nextAnalyseDate;
        /// <summary>
        /// Тип защиты масла
        /// </summary>
        private string _oilProtectionType;
        /// <summary>
        /// Модель трансформатора
        /// </summary>
        private string _transformerModel;
        /// <summary>
        /// Мощность трансформатора
        /// </summary>
        private string _transformerCapacity;
        /// <summary>
        /// Тип масла
        /// </summary>
        private string _oilType;
        /// <summary>
        /// Завод
        /// </summary>
        private string _plant;
        /// <summary>
        /// Серийный номер
        /// </summary>
        private string _plantNum;
        /// <summary>
        /// Дата создания
        /// </summary>
        private DateTime? _createDate;
        /// <summary>
        /// Дата введения В эксплуатацию
        /// </summary>
        private DateTime? _beginWorkDate;
        /// <summary>
        /// Признак частоты контроля
        /// </summary>
        private string _color;

        /// <summary>
        /// Количество замеров
        /// </summary>
        private int _analysCount;

        /// <summary>
        /// Тип оборудования
        /// </summary>
        private DeviceType _deviceType;

        /// <summary>
        /// Идентификатор трансформатора
        /// </summary>
        public int Key
        {
            get 
            { 
                return _key; 
            }

            set
            {
                _key = value;
                // Each setter raises PropertyChanged even when the value has not changed. The name
                // string must match the property name, or WPF bindings will not refresh.
                OnPropertyChanged("Key");
            }
        }

        /// <summary>
        /// Видимая от пользователя станция
        /// </summary>
        public string Station
        {
            get
            {
                return _station;
            }

            set
            {
                _station = value;
                OnPropertyChanged("Station");
            }
        }

        /// <summary>
        /// Видимое от пользоавтеля место
        /// </summary>
        public string Place
        {
            get
            {
                return _place;
            }

            set
            {
                _place = value;
                OnPropertyChanged("Place");
            }
        }

        /// <summary>
        /// Видимое от пользователя название трансформатора.
        /// </summary>
        public string TransformerName
        {
            get 
            { 
                return _transformerName; 
            }

            set
            {
                _transformerName = value;
                OnPropertyChanged("TransformerName");
            }
        }

        /// <summary>
        /// Название отчета задаётся вручную
        /// </summary>
        public string ReportName
        {
            get
            {
                return _reportName;
            }

            set
            {
                _reportName = value;
                OnPropertyChanged("ReportName");
            }
        }

        /// <summary>
        /// Видимая от пользователя максимальная дата анализа
        /// </summary>
        public DateTime? MaxAnalyseDate
        {
            get 
            { 
                return _maxAnalyseDate; 
            }

            set
            {
                _maxAnalyseDate = value;
                OnPropertyChanged("MaxAnalyseDate");
            }
        }

        /// <summary>
        /// Видимый от пользователя класс напряжения.
        /// </summary>
        public string VoltageClass
        {
            get
            {
                return _voltageClass;
            }

            set
            {
                _voltageClass = value;
                OnPropertyChanged("VoltageClass");
            }
        }

        /// <summary>
        /// Видимая от пользователя дата следующего анализа.
        /// </summary>
        public DateTime? NextAnalyseDate
        {
            get
            {
                return _nextAnalyseDate;
            }

            set
            {
                _nextAnalyseDate = value;
                OnPropertyChanged("NextAnalyseDate");
            }
        }

        /// <summary>
        /// Видимый от пользователя тип защиты масла.
        /// </summary>
        public string OilProtectionType
        {
            get
            {
                return _oilProtectionType;
            }

            set
            {
                _oilProtectionType = value;
                OnPropertyChanged("OilProtectionType");
            }
        }

        /// <summary>
        /// Видимая от пользователя модель трансформатора.
        /// </summary>
        public string TransformerModel
        {
            get 
            { 
                return _transformerModel; 
            }

            set
            {
                _transformerModel = value;
                OnPropertyChanged("TransformerModel");
            }
        }

        /// <summary>
        /// Видимая отп пользователя мощность трансформатора.
        /// </summary>
        public string TransformerCapacity
        {
            get
            {
                return _transformerCapacity;
            }

            set
            {
                _transformerCapacity = value;
                OnPropertyChanged("TransformerCapacity");
            }
        }

        /// <summary>
        /// Видимый от пользователя тип масла
        /// </summary>
        public string OilType
        {
            get
            {
                return _oilType;
            }

            set
            {
                _oilType = value;
                OnPropertyChanged("OilType");
            }
        }

        /// <summary>
        /// Видимый от пользователя завод-изготовитель.
        /// </summary>
        public string Plant
        {
            get
            {
                return _plant;
            }

            set
            {
                _plant = value;
                OnPropertyChanged("Plant");
            }
        }

        /// <summary>
        /// Видимый от пользователя серийный номер.
        /// </summary>
        public string PlantNum
        {
            get
            {
                return _plantNum;
            }

            set
            {
                _plantNum = value;
                OnPropertyChanged("PlantNum");
            }
        }

        /// <summary>
        /// Видимая от пользовтеля дата создания.
        /// </summary>
        public DateTime? CreateDate
        {
            get
            {
                return _createDate;
            }

            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        /// <summary>
        /// Видимая от пользователя дата начала работы/
        /// </summary>
        public DateTime? BeginWorkDate
        {
            get
            {
                return _beginWorkDate;
            }

            set
            {
                _beginWorkDate = value;
                OnPropertyChanged("BeginWorkDate");
            }
        }

        /// <summary>
        /// Видимый от пользователя признак частоты контроля.
        /// </summary>
        public string Color
        {
            get
            {
                return _color;
            }

            set
            {
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        /// <summary>
        /// Видимое от пользователя количество замеров
        /// </summary>
        public int AnalysCount
        {
            get
            {
                return _analysCount;
            }

            set
            {
                _analysCount = value;
                OnPropertyChanged("AnalysCount");
            }
        }

        /// <summary>
        /// Тип оборудования
        /// </summary>
        public DeviceType DeviceType
        {
            get
            {
                return _deviceType;
            }

            set
            {
                _deviceType = value;
                OnPropertyChanged("DeviceType");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the check and the call cannot cause a null call.
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
