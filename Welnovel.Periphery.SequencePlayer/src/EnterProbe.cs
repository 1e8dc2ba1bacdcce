/*
 * A program element that holds a depth, speed, timings, start channel and sample volume for one
 * step, plus flags that together decide whether a software start is called.
 * SequenceCompiler.EnterProbe fills it, and SCUtils.Clone copies it through the internal
 * constructor.
 */
namespace Welnovel.Periphery.SequencePlayer
{
    public class EnterProbe : ProgramElement
    {
        public EnterProbe()
            : base(ASCommands.EnterProbe, 0)
        {
        }

        internal EnterProbe(EnterProbe ep)
            : base(ASCommands.EnterProbe, ep.Options)
        {
            Depth = ep.Depth;
            Speed = ep.Speed;
            TimeBefore = ep.TimeBefore;
            TimeAfter = ep.TimeAfter;
            HardwareStart = ep.HardwareStart;
            ForceStart = ep.ForceStart;
            StartChannel = ep.StartChannel;
            SampleVolume = ep.SampleVolume;
        }

        
        public double Depth { get; set; }
        public int Speed { get; set; }
        public double TimeBefore { get; set; }
        public double TimeAfter { get; set; }

        public bool HardwareStart { get; set; }

        /// <summary>
        /// True if ForceStart is set, or if neither HardwareStart nor BlockSoftStart is set; for
        /// example, HardwareStart true with ForceStart false gives false.
        /// </summary>
        public bool CallStart { get { return (!HardwareStart && !BlockSoftStart) || ForceStart; } }

        public bool BlockSoftStart { get; set; }

        public bool ForceStart { get; set; }
        public int StartChannel { get; set; }
        
        public override string ToString()
        {
            return "Ввод пробы";
        }

        public double SampleVolume
        {
            get;
            set;
        }
    }
}
