/*
 * Holds the autosampler's progress through an analysis sequence as one register block starting at
 * 0x75: its state, current vial, injection, wash cycle count, analysis time and wait time.
 * Serialize walks the six values in a fixed order through a StreamWrapper. For each value it hands
 * over both a getter and a setter, so the one method describes the layout whichever way the
 * wrapper moves data. Every property setter goes through Raise with the shared PropertyChanged
 * event, so values that arrive through Serialize reach bound listeners the same way as values set
 * in code.
 */
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.Helpers;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    public class AutosamplerProgramStatus : IDevicePart, INotifyPropertyChanged
    {
        #region Fields

        private const ushort Address = 0x75;

        private const ushort AreaLength = 0x06;

        private int _currentStateOfAnalysisSequence;

        private int _currentVialOfSequence;

        private int _currentInjectionOfSequence;

        private int _currentWashCycles;

        private float _currentAnalysisTime;

        private float _currentWaitTime;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public void Serialize(StreamWrapper stream)
        {
            // The call order fixes each value's position in the block, so moving a line shifts
            // every value after it.
            stream.AsUInt16(() => CurrentStateOfAnalysisSequence, val => CurrentStateOfAnalysisSequence = val);
            stream.AsUInt16(() => CurrentVialOfSequence, val => CurrentVialOfSequence = val);
            stream.AsUInt16(() => CurrentInjectionOfSequence, val => CurrentInjectionOfSequence = val);
            stream.AsUInt16(() => CurrentWashCycles, val => CurrentWashCycles = val);
            // The two times use the 16-bit float form with Consts.DecimalCoef (10) as the
            // coefficient, unlike the four counters above, which go through plain 16-bit calls.
            stream.AsFloat16(() => CurrentAnalysisTime, val => CurrentAnalysisTime = val, Consts.DecimalCoef);
            stream.AsFloat16(() => CurrentWaitTime, val => CurrentWaitTime = val, Consts.DecimalCoef);
        }

        public int CurrentStateOfAnalysisSequence
        {
            get { return _currentStateOfAnalysisSequence; }
            set { this.Raise(PropertyChanged, () => CurrentStateOfAnalysisSequence, value, ref _currentStateOfAnalysisSequence); }
        }

        public int CurrentVialOfSequence
        {
            get { return _currentVialOfSequence; }
            set { this.Raise(PropertyChanged, () => CurrentVialOfSequence, value, ref _currentVialOfSequence); }
        }

        public int CurrentInjectionOfSequence
        {
            get { return _currentInjectionOfSequence; }
            set { this.Raise(PropertyChanged, () => CurrentInjectionOfSequence, value, ref _currentInjectionOfSequence); }
        }

        public int CurrentWashCycles
        {
            get { return _currentWashCycles; }
            set { this.Raise(PropertyChanged, () => CurrentWashCycles, value, ref _currentWashCycles); }
        }

        public float CurrentAnalysisTime
        {
            get { return _currentAnalysisTime; }
            set { this.Raise(PropertyChanged, () => CurrentAnalysisTime, value, ref _currentAnalysisTime); }
        }

        public float CurrentWaitTime
        {
            get { return _currentWaitTime; }
            set { this.Raise(PropertyChanged, () => CurrentWaitTime, value, ref _currentWaitTime); }
        }

        public ushort StartAddress => 0x75;

        /// <summary>
        /// Four 16-bit integer calls plus two 16-bit float calls in Serialize add up to 6, the
        /// length declared here.
        /// </summary>
        public ushort Length => 0x06;
    }
}
