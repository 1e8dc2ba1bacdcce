using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;

namespace EvrelioAutosampler
{
    /// <summary>
    /// Settings model
    /// </summary>
    public class Settings : NotifyPropertyChanged, ISequence
    {
        /// <summary>
        /// A new braced GUID for each instance, replaced when a stored value is loaded.
        /// </summary>
        private string _id = Guid.NewGuid().ToString("B");
        private Analysis.Analyses _analyses;
        private Mode _mode;
        private bool _isBusy;

        /// <summary>
        /// Gets or sets Id
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, () => Id); }
        }

        /// <summary>
        /// Gets or sets Analyzes
        /// </summary>
        public Analysis.Analyses Analyses
        {
            // Created on first read, so the engine never sees a null list.
            get { return _analyses ?? (_analyses = new Analysis.Analyses()); }
            set { SetProperty(ref _analyses, value, () => Analyses); }
        }

        /// <summary>
        /// Gets or sets Mode
        /// </summary>
        public Mode Mode
        {
            // Never null, so engine settings always apply, with zero washes by default.
            get { return _mode ?? (_mode = new Mode()); }
            set { SetProperty(ref _mode, value, () => Mode); }
        }

        /// <summary>
        /// Gets/sets whether there are samples being processed
        /// </summary>
        [XmlIgnore]
        public bool IsBusy
        {
            // Excluded from XML so a saved state never loads as busy.
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, () => IsBusy); }
        }

        /// <summary>
        /// Gets samples
        /// </summary>
        public IEnumerable<ISample> Samples
        {
            // The same collection exposed as samples, so edits to analyses show here too.
            get { return Analyses; }
        }
    }
}
