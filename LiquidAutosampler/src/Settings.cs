using System.Collections.Generic;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Common.Helpers.NotifyPropertyChanged;
using Calibration = Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2.LASData.LASCalibration;
using System;
using System.Xml.Serialization;

namespace LiquidAutosampler
{
    /// <summary>
    /// Settings plug-ins
    /// </summary>
    public class Settings : NotifyPropertyChanged, ISequence 
    {
        /// <summary>
        /// Plugin id
        /// </summary>
        private string _id = System.Guid.NewGuid().ToString("B");
        /// <summary>
        /// A collection of samples
        /// </summary>
        /// <value>View collection of samples</value>
        public IEnumerable<ISample> Samples 
        { 
            // The analyses themselves serve as the sample list.
            get { return Analyses; }
        }

        /// <summary>
        /// Получить или задать Id плз
        /// </summary>
        public string Id 
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        /// <summary>
        /// Analyses
        /// </summary>
        private Analysis.Analyses _analyses;
        /// <summary>
        /// Analyses
        /// </summary>
        public Analysis.Analyses Analyses 
        {
            // The collection is created lazily, so this property never returns null.
            get { return _analyses ?? (_analyses = new Analysis.Analyses()); }
            set { SetProperty(ref _analyses, value); }
        }

        /// <summary>
        /// Configuration Tab
        /// </summary>
        private Configuration _configuration;
        /// <summary>
        /// Configuration Tab
        /// </summary>
        public Configuration Configuration 
        {
            get 
            { 
              // Each read relinks Mode and Configuration to each other, so whichever object is
              // deserialized or assigned second is still connected to the first.
              if (_configuration == null)
              {
                  _configuration = new Configuration();
              }
              if (_mode != null)
              {
                  _mode.Configuration = _configuration;
                  _configuration.Mode = _mode;
              }

               return _configuration; 
            }
            // The setter does not relink; the link is made on the next read of either property.
            set { SetProperty(ref _configuration, value); }
        }

        /// <summary>
        /// Mode Tab
        /// </summary>
        private Mode _mode;
        /// <summary>
        /// Mode Tab
        /// </summary>
        public Mode Mode 
        {
            get 
            {
                // Mirrors the Configuration getter, so reading either side links the pair.
                if (_mode == null)
                {
                    _mode = new Mode();
                }
                if (_configuration != null)
                {
                    _mode.Configuration = _configuration;
                    _configuration.Mode = _mode;
                }
                return _mode; 
            }
            set { SetProperty(ref _mode, value); }
        }

        /// <summary>
        /// Initialization tab
        /// </summary>
        private Initialization _initialization;
         /// <summary>
        /// Initialization tab
        /// </summary>
        public Initialization Initialization
        {
            get { return _initialization ?? (_initialization = new Initialization()); }
            set { SetProperty(ref _initialization, value); }
        }

        /// <summary>
        /// Calibration tab
        /// </summary>
        private Calibration _calibration;
        /// <summary>
        /// Calibration tab
        /// </summary>
        [XmlIgnore]
        public Calibration Calibration
        {
            // Calibration and Service are not saved. After a restore they start fresh, and Service
            // is filled from device data.
            get { return _calibration ?? (_calibration = new Calibration()); }
            set { SetProperty(ref _calibration, value); }
        }

        /// <summary>
        /// Service tab
        /// </summary>
        private Service _service;
        /// <summary>
        /// Service tab
        /// </summary>
        [XmlIgnore]
        public Service Service
        {
            get { return _service ?? (_service = new Service()); }
            set { SetProperty(ref _service, value); }
        }

        /// <summary>
        /// Process status 
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Process status 
        /// </summary>
        [XmlIgnore]
        public bool IsBusy 
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }
    }
}
