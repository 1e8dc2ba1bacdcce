/*
 * Describes which vials an analysis sequence covers and how many times each is injected, as a
 * five-unit block at 0x176. Serialize moves the program number, start vial, end vial and
 * injections per vial in that order. Each setter notifies through PropertyChanged via Raise. The
 * four data properties carry ModeParameter, while the address and length carry IgnoreParameter.
 */
using Welnovel.VirtualChromatograph.Common.Attributes;
using System.ComponentModel;
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.Helpers;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    public class AutosamplerSampleSequence : IDevicePart, INotifyPropertyChanged
    {
        #region Fields

        private uint _analysisProgramNumber;
        private ushort _startVial;
        private ushort _endVial;
        private ushort _numberOfInjectionsForEachVial;

        private const ushort Address = 0x176;

        private const ushort AreaLength = 0x05;

        #endregion
    
        #region Properties
        public event PropertyChangedEventHandler PropertyChanged;

        public void Serialize(StreamWrapper stream)
        {
            // The program number uses a 32-bit call. Counting it as two units and each of the
            // three 16-bit calls as one gives 2 + 3 = 5, matching Length.
            stream.AsUInt32(() => AnalysisProgramNumber, val => AnalysisProgramNumber = val);
            stream.AsUInt16(() => StartVial, val => StartVial = val);
            stream.AsUInt16(() => EndVial, val => EndVial = val);
            stream.AsUInt16(() => NumberOfInjectionsForEachVial, val => NumberOfInjectionsForEachVial = val);

        }

        [ModeParameter]
        public uint AnalysisProgramNumber
        {
            get { return _analysisProgramNumber; }
            set { this.Raise(PropertyChanged, () => AnalysisProgramNumber, value, ref _analysisProgramNumber); }
        }

        [ModeParameter]
        public ushort StartVial
        {
            get { return _startVial; }
            set { this.Raise(PropertyChanged, () => StartVial, value, ref _startVial); }
        }

        [ModeParameter]
        public ushort EndVial
        {
            get { return _endVial; }
            set { this.Raise(PropertyChanged, () => EndVial, value, ref _endVial); }
        }

        [ModeParameter]
        public ushort NumberOfInjectionsForEachVial
        {
            get { return _numberOfInjectionsForEachVial; }
            set { this.Raise(PropertyChanged, () => NumberOfInjectionsForEachVial, value, ref _numberOfInjectionsForEachVial); }
        }

        /// <summary>
        /// This literal repeats the Address constant, and Length repeats AreaLength; changing one
        /// of a pair alone leaves them disagreeing.
        /// </summary>
        [IgnoreParameter]
        public ushort StartAddress => 0x176;

        [IgnoreParameter]
        public ushort Length => 0x05;

        #endregion
    }
}
