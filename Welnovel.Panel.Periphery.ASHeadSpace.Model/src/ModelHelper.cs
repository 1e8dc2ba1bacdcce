/*
 * Schedules a run of headspace vials on one shared time line. RecalcAllStartTime walks the vials
 * in order and picks each start from per-channel end times, the thermostat slot that frees first,
 * and the vial's incubation and delay. It then calls CorrectByTimeLine, which pushes the vial
 * later until none of its GetRanges ranges overlaps one already on the RangeLine. The per-channel
 * times live in static arrays shared by every call and cleared at its start. If any vial would
 * begin before zero, every start time and range is shifted so the earliest is zero. AsyncRuner
 * runs a delegate once after a quiet period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Panel.Periphery.ASHeadSpace;
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;

using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    internal static class ModelHelper
    {
        #region private readonly static logics

        /// <summary>
        /// The channel arrays are static, so without this reset they would keep the previous pass's
        /// times.
        /// </summary>
        private static void ResetAllTimes()
        {
            for (int i = 0; i < ChannelsCount; i++)
            {
                ChEndTime[i] = 0;
                ChDoubleInjectionTime[i] = 0;
            }
        }
        #endregion

        #region public static logics

        /// <summary>
        /// A vial with ChannelStart 0 is a follow-on of the most recent vial that has a channel,
        /// the main vial. asVials collects the follow-ons of the current group. The result holds
        /// every placed range and the latest finish time.
        /// </summary>
        public static OptimizeResult RecalcAllStartTime(IEnumerable<ASVial> vials, Thermostat thermostat, ASHSMethod method)
        {
            var result = new RangeLine<int>();
            ResetAllTimes();
            ASStatic.NewSampleInfoEx(ASStatic.Host, null);
            ASVial prevVial = null;
            List<ASVial> asVials = new List<ASVial>();
            int max = 0;
            int incTime;
            int prevStart = 0;
            int minTime = Int32.MaxValue;
            foreach (var asVial in vials)
            {
                // The first vial starts at 0 with no collision check, because the time line is
                // still empty. GetTimeFree is called here only to pick its thermostat slot.
                if (prevVial == null)
                {
                    prevVial = asVial;
                    SetStartTime(prevVial, 0, method);
                    SetupEnds(prevVial);
                    thermostat.GetTimeFree(out incTime);
                    result.Add(prevVial.GetRanges(method));
                }
                else
                {
                    var regularChannel = asVial.ChannelStart == 0 ? prevVial.ChannelStart : asVial.ChannelStart;
                    if (asVial.ChannelStart == 0)
                    {
                        asVials.Add(asVial);
                        // A follow-on starts at its channel's ChDoubleInjectionTime minus its
                        // incubation plus its delay, but no earlier than the earliest-free
                        // thermostat slot. Unused slots hold Int32.MinValue, so at first the
                        // channel term wins.
                        int startTime = ChDoubleInjectionTime[regularChannel] - asVial.RealIncubationTime + asVial.DelayTime;
                        SetStartTime(asVial, Math.Max(thermostat.GetTimeFree(out incTime), startTime), method);
                        CorrectByTimeLine(result, asVial, vials, method);
                        asVial.SampleInfo = ASStatic.Clone(prevVial.SampleInfo);

                        // The follow-on's analyse time stretches to the channel end minus the main
                        // vial's delay. Its StartAnalyseTime then becomes the anchor for the next
                        // follow-on on the channel.
                        asVial.SetAnalyseTime(ChEndTime[regularChannel] - prevVial.DelayTime - asVial.StartAnalyseTime);
                        ChDoubleInjectionTime[regularChannel] = asVial.StartAnalyseTime;
                        // If this vial's post-analysis end or the main vial's end passes the
                        // channel end, the channel end moves out to it. The main vial's
                        // CorrectDelay then takes up the gap between that new end and its own
                        // EndTime.
                        var current = Math.Max(asVial.PostAnalyseTime, prevVial.EndTime);
                        if (ChEndTime[regularChannel] < current)
                        {
                            ChEndTime[regularChannel] = current;
                            prevVial.CorrectDelay = 0;
                            prevVial.CorrectDelay = current - prevVial.EndTime;
                        }
                        // Each follow-on in the group gets a CorrectDelay that makes its
                        // StartAnalyseTime + AnalyseTime + UserDelay equal the main vial's
                        // EndTime.
                        foreach (var vial1 in asVials)
                        {
                            vial1.CorrectDelay = prevVial.EndTime - (vial1.StartAnalyseTime + vial1.AnalyseTime + vial1.UserDelay);
                        }
                        asVial.MainChannelStart = prevVial.ChannelStart;
                    }
                    else
                    {
                        // A main vial starts a new group. Its start is backed off by its
                        // incubation from the later of its channel's end and the previous main
                        // vial's StartAnalyseTime, but not before the freest thermostat slot.
                        asVials.Clear();
                        prevVial = asVial;
                        int startTime = Math.Max(ChEndTime[regularChannel], prevStart) - asVial.RealIncubationTime;
                        SetStartTime(asVial, Math.Max(thermostat.GetTimeFree(out incTime), startTime), method);
                        CorrectByTimeLine(result, asVial, vials, method);
                        SetupEnds(asVial);
                    }
                }
                // incTime is the slot from the latest GetTimeFree call. It stays busy until this
                // vial's StartAnalyseTime.
                thermostat.SetTime(incTime, asVial.StartAnalyseTime);

                asVial.IncubatorNumber = incTime;
                if (asVial.ChannelStart > 0)
                {
                    prevStart = asVial.StartAnalyseTime;
                }
                minTime = Math.Min(asVial.MinTime, minTime);
                // max keeps the latest finish: PostAnalyseTime, or EndTime for a main vial and
                // StartAnalyseTime + AnalyseTime for a follow-on.
                max = Math.Max(max, Math.Max(asVial.PostAnalyseTime, asVial.ChannelStart > 0 ? asVial.EndTime : asVial.StartAnalyseTime + asVial.AnalyseTime));
            }

            // If the earliest MinTime is -27, every start time, every range and max move 27 later,
            // so the schedule begins at 0. The ranges are shifted by hand because SetStartTime
            // does not touch ranges already on the time line.
            if (minTime < 0)
            {
                foreach (var asVial in vials)
                {
                    SetStartTime(asVial, asVial.StartTime - minTime, method);
                }
                max -= minTime;
                foreach (var range in result.Ranges)
                {
                    range.Min = range.Min - minTime;
                    range.Max = range.Max - minTime;
                }
            }

            return new OptimizeResult(result, max);
        }

        /// <summary>
        /// Records the main vial's end as the channel end, and StartTime + RealIncubationTime as
        /// the point from which follow-ons on that channel are scheduled.
        /// </summary>
        private static void SetupEnds(ASVial vial)
        {
            var regularChannel = vial.ChannelStart;
            ChEndTime[regularChannel] = vial.EndTime;
            ChDoubleInjectionTime[regularChannel] = vial.StartTime + vial.RealIncubationTime;
        }

        /// <summary>
        /// Derives the phase boundaries from a new StartTime. PreStartTime is 27 earlier.
        /// BeforeAnalyseTime lies before StartAnalyseTime by the syringe move time, any
        /// pre-blowdown move and duration, and the sampling time. PostAnalyseTime lies 27 after it,
        /// plus any post-blowdown move and duration. Example: a 0.5-minute blowdown before gives a
        /// lead of 5 + 5 + 30 = 40 plus the sampling time.
        /// </summary>
        private static void SetStartTime(ASVial vial, int time, ASHSMethod method)
        {
            vial.StartTime = time;
            vial.PreStartTime = time - ModelCommon.ASDefaultDeviceTime;
            int befMoveTime = ModelCommon.ASDefaultSyringeMoveTime;
            if (method.BlowdownBefore.IsEnabled)
                befMoveTime += ModelCommon.ASDefaultSyringeMoveTime + ModelCommon.Minutes2ASTime(method.BlowdownBefore.Duration);
            int postTime = ModelCommon.ASDefaultDeviceTime;
            if (method.BlowdownAfter.IsEnabled)
                postTime += ModelCommon.ASDefaultSyringeMoveTime + ModelCommon.Minutes2ASTime(method.BlowdownAfter.Duration);
            int begin = vial.StartAnalyseTime;
            vial.BeforeAnalyseTime = begin - befMoveTime - vial.SamplingTime;
            vial.PostAnalyseTime = begin + postTime;
        }

        /// <summary>
        /// Moves the vial later until none of its ranges collides with the line, then adds its
        /// final ranges.
        /// </summary>
        private static void CorrectByTimeLine(RangeLine<int> timeLine, ASVial asVial, IEnumerable<ASVial> asVials, ASHSMethod method)
        {
            var ranges = asVial.GetRanges(method);
            var collision = timeLine.GetCollision(ranges);

            if (collision != null)
            {
                var list = asVials.ToList();
                while (collision != null)
                {
                    // The shift makes the clashing new range start one unit after the busy range
                    // ends. The +1 is needed because IsIn counts shared endpoints as overlap.
                    // Example: busy [100, 127] and a new range from 110 give a shift of 18, so the
                    // new range starts at 128.
                    int timeAdd = collision.BusyRange.Max - collision.NewRange.Min + 1;
                    SetStartTime(asVial, asVial.StartTime + timeAdd, method);
                    CorrectUserDelay(asVial, list);
                    ranges = asVial.GetRanges(method);
                    collision = timeLine.GetCollision(ranges);
                }
            }

            timeLine.Add(ranges);
        }

        /// <summary>
        /// Main vials are left as they are. For a follow-on, UserDelay becomes the gap between its
        /// StartAnalyseTime and that of the vial before it in the full list. CorrectDelay is
        /// cleared so RecalcAllStartTime can set it again.
        /// </summary>
        private static void CorrectUserDelay(ASVial asVial, IList<ASVial> asVials)
        {
            if (asVial.ChannelStart > 0)
                return;
            var index = asVials.IndexOf(asVial) - 1;
            var vothAs = asVials[index];
            asVial.UserDelay = asVial.StartAnalyseTime - vothAs.StartAnalyseTime;
            asVial.CorrectDelay = 0;
        }

        /// <summary>
        /// Builds the vial's busy ranges. Load runs up to StartTime. Then come either StartBlowDown
        /// (5), BlowDown and Sampling, or Sampling alone, up to StartAnalyseTime. Unload lasts 27,
        /// followed by optional BlowDown and EndBlowDown (5). Neighbouring ranges share endpoints.
        /// With no blowdown and StartAnalyseTime 200, Unload is [200, 227].
        /// </summary>
        public static List<Range<int>> GetRanges(this ASVial vial, ASHSMethod method)
        {
            var ranges = new List<Range<int>>()
                {
                    new Range<int>(vial){ Min = vial.PreStartTime, Max = vial.StartTime, RangeType = RangeType.Load },
                };
            if (method.BlowdownBefore.IsEnabled)
            {
                int begin = vial.BeforeAnalyseTime + ModelCommon.ASDefaultSyringeMoveTime;
                int befTime = ModelCommon.Minutes2ASTime(method.BlowdownBefore.Duration);
                ranges.Add(new Range<int>(vial) { Min = vial.BeforeAnalyseTime, Max = begin, RangeType = RangeType.StartBlowDown });
                ranges.Add(new Range<int>(vial) { Min = begin, Max = begin + befTime, RangeType = RangeType.BlowDown });
                ranges.Add(new Range<int>(vial) { Min = begin + befTime, Max = vial.StartAnalyseTime, RangeType = RangeType.Sampling });
            }
            else
            {
                ranges.Add(new Range<int> (vial) { Min = vial.BeforeAnalyseTime, Max = vial.StartAnalyseTime, RangeType = RangeType.Sampling });
            }

            ranges.Add(new Range<int>(vial) { Min = vial.StartAnalyseTime, Max = vial.StartAnalyseTime + ModelCommon.ASDefaultDeviceTime, RangeType = RangeType.Unload });

            if (method.BlowdownAfter.IsEnabled)
            {
                int begin = vial.StartAnalyseTime + ModelCommon.ASDefaultDeviceTime;
                int postTime = begin + ModelCommon.Minutes2ASTime(method.BlowdownAfter.Duration);
                ranges.Add(new Range<int>(vial) { Min = begin, Max = postTime, RangeType = RangeType.BlowDown });
                ranges.Add(new Range<int>(vial) { Min = postTime, Max = postTime + ModelCommon.ASDefaultSyringeMoveTime, RangeType = RangeType.EndBlowDown });
            }

            return ranges.OrderBy(a => a.Min).ToList();
        }
        #endregion

        #region ReservedChannels

        /// <summary>
        /// Both arrays are indexed directly by channel number.
        /// </summary>
        public const int ChannelsCount = 4;
        private static readonly int[] ChEndTime = new int[ChannelsCount];
        private static readonly int[] ChDoubleInjectionTime = new int[ChannelsCount];
        #endregion
    }

    public class OptimizeResult
    {
        public RangeLine<int> TimeLine { get; private set; }
        /// <summary>
        /// This is the latest finish found by RecalcAllStartTime, after any shift to zero.
        /// </summary>
        public int EndTime { get; private set; }

        public OptimizeResult(RangeLine<int> timeLine, int endTime)
        {
            TimeLine = timeLine;
            EndTime = endTime;
        }
    }

    /// <summary>
    /// Holds, for each incubation slot, the time until which it is busy.
    /// </summary>
    public class Thermostat
    {
        /// <summary>
        /// Int32.MinValue marks a slot as free from the start, so Math.Max against any start time
        /// picks that start time.
        /// </summary>
        public Thermostat(int count)
        {
            _thermoVial = new int[count];
            for (int i = 0; i < count; i++)
            {
                _thermoVial[i] = Int32.MinValue;
            }
        }

        private readonly int[] _thermoVial;

        /// <summary>
        /// Returns the smallest busy-until time and its slot. On ties the lowest index wins,
        /// because the comparison is strict. With zero slots it returns -1 and sets vialNumber to
        /// -1.
        /// </summary>
        public int GetTimeFree(out int vialNumber)
        {
            int timeFree = -1;
            vialNumber = -1;
            for (int i = 0; i < _thermoVial.Length; i++)
            {
                if (vialNumber < 0)
                {
                    vialNumber = i;
                    timeFree = _thermoVial[vialNumber];
                }
                else if (_thermoVial[vialNumber] > _thermoVial[i])
                {
                    vialNumber = i;
                    timeFree = _thermoVial[vialNumber];
                }
            }
            return timeFree;
        }

        public void SetTime(int vial, int time)
        {
            _thermoVial[vial] = time;
        }
    }

    /// <summary>
    /// A closed interval on the time line, tagged with a phase and the vial it belongs to.
    /// </summary>
    public class Range<T> : IComparable where T : IComparable
    {
        public ASVial Vial { get; private set; }

        public Range()
        {
        }

        public Range(ASVial vial)
        {
            Vial = vial;
        }

        public RangeType RangeType { get; set; }

        public T Min { get; set; }

        public T Max { get; set; }

        public bool IsVialMove
        {
            get
            {
                return RangeType == RangeType.Load ||
                       RangeType == RangeType.Unload;
            }
        }

        public bool IsIn(T value)
        {
            return (Min.CompareTo(value) <= 0 && Max.CompareTo(value) >= 0);
        }

        /// <summary>
        /// Returns true if any endpoint of either range lies inside the other, so [0, 10] and [10,
        /// 20] overlap.
        /// </summary>
        public bool IsIn(Range<T> value)
        {
            return IsIn(value.Min) || IsIn(value.Max) ||
                   value.IsIn(Min) || value.IsIn(Max);
        }

        /// <summary>
        /// Uses the same overlap test, except that a BlowDown range never clashes with a Load or
        /// Unload range, in either direction.
        /// </summary>
        public bool IsInEx(Range<T> value)
        {
            if ((value.RangeType == RangeType.BlowDown && IsVialMove) || (RangeType == RangeType.BlowDown && value.IsVialMove))
                return false;
            return IsIn(value);
        }
        
        [System.ComponentModel.Localizable(false)]
        public override string ToString()
        {
            return Vial != null ? string.Format("{0}* {1} - {2} ({3})", Vial.VialNumber, Min, Max, RangeType) : string.Format("{0} - {1} ({2})", Min, Max, RangeType);
        }

        /// <summary>
        /// Orders by Min only. obj must be a Range&lt;T&gt;, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            Range<T> range = (Range<T>) obj;
            return Min.CompareTo(range.Min);
        }
    }

    /// <summary>
    /// Keeps its ranges sorted by Min as they are added. GetCollision reports the first clash in
    /// that order.
    /// </summary>
    public class RangeLine<T> where T : IComparable
    {

        public List<Range<T>> Ranges { get; private set; }

        public RangeLine()
        {
            Ranges = new List<Range<T>>();
        }

        /// <summary>
        /// Returns the first range that overlaps range, or null. It does not add range to the line.
        /// </summary>
        public Range<T> TryAddRangeToLine(Range<T> range)
        {
            return Ranges.FirstOrDefault(range.IsIn);
        }

        public Collision GetCollision(IEnumerable<Range<T>> newRanges)
        {
            foreach (var item in Ranges)
            {
                foreach (var range in newRanges)
                {
                    if (item.IsInEx(range))
                        return new Collision(item, range);
                }
            }
            return null;
        }

        public class Collision
        {
            public Range<T> BusyRange { get; private set; }
            public Range<T> NewRange { get; private set; }

            public Collision(Range<T> busyRange, Range<T> newRange)
            {
                BusyRange = busyRange;
                NewRange = newRange;
            }
        }

        public void Add(IEnumerable<Range<T>> newRanges)
        {
            foreach (var range in newRanges)
            {
                AddRange(range);
            }
        }

        /// <summary>
        /// Inserts after every range whose Min is less than or equal, so ranges with equal Min keep
        /// the order they were added in.
        /// </summary>
        public void AddRange(Range<T> range)
        {
            var index = Ranges.TakeWhile(rg => range.CompareTo(rg) >= 0).Count();
            if (index >= Ranges.Count)
            {
                Ranges.Add(range);
                return;
            }
            Ranges.Insert(index, range);
        }

        [System.ComponentModel.Localizable(false)]
        public override string ToString()
        {
            // Joins the ranges with " | " and cuts the last separator. An empty line gives the
            // RangeLine_Empty resource text.
            if (Ranges.Count == 0)
                return Resources.RangeLine_Empty;
            var result = new System.Text.StringBuilder();
            foreach (var range in Ranges)
            {
                result.Append(range);
                result.Append(" | ");
            }
            return result.ToString(0, result.Length - 3);
        }
    }

    public delegate object GetPurposeDelegate(string sampleInfo);

    public delegate string SetPurposeDelegate(string sampleInfo, object purpose);

    public delegate void AsyncRunerDelegate(object value);

    /// <summary>
    /// The values are fixed numbers, not declaration order: Sampling is 2 and Load is 3. Each alias
    /// shares the value of its current name, so casts and comparisons treat the two as one.
    /// </summary>
    public enum RangeType
    {
        StartBlowDown = 0,
        EndBlowDown = 1,
        Load = 3,
        Sampling = 2,
        Unload = 4,
        BlowDown = 7,
        // Earlier names of the same events, read by the compiler (ASHSCompiler dispatches
        // them by value in this order) and by ASHeadSpacePlugin from the device's reports.
        NONE = BlowDown,
        LEFT_CARRET = StartBlowDown,
        RIGHT_CARRET = EndBlowDown,
        SAMPLING = Sampling,
        INJECTION = Load,
        RETRACT = Unload,
        Analyse = Sampling,
        Incubation = Load,
    }

    /// <summary>
    /// Each AsyncExecute re-arms a one-shot timer, so repeated calls within Timeout milliseconds
    /// produce a single run of the delegate.
    /// </summary>
    public class AsyncRuner : IDisposable
    {
        private System.Threading.Timer _timer;
        private readonly AsyncRunerDelegate _execute;
        private readonly bool _forceGui;

        public long Timeout { get; set; }

        private object Obj { get; set; }

        public bool IsStarted { get; private set; }

        public AsyncRuner(AsyncRunerDelegate execute, bool forceGui = false, long timeout = 100)
        {
            // This Timer constructor creates the timer disarmed, so nothing runs until
            // AsyncExecute.
            _timer = new System.Threading.Timer(TimerProc);
            _execute = execute;
            Timeout = timeout;
            _forceGui = forceGui;
        }

        private void TimerProc(object state)
        {
            IsStarted = false;
            // With forceGui the delegate runs through the WPF dispatcher and blocks the timer
            // thread until it finishes. Without a current Application it does not run.
            if (_forceGui)
            {
                var application = System.Windows.Application.Current;
                if (application != null)
                    application.Dispatcher.Invoke(new Action(() => _execute(Obj)));
            }
            else
                _execute(Obj);
        }

        public void AsyncExecute(object parameter)
        {
            IsStarted = true;
            // A period of 0 makes the timer fire once.
            _timer.Change(Timeout, 0);
            Obj = parameter;
        }

        public void Dispose()
        {
            // Passing -1 stops the timer before it is disposed. Afterwards _timer is null, so
            // AsyncExecute would throw NullReferenceException.
            _timer.Change(-1, 0);
            _timer.Dispose();
            _timer = null;
        }
    }
}
