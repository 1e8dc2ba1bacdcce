/*
 * Serializable settings for a mass-filtered channel: a scan id plus a filter made of mass ranges
 * and a build type. Changing either bound of a range clears its original mass, and that is what
 * turns IsSingleMass off.
 */
using System;
using System.Collections.Generic;

using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;

using Welnovel.Account;
using Welnovel.Logger;
using Welnovel.Analytic31.ViewModel.Properties;
using Welnovel.CommonSettingsLibrary;

namespace Welnovel.Analytic31.ViewModel
{
    [Serializable]
    public class MsdChannelInfo
    {
        public int ScanId { get; set; } 

        public MassFilter MassFilter { get; set; }
    }

    [Serializable]
    public class MassFilter
    {
        public List<MassRange> Ranges { get; set; }

        public BuildType BuildType { get; set; } 
    }

    [Serializable]
    public class MassRange
    {
        #region Fields
        private double _startMass;
        private double _endMass;
        #endregion

        public bool IsEmpty
        { 
            // A range whose start equals or exceeds its end counts as empty, e.g. 50 to 50.
            get { return StartMass >= EndMass; }
        }

        public double StartMass
        {
            get
            {
                return _startMass;
            }
            set
            {
                // Only a real change resets OriginalMass, so assigning the same value keeps a
                // single-mass range; set OriginalMass after both bounds.
                if(_startMass != value)
                {
                    _startMass = value;
                    OriginalMass = Double.NaN;
                }
            }
        }

        public double EndMass
        {
            get
            {
                return _endMass;
            }
            set
            {
                if(_endMass != value)
                {
                    _endMass = value;
                    OriginalMass = Double.NaN;
                }
            }
        }

        /// <summary>
        /// Defaults to 0.0, not NaN, so a new range reports IsSingleMass true until a bound
        /// changes.
        /// </summary>
        public double OriginalMass { get; set; }

        public bool IsSingleMass
        {
            get { return !double.IsNaN(OriginalMass); }
        }
    }
}
