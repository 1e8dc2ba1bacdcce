/*
 * Base type for every step of a processing section. The XmlInclude list lets XmlSerializer write
 * and read the listed subclasses through members typed as ProcessingItem. Callers must pass the
 * instrument to Init before calling Work. Work marks the item busy, waits one second, runs the
 * subclass's DoWork, and clears IsBusy even when DoWork throws. CreateInstance returns a new
 * object of the concrete type.
 */
using System.Threading;
using System.Xml.Serialization;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Plugin.Common;

// ReSharper disable once CheckNamespace
namespace Welnovel.Panel.Scheduler.Tasks.Events.Model
{
    [XmlInclude(typeof(SetParamProcessingItem))]
    [XmlInclude(typeof(WaitForTimeProcessingItem))]
    [XmlInclude(typeof(SetVariablesProcessingItem))]
    [XmlInclude(typeof(GetParamValueProcessingItem))]
    [XmlInclude(typeof(TestVacuumProcessingItem))]
    [XmlInclude(typeof(TestVacuumSummarizingProcessingItem))]
    [XmlInclude(typeof(ChromatographCommandProcessingItem))]
    [XmlInclude(typeof(WaitForParamValueProcessingItem))]
    public abstract class ProcessingItem : NotifyPropertyChanged, IPluginMetadata
    {
        /// <summary>
        /// Null until Init is called; subclasses use it in DoWork without checking.
        /// </summary>
        protected Common.IInstrument2 Instrument;

        #region Fields

        public const string IsActivePropertyName = "IsActive";

        public const string CommentPropertyName = "Comment";
        private string _comment;

        public const string IsBusyPropertyName = "IsBusy";
        private bool _isBusy = false;

        #endregion

        #region IPluginMetadata

        public abstract string Id { get; }

        public abstract string Name { get; }

        protected abstract ProcessingResult DoWork();

        #endregion

        #region Methods

        public abstract ProcessingItem CreateInstance();
        
        #endregion

        private bool _isActive = true;

        #region Properties

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                SetProperty(ref _isActive, value, IsActivePropertyName);
            }
        }

        public string Comment
        {
            get { return _comment; }
            set
            {
                SetProperty(ref _comment, value, CommentPropertyName);
            }
        }

        public void Init(Common.IInstrument2 instrument)
        {
            Instrument = instrument;
        }

        /// <summary>
        /// XmlIgnore keeps this run-time busy flag out of saved configuration.
        /// </summary>
        [XmlIgnore]
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, IsBusyPropertyName); }
        }

        #endregion

        #region Work

        public ProcessingResult Work()
        {
            IsBusy = true;
            try
            {
                // Every item that runs through Work pauses one second first, so a section with N
                // such items takes at least N seconds.
                Thread.Sleep(1000);
                return DoWork();
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion
    }
}
