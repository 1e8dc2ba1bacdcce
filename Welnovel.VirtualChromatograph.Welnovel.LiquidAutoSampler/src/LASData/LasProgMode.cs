using System;
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.Helpers;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData
{
    /// <summary>
    /// Autosampler prog mode class.
    /// </summary>
    [Serializable]
    public class LasProgMode:ILasProgMode,INotifyPropertyChanged
    {
        /// <summary>
        /// Name of the program mode.
        /// </summary>
        public static string DefaultModeName = "Default";

        /// <summary>
        /// Method name field.
        /// </summary>
        private string _methodName = DefaultModeName;

        /// <summary>
        /// Path of the peogram mode field.
        /// </summary>
        private string _methodPath = string.Empty;

        /// <summary>
        /// Method Id field.
        /// </summary>
        private string _methodId = Guid.NewGuid().ToString("N");

        /// <summary>
        /// The constant default mode identifier.
        /// </summary>
        public const string DefaultModeId = "{DB35C1C1-DE71-47C6-9F7B-DC33FB22FC0D}";

        /// <summary>
        /// Is analysis field.
        /// </summary>
        private bool _isAnalysis;

        /// <summary>
        /// Commands field.
        /// </summary>
        private AsModeCommands _commands = new AsModeCommands();

        /// <summary>
        /// Gets or sets method name.
        /// </summary>
        public string MethodName
        {
            get
            {
                return _methodName;
            }
            set
            {
                _methodName = value;
                RaisePropertyChanged("MethodName");
            }
        }

        /// <summary>
        /// Gets or sets method path.
        /// </summary>
        public string MethodPath
        {
            get { return _methodPath; }
            // MethodPath raises no PropertyChanged event, unlike the other setters here.
            set { _methodPath = value; }
        }

        /// <summary>
        /// Gets or sets method id.
        /// </summary>
        public string MethodId
        {
            // A fresh instance gets a random 32-digit hex id with no braces, a different format
            // from DefaultModeId.
            get { return _methodId; }
            set
            {
                _methodId = value;
                RaisePropertyChanged("MethodId");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is analysis.
        /// </summary>
        public bool IsAnalysis
        {
            get { return _isAnalysis; }
            set
            {
                _isAnalysis = value;
                RaisePropertyChanged("IsAnalysis");
            }
        }

        /// <summary>
        /// Gets or sets commands.
        /// </summary>
        public AsModeCommands Commands
        {
            get { return _commands; }
            // Commands raises no change event, so listeners only see changes made inside the
            // collection object itself.
            set { _commands = value; }
        }

        /// <summary>
        ///  Property changed event.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="name">Name.</param>
        private void RaisePropertyChanged(string name)
        {
            // The handler is read twice without a local copy, so a handler removed between the
            // check and the call can raise a NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
