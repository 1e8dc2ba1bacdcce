namespace Welnovel.Analytic31.Combine.Base
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    /// <summary>
    /// Настройки одного расчета (раздела отчета). Ids и Name без значения - это Id (как в копии
    /// класса в CombineStream, 157).
    /// </summary>
    [Serializable]
    public class CalculationSettings : INotifyPropertyChanged
    {
        private string[] _ids;
        private string _name;
        private int _index;
        private bool _isActive;
        private ObservableCollection<Parameter> _parameters = new ObservableCollection<Parameter>();

        // Names of the common parameters of a section (Astm2421_2021 names them by nameof on this class).
        public const string CommonReference = CombineBase.CommonReference;
        public const string CommonConcType = CombineBase.CommonConcType;
        public const string CommonConcUnit = CombineBase.CommonConcUnit;
        public const string CommonRounding = CombineBase.CommonRounding;
        public const string CommonNewPdfPage = CombineBase.NewPdfPage;

        /// <summary>
        /// Id, IsEnabled and Version raise no PropertyChanged.
        /// </summary>
        public string Id { get; set; }

        public bool IsEnabled { get; set; }

        public int Version { get; set; }

        public string[] Ids
        {
            get
            {
                // A null or empty list is replaced by {Id} and stored, so a later change of Id
                // does not reach it. The replacement raises no PropertyChanged.
                if (_ids == null || _ids.Length < 1)
                {
                    _ids = new[] { Id };
                }
                return _ids;
            }
            set
            {
                _ids = value;
                OnPropertyChanged("Ids");
            }
        }

        public string Name
        {
            get
            {
                // The Id fallback is stored too, so it stays after Id changes, and no
                // PropertyChanged is raised.
                if (string.IsNullOrEmpty(_name))
                {
                    _name = Id;
                }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                OnPropertyChanged("Index");
            }
        }

        public ObservableCollection<Parameter> Parameters
        {
            get { return _parameters; }
            set
            {
                _parameters = value;
                OnPropertyChanged("Parameters");
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Subscribers are not serialized with the settings.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            // Lists display the name, or the Id when no name is set.
            return Name;
        }
    }
}
