using System.ComponentModel;
using System.IO;
using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.Periphery.ASCommon
{
    /// <summary>
    /// Пробирка последовательности автосамплера: номер, информация о пробе и состояние обработки.
    /// </summary>
    public class ASVial : BasePropertyChanged, ISample
    {
        /// <summary>
        /// Состояние обработки пробирки (StateToString даёт текст); остальные имена - прежние
        /// названия тех же состояний в плагинах.
        /// </summary>
        public enum ProcessingState
        {
            None = 0,
            Transfer,
            ErrorTransfer,
            Incubation,
            Sampling,
            Analyse,
            InterruptAnalyse,
            Paused,
            Cleaning,
            Scipped,
            Done,

            /// <summary>
            /// Aliases share the numeric values of the main names. A switch cannot list an alias
            /// and its target together, and ToString on a shared value may return any of its names.
            /// </summary>
            Normal = None,
            Wait = None,
            Waiting = None,
            NotStarted = None,
            Injected = Transfer,
            Incubating = Incubation,
            Analysing = Analyse,
            RunNow = Analyse,
            Interrupted = InterruptAnalyse,
            Interupt = InterruptAnalyse,
            InterruptBySerialPort = InterruptAnalyse,
            Cancellation = InterruptAnalyse,
            Aborted = InterruptAnalyse,
            Pause = Paused,
            Missed = Scipped,
            Ended = Done
        }

        public const string VialNumberStr = "VialNumber";
        public const string StateStr = "State";
        public const string SampleInfoStr = "SampleInfo";

        private ISampleInfo _sampleInfo;

        [Browsable(false)]
        public bool IsLoading { get; set; }

        public virtual int VialNumber
        {
            get { return Get<int>(VialNumberStr); }
            set { Set(VialNumberStr, value); }
        }

        [Browsable(false)]
        public ProcessingState State
        {
            get { return Get<ProcessingState>(StateStr); }
            set { Set(StateStr, value); }
        }

        [Browsable(false)]
        public ISampleInfo SampleInfo
        {
            get { return _sampleInfo; }
            set
            {
                // Unsubscribes from the previous info so it no longer raises changes on this vial.
                if (_sampleInfo != null)
                    _sampleInfo.PropertyChanged -= SampleInfoPropertyChanged;
                _sampleInfo = value;
                if (_sampleInfo != null)
                    _sampleInfo.PropertyChanged += SampleInfoPropertyChanged;
                OnPropertyChanged(SampleInfoStr);
            }
        }

        /// <summary>
        /// Информация о пробе в виде строки хоста, чтобы она сохранялась вместе с пробиркой.
        /// </summary>
        public string SampleInfoSource
        {
            get { return SampleInfo == null ? null : SampleInfo.Serialize(); }
            // An empty string, or no host yet, gives null. Info loaded before ASStatic.Host is set
            // is therefore lost.
            set { SampleInfo = ASStatic.Host == null || string.IsNullOrEmpty(value) ? null : ASStatic.Host.GetSampleInfo(value); }
        }

        void SampleInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnSampleInfoChanged(e.PropertyName);
        }

        protected virtual void OnSampleInfoChanged(string propertyName)
        {
            // Any property change inside the sample info is reported as a change of SampleInfo.
            OnPropertyChanged(SampleInfoStr);
        }

        /// <summary>
        /// Пробирка занята, пока идёт её перенос, подготовка или анализ.
        /// </summary>
        [Browsable(false)]
        public bool IsBusy
        {
            get
            {
                switch (State)
                {
                    case ProcessingState.Transfer:
                    case ProcessingState.Incubation:
                    case ProcessingState.Sampling:
                    case ProcessingState.Analyse:
                    case ProcessingState.Paused:
                    case ProcessingState.Cleaning:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Keeps a skipped vial skipped whatever state later steps try to set.
        /// </summary>
        public void SetStateIfNoScipped(ProcessingState state)
        {
            if (State != ProcessingState.Scipped)
                State = state;
        }

        public virtual void Save(Stream stream)
        {
            // Load must read in the same order. A null SampleInfo is written as an empty string
            // and loads back as null. State is not saved, so a loaded vial starts in None.
            stream.WriteInt(VialNumber);
            stream.WriteString(SampleInfoSource ?? string.Empty);
        }

        public virtual void Load(Stream stream)
        {
            VialNumber = stream.ReadInt();
            SampleInfoSource = stream.ReadString();
        }
    }

    /// <summary>
    /// Пробирка, анализируемая по одному из методов модели (MethodId).
    /// </summary>
    public class ASMethodVial : ASVial
    {
        public const string MethodIdStr = "MethodId";

        public string MethodId
        {
            get { return Get<string>(MethodIdStr); }
            set { Set(MethodIdStr, value); }
        }

        public override void Save(Stream stream)
        {
            base.Save(stream);
            // Written after the base fields and read back in the same place. A null MethodId is
            // saved as an empty string and loads back as an empty string, not null.
            stream.WriteString(MethodId ?? string.Empty);
        }

        public override void Load(Stream stream)
        {
            base.Load(stream);
            MethodId = stream.ReadString();
        }
    }
}
