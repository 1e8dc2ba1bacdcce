namespace Welnovel.AnalogTransmitter.DataProvider.GlobalError
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Serialization;
    using Welnovel.AnalogTransmitter.DataProvider.Helpers;
    using Welnovel.Converter.Common.CommonControls;
    using Welnovel.Panel.Common.Helpers;
    using NotifyPropertyChanged = Welnovel.AnalogTransmitter.DataProvider.Helpers.NotifyPropertyChanged;

    /// <summary>
    /// Настройки провайдера сигнала общей авари
    /// </summary>
    public class GlobalErrorDataProviderSettings : NotifyPropertyChanged
    {
        /// <summary>
        /// With these defaults a new provider reports any error on channel 0 in common mode, signal
        /// On.
        /// </summary>
        private GlobalErrorSource _source = GlobalErrorSource.Analytic;
        private Bits _bit = Bits.Bit0;
        private string _analyticProject;
        private bool _isCommonResult = true;
        private ErrorSignalMeaning _errorSignalMeaning = ErrorSignalMeaning.On;
        private int _channel = 0;

        /// <summary>
        /// Имя свойства тип источеника ошибок
        /// </summary>
        public const string SourcePropertyName = "Source";

        /// <summary>
        /// Теп источника ошибок
        /// </summary>
        public GlobalErrorSource Source 
        {
            get { return _source; }
            // SetProperty raises PropertyChanged, which the provider turns into a settings save
            // and a data refresh.
            set { SetProperty(ref _source, value, SourcePropertyName); }
        }

        /// <summary>
        /// Имя свойства биты
        /// </summary>
        public const string BitPropertyName = "Bit";

        /// <summary>
        /// Свойство просмотра
        /// </summary>
        public Bits Bit 
        {
            get { return _bit; }
            // Cast to uint and used as a mask over the chosen source word.
            set { SetProperty(ref _bit, value, BitPropertyName); }
        }

        /// <summary>
        /// Имя свойства проекта аналитического прибора
        /// </summary>
        public const string AnalyticProjectPropertyName = "AnalyticProject";

        /// <summary>
        /// Проект аналитического прибора
        /// </summary>
        public string AnalyticProject 
        {
            get { return _analyticProject; }
            set { SetProperty(ref _analyticProject, value, AnalyticProjectPropertyName); }
        }

        /// <summary>
        /// Имя свойства выводить общий результат
        /// </summary>
        public const string IsCommonResultPropertyName = "IsCommonResult";

        /// <summary>
        /// Признак вывода общего результата
        /// </summary>
        public bool IsCommonResult 
        {
            get { return _isCommonResult; }
            // When true, Source and Bit are not consulted by the provider.
            set { SetProperty(ref _isCommonResult, value, IsCommonResultPropertyName); }
        }

        /// <summary>
        /// Имя свойства смысл сигнала ошибки
        /// </summary>
        public const string ErrorSignalMeaningPropertyName = "ErrorSignalMeaning";

        /// <summary>
        /// Смысл сигнала ошибки
        /// </summary>
        public ErrorSignalMeaning ErrorSignalMeaning 
        {
            get { return _errorSignalMeaning; }
            set { SetProperty(ref _errorSignalMeaning, value, ErrorSignalMeaningPropertyName); }
        }

        /// <summary>
        /// Имя свойства канал
        /// </summary>
        public const string ChannelPropertyName = "Channel";

        /// <summary>
        /// Канал
        /// </summary>
        public int Channel
        {
            get { return _channel; }
            // Matched against the bus Channel and used as the registry lookup key.
            set { SetProperty(ref _channel, value, ChannelPropertyName); }
        }
    }
}
