/*
 * A bindable container for the noise interval search options that implements INoiseSettings. Every
 * setter goes through SetProperty with no checks, so the interval bounds and the length take any
 * value. InstrumentType and Document are held in its own fields, apart from the values that
 * DetectorSettings reads from CommonSettings.
 */
using Welnovel.Reference.Helpers;

namespace Welnovel.Chromatogram.Checkup.Process
{
    public class NewNoiseSettings : NotifyPropertyChanged, INoiseSettings
    {
        double _beginNoiseInterval;
        public double BeginNoiseInterval { get { return _beginNoiseInterval; } set { SetProperty(ref _beginNoiseInterval, value); } }

        double _endNoiseInterval;
        public double EndNoiseInterval { get { return _endNoiseInterval; } set { SetProperty(ref _endNoiseInterval, value); } }

        bool _useGraphicInterval;
        public bool UseGraphicInterval { get { return _useGraphicInterval; } set { SetProperty(ref _useGraphicInterval, value); } }

        /// <summary>
        /// The minimum-noise interval search is on by default; every other flag starts false.
        /// </summary>
        bool _findIntervalWithMinNoise = true;
        public bool FindIntervalWithMinNoise { get { return _findIntervalWithMinNoise; } set { SetProperty(ref _findIntervalWithMinNoise, value); } }

        bool _findWithSatisfactoryDrift;
        public bool FindWithSatisfactoryDrift { get { return _findWithSatisfactoryDrift; } set { SetProperty(ref _findWithSatisfactoryDrift, value); } }

        bool _allowDrift;
        public bool AllowDrift { get { return _allowDrift; } set { SetProperty(ref _allowDrift, value); } }

        double _intervalLength;
        public double IntervalLength { get { return _intervalLength; } set { SetProperty(ref _intervalLength, value); } }

        string _instrumentType;
        public string InstrumentType { get { return _instrumentType; } set { SetProperty(ref _instrumentType, value); } }

        string _document;
        public string Document { get { return _document; } set { SetProperty(ref _document, value); } }
    }
}
