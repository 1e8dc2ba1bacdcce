/*
 * Declares the search options and the settings object that carries them to the search extension.
 * Each property stores a field and raises OnPropertyChanged with its own name. SearchEngine reads
 * the purpose, search type and text patterns, and SearchExtension reads the engine type. Unset
 * text fields stay null, which turns the matching criterion off.
 */
using System;
using Welnovel.Analytic31.Calculation;

namespace Welnovel.Analytic31.Search
{
    /// <summary>
    /// Any disables the purpose filter. Each other member maps one-to-one to ChromatogramPurpose in
    /// SearchEngine.ToChromatogramPurpose, which needs a case for any member added here.
    /// </summary>
    public enum ChromatogramPurposeSearch
    {
        Any,
        Analysis,
        Calibration,
        ReferenceMixture,
        Baseline
    }
    
    /// <summary>
    /// Or accepts a chromatogram when any set criterion matches, And only when all do. Or is the
    /// first member, so it is the value of an unset field.
    /// </summary>
    public enum SearchType
    {
        Or,
        And
    }

    public enum SearchChromatogramType
    {
        /// <summary>
        /// Its values, turned into strings, are passed to Init in the constructor.
        /// </summary>
        Calc
    }

    /// <summary>
    /// Какую реализацию использовать (однопоточная - для отслеживанию работы в отладчике)
    /// </summary>
    public enum SearchEngineType
    {
        /// <summary>
        /// SingleThread runs the search loop with one worker, MultiThread with four.
        /// </summary>
        SingleThread,
        MultiThread
    }

    public class SearchSettings : BaseSettings
    {
        private SearchType _searchType;
        private SearchEngineType _searchEngineType;
        private ChromatogramPurposeSearch _purpose;
        /// <summary>
        /// Text criteria: null or empty means unused, and a value without '*' is matched as
        /// "*value*". Comment, SamplingPlace, SampleName and Operator are tested without a full
        /// load, while Column, PeakName and ChannelName make the search load each chromatogram
        /// completely.
        /// </summary>
        private string _comment;
        private string _samplingPlace;
        private string _sampleName;
        private string _operator;
        private string _column;
        private string _peakName;
        private string _channelName;

        public SearchSettings()
        {
            // Set explicitly because the enum default would be SingleThread.
            _searchEngineType = SearchEngineType.MultiThread;
            Init(a => a.ToString(), Enum.GetValues(typeof(SearchChromatogramType)));
        }
        
        /// <summary>
        /// Нужно удовлетворять любому паттерну или всем
        /// </summary>
        public SearchType SearchType
        {
            get { return _searchType; }
            set
            {
                _searchType = value;
                // Each setter passes its own property name as a string, so renaming a property
                // means updating that string too.
                OnPropertyChanged("SearchType");
            }
        }

        /// <summary>
        /// Какую реализацию использовать (однопоточная - для отслеживанию работы в отладчике)
        /// </summary>
        public SearchEngineType SearchEngineType
        {
            get { return _searchEngineType; }
            set
            {
                _searchEngineType = value;
                OnPropertyChanged("SearchEngineType");
            }
        }

        /// <summary>
        /// Назначение хроматограммы
        /// </summary>
        public ChromatogramPurposeSearch Purpose
        {
            get { return _purpose; }
            set
            {
                _purpose = value;
                OnPropertyChanged("Purpose");
            }
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Место отбора пробы
        /// </summary>
        public string SamplingPlace
        {
            get { return _samplingPlace; }
            set
            {
                _samplingPlace = value;
                OnPropertyChanged("SamplingPlace");
            }
        }

        /// <summary>
        /// Наименование образца
        /// </summary>
        public string SampleName
        {
            get { return _sampleName; }
            set
            {
                _sampleName = value;
                OnPropertyChanged("SampleName");
            }
        }

        /// <summary>
        /// Выполнил
        /// </summary>
        public string Operator
        {
            get { return _operator; }
            set
            {
                _operator = value;
                OnPropertyChanged("Operator");
            }
        }

        /// <summary>
        /// Номер колонки
        /// </summary>
        public string Column
        {
            get { return _column; }
            set
            {
                _column = value;
                OnPropertyChanged("Column");
            }
        }
        
        /// <summary>
        /// Имя пика
        /// </summary>
        public string PeakName
        {
            get { return _peakName; }
            set
            {
                _peakName = value;
                OnPropertyChanged("PeakName");
            }
        }

        /// <summary>
        /// Имя канала
        /// </summary>
        public string ChannelName
        {
            get { return _channelName; }
            set
            {
                _channelName = value;
                OnPropertyChanged("ChannelName");
            }
        }
        
        public override SettingsType SettingsType
        {
            // Marks these as calculation settings, and IdCalculation links them to SearchExtension
            // by its id.
            get { return SettingsType.Calculation; }
        }

        public override string IdCalculation
        {
            get { return SearchExtension.SearchExtensionId; }
        }
    }
}
