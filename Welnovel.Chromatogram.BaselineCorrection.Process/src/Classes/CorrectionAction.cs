/*
 * Describes one correction step: its kind, the detector whose channel it changes, and the time
 * interval it covers. Each setter stores its value and then raises PropertyChanged with the
 * property name. TimeAdapter exposes the two interval bounds as NumberAdapter objects built from
 * delegates wrapping those setters and getters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Welnovel.Chromatogram.BaselineCorrection.Process.Helpers;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Chromatogram.BaselineCorrection.Process.Classes
{
    [Serializable]
    public class CorrectionAction : INotifyPropertyChanged
    {
        private CorrectionType _correctionType;
        private readonly NumberAdapter[] _timeAdapter;
        private string _detector;
        /// <summary>
        /// NaN marks a bound that has not been set.
        /// </summary>
        private double _beginInterval = double.NaN;
        private double _endInterval = double.NaN;

        public CorrectionAction()
        {
            // Index 0 adapts BeginInterval and index 1 EndInterval.
            _timeAdapter = new[]
            {
                new NumberAdapter(() => BeginInterval, v => BeginInterval = v),
                new NumberAdapter(() => EndInterval, v => EndInterval = v)
            };
        }

        public CorrectionType CorrectionType
        {
            get { return _correctionType; }
            set
            {
                _correctionType = value;
                PropertyChanged.Raise(this, "CorrectionType");
            }
        }

        public IEnumerable<NumberAdapter> TimeAdapter
        {
            get { return _timeAdapter; }
        }

        public double BeginInterval
        {
            get { return _beginInterval; }
            set
            {
                _beginInterval = value;
                PropertyChanged.Raise(this, "BeginInterval");
            }
        }

        public double EndInterval
        {
            get { return _endInterval; }
            set
            {
                _endInterval = value;
                PropertyChanged.Raise(this, "EndInterval");
            }
        }

        public string Detector
        {
            get { return _detector; }
            set
            {
                _detector = value;
                PropertyChanged.Raise(this, "Detector");
            }
        }

        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
