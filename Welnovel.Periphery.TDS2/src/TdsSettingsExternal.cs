/*
 * Holds the per-analysis TDS settings. TdsSettingsInternal keeps the selected mode id, two tube
 * numbers clamped to 1..50, and a delay. TdsSettings exposes that object to the panel both
 * directly and as a serialized ModeState string. Assigning ModeState replaces the whole inner
 * object and falls back to defaults when the string cannot be read. ToString looks up the mode id
 * in the owning device's mode list to produce a short caption.
 */
using System;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Peripheral.Common.Helpers.NotifyPropertyChanged;

namespace Welnovel.Periphery.TDS2
{
    public class TdsSettingsInternal : NotifyPropertyChanged
    {
        public string Mode
        {
            get { return _mode; }
            set { SetProperty(ref _mode, value); }
        }
    
        public int Tube1
        {
            get { return _tube1; }
            set { SetProperty(ref _tube1, TubeRange(value), Tube1PropertyName); }
        }
        public const string Tube1PropertyName = "Tube1";

        public int Tube2
        {
            get { return _tube2; }
            set { SetProperty(ref _tube2, TubeRange(value), Tube2PropertyName); }
        }
        public const string Tube2PropertyName = "Tube2";

        /// <summary>
        /// Clamps tube numbers into 1..MaxTubesCount: 0 becomes 1, 73 becomes 50, and 12 stays 12.
        /// </summary>
        private int TubeRange(int value)
        {
            if (value < 1)
                return 1;

            if (value > MaxTubesCount)
                return MaxTubesCount;

            return value;
        }

        private const int MaxTubesCount = 50;

        public double Delay
        {
            get { return _delay; }
            set { SetProperty(ref _delay, value, DelayPropertyName); }
        }
        public const string DelayPropertyName = "Delay";

        private string _mode;
        /// <summary>
        /// The defaults lie inside the clamped range, so a fresh object is valid without passing
        /// through the setters.
        /// </summary>
        private int _tube1 = 1;
        private int _tube2 = 1;
        private double _delay = 1;

    }

    public class TdsSettings : NotifyPropertyChanged, IPeripheralSettings
    {
        public string ModeState
        {
            get
            {
                return Serializer.SerializeToStrig(_tdsSettingsInternal);
            }
            // Replaces the inner object, so anyone holding the previous Internal keeps a stale
            // instance; a null result or a parse failure both give a fresh default object.
            set
            {
                try
                {
                    _tdsSettingsInternal = Serializer.DeserializeFromString<TdsSettingsInternal>(value) ?? new TdsSettingsInternal();
                }
                catch
                {
                    _tdsSettingsInternal = new TdsSettingsInternal();
                }
                RaisePropertyChanged();
            }
        }

        private readonly TdsDevice _tdsDevice;

        public TdsSettingsInternal Internal
        {
            get { return _tdsSettingsInternal; }
        }

        private TdsSettingsInternal _tdsSettingsInternal = new TdsSettingsInternal();

        public string AnalysisState { get; set; }

        public IPeripheralDevice Device { get; private set; }
        public int StartChannel { get; set; }
        public int VialNumber { get; set; }
        /// <summary>
        /// Fixed at 1; assignments are discarded.
        /// </summary>
        public double Volume
        {
            get { return 1; }
            set {}
        }
        public double AnalysisTime { get; set; }


        /// <summary>
        /// Only a TdsDevice is accepted, because ToString reads its instrument's mode list.
        /// </summary>
        public TdsSettings(IPeripheralDevice device)
        {
            _tdsDevice = device as TdsDevice;
            if (_tdsDevice == null)
                throw new ArgumentException("It is not TdsDevice");
            Device = device;
        }

        /// <summary>
        /// Returns an empty string when no mode matches Internal.Mode or its text is empty;
        /// otherwise it keeps only the part before the first null character, so "A\0B" yields "A".
        /// </summary>
        public override string ToString()
        {
            var mode = _tdsDevice.Instrument.Modes.FirstOrDefault(m => m.Id == Internal.Mode);
            var modeText = mode == null ? string.Empty : ModeHelper.GetModeText(mode.ViewParams.ToList(), null, null);
            if (string.IsNullOrEmpty(modeText))
                return string.Empty;

            var s = modeText.Split('\0');
            return s.Length == 0 ? string.Empty : s[0];
        }
    }
}
