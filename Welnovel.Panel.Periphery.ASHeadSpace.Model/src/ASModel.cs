/*
 * Keeps a headspace sampler's vial sequence in step with its method and computes, for each vial,
 * start, incubation-end and analysis times on numbered channels. Method parameters, the vial
 * collection and each vial raise events that lead to sample-info copying, duplicate checks,
 * resetting of delays and a new schedule, run either directly or through the async runner, which
 * posts RecalcAllStartTime to ASStatic.Dispatcher. When ModelCommon.NewCompile is set the schedule
 * comes from ModelHelper; otherwise an inline pass fills per-channel time arrays, after which
 * SetDeadTime and DoFoolProtect push overlapping vials apart and can queue another refresh. Vial
 * handlers are detached around the model's own writes so those writes do not re-enter
 * AsVialPropertyChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Welnovel.Panel.Periphery.ASCommon;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    /// <summary>
    /// 方法模块，用以操作及查询方法参数
    /// </summary>
    public class ASModel :
        ASOneMethodModel<ASStage, ASHSMethod, ASVial>
    {
        /// <summary>
        /// The base receives factories for a fresh method and a fresh vial, plus a fixed identifier
        /// string.
        /// </summary>
        public ASModel()
            : base(() => { return new ASHSMethod(); }, () => { return new ASVial(); }, "{77369163-D58D-43BA-BE3B-E852621F7CA2}")
        {
            // Vials added after this point are subscribed in AsVialsCollectionChanged; EndUpdate
            // subscribes the vials already in the list.
            Vials.CollectionChanged += AsVialsCollectionChanged;
            SubscribeMethod();
            // Refreshes requested by AsyncRefreshAllTime run RefreshAllTime through this runner;
            // its other two arguments are passed through unchanged.
            _asyncRefresh = new AsyncRuner(RefreshAllTime, false, 100L);
        }

        /// <summary>
        /// Used as the position count of the Thermostat built in each RecalcAllStartTime call.
        /// </summary>
        private int _thermostatCount = 4;
        public int ThermostatCount
        {
            get { return _thermostatCount; }
            set
            {
                _thermostatCount = value;
                OnPropertyChanged("ThermostatCount");
            }
        }

        /// <summary>
        /// The per-channel arrays are indexed by a vial's channel number, so channel values must
        /// stay below 16. _chStartTime and _chContTime hold when the incubation of the channel's
        /// lead vial and of its latest vial ends; _chEndTime holds when the channel is free again.
        /// </summary>
        private readonly int[] _chStartTime = new int[16];
        private readonly int[] _chEndTime = new int[16];
        private readonly int[] _chContTime = new int[16];
        /// <summary>
        /// Seeds _chEndTime for each channel in the inline schedule; DoFoolProtect writes an entry
        /// when it has to move a channel's first lead vial, and ResetChannelStartDelay zeroes every
        /// entry.
        /// </summary>
        public int[] ChannelStartDelay = new int[16];
        /// <summary>
        /// Removing each handler before adding it means repeated calls, as from MethodChanged,
        /// leave exactly one subscription per object. The shaker is watched only when NewCompile is
        /// set.
        /// </summary>
        private void SubscribeMethod()
        {
            if (ModelCommon.NewCompile)
            {
                Method.Shaker.PropertyChanged -= MethodPropertyChanged;
                Method.Shaker.PropertyChanged += MethodPropertyChanged;
            }

            Method.PropertyChanged -= MethodPropertyChanged;
            Method.PropertyChanged += MethodPropertyChanged;

            foreach (var posParam in Method.CommonParam.UsePos)
            {
                posParam.PropertyChanged -= MethodPropertyChanged;
                posParam.PropertyChanged += MethodPropertyChanged;
            }

            Method.BlowdownBefore.Duration.PropertyChanged -= MethodPropertyChanged;
            Method.BlowdownBefore.Duration.PropertyChanged += MethodPropertyChanged;

            Method.BlowdownBefore.PropertyChanged -= MethodPropertyChanged;
            Method.BlowdownBefore.PropertyChanged += MethodPropertyChanged;

            Method.BlowdownAfter.Duration.PropertyChanged -= MethodPropertyChanged;
            Method.BlowdownAfter.Duration.PropertyChanged += MethodPropertyChanged;

            Method.BlowdownAfter.PropertyChanged -= MethodPropertyChanged;
            Method.BlowdownAfter.PropertyChanged += MethodPropertyChanged;

            Method.Sampling.Speed.PropertyChanged -= MethodPropertyChanged;
            Method.Sampling.Speed.PropertyChanged += MethodPropertyChanged;

            Method.Sampling.Volume.PropertyChanged -= MethodPropertyChanged;
            Method.Sampling.Volume.PropertyChanged += MethodPropertyChanged;

            Method.Sampling.SyringeCount.PropertyChanged -= MethodPropertyChanged;
            Method.Sampling.SyringeCount.PropertyChanged += MethodPropertyChanged;

        }

        protected override void MethodChanged()
        {
            SubscribeMethod();
        }

        /// <summary>
        /// Only Value and IsEnabled changes affect timing; any of them clears correction delays and
        /// channel start delays and queues a rescheduling instead of running it at once.
        /// </summary>
        private void MethodPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsEnabled" || e.PropertyName == "Value")
            {
                if (sender == Method.Sampling.Volume)
                {
                    SyncVolume();
                }
                
                ResetChannelStartDelay();
                ResetCorrect();

                AsyncRefreshAllTime();
            }

            // A HaveError change on a method part is forwarded, because the model's HaveError
            // includes Method.HaveError.
            if (e.PropertyName == HaveErrorStr)
            {
                OnPropertyChanged(HaveErrorStr);
            }
        }

        /// <summary>
        /// The method's sampling volume is written into every vial. A vial SampleVolume
        /// notification also leads here, so the method's value is applied to all vials again.
        /// </summary>
        private void SyncVolume()
        {
            foreach (var asVial in Vials)
            {
                asVial.SampleInfo.SampleVolume = Method.Sampling.Volume.Value;
            }

        }

        private const string EndTimeStr = "EndTime";
        private int _endTime;
        private readonly AsyncRuner _asyncRefresh;

        /// <summary>
        /// The setter always raises a notification; the inline schedule writes _endTime directly
        /// and raises the notification itself at the end.
        /// </summary>
        public int EndTime
        {
            get { return _endTime; }
            private set
            {
                _endTime = value;
                OnPropertyChanged(EndTimeStr);
            }
        }

        /// <summary>
        /// Assigned only in the NewCompile branch of RecalcAllStartTime.
        /// </summary>
        public RangeLine<int> TimeLine { get; private set; }

        /// <summary>
        /// After the base has read the data, the method's volume is pushed to the vials and vial
        /// numbers are checked for duplicates; no schedule is computed here.
        /// </summary>
        public override bool LoadFromDic(Dictionary<string, object> dic)
        {
            var res = base.LoadFromDic(dic);
            SyncVolume();

            CheckError();
            return res;
        }

        public override bool Load(Stream stream)
        {
            var ret = base.Load(stream);
            SyncVolume();

            CheckError();
            return ret;
        }

        public override IEnumerable<Common.ISample> GetSamples()
        {
            return Vials;
        }

        /// <summary>
        /// New vials are subscribed and receive the method volume. Every kind of change then clears
        /// the delays and reschedules synchronously, not through the async runner.
        /// </summary>
        private void AsVialsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var asVial in e.NewItems)
                {
                    Subscribe(asVial as ASVial, true);
                }

                SyncVolume();
            }

            ResetCorrect();
            ResetChannelStartDelay();

            RecalcAllStartTime();

            CheckError();
        }

        /// <summary>
        /// A false flag only detaches; a true flag detaches first, so a vial never ends up with two
        /// subscriptions.
        /// </summary>
        private void Subscribe(ASVial asVial, bool flg)
        {
            asVial.PropertyChanged -= AsVialPropertyChanged;
            if (flg) asVial.PropertyChanged += AsVialPropertyChanged;
        }

        /// <summary>
        /// SampleVolume and VialNumber are handled on their own and return early. Any other
        /// property except ChannelStart copies the vial's sample info across its group; SumTime and
        /// ChannelStart also reset delays and queue a new schedule.
        /// </summary>
        private void AsVialPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SampleVolume")
            {
                SyncVolume();
                return;
            }

            if (e.PropertyName == "VialNumber")
            {
                CheckError();
                return;
            }

            if (e.PropertyName != "ChannelStart")
            {
                SyncAllInfo(sender as ASVial);
            }


            if (e.PropertyName == "SumTime" || e.PropertyName == "ChannelStart")
            {
                ResetCorrect();
                ResetChannelStartDelay();

                AsyncRefreshAllTime();
            }
        }

        private void AsyncRefreshAllTime()
        {
            _asyncRefresh.AsyncExecute(null);
        }

        private void RefreshAllTime(object value)
        {
            if (ASStatic.Dispatcher != null)
            {
                ASStatic.Dispatcher.BeginInvoke(new Action(RecalcAllStartTime));
            }
        }

        /// <summary>
        /// 同步评价量和萃取时间
        /// </summary>
        /// <param name="vial"></param>
        private void SyncAllInfo(ASVial vial)
        {
            // A group is a lead vial (ChannelStart above 0) followed by continuation vials
            // (ChannelStart 0). Editing a lead copies its sample info forward until the next lead;
            // editing a continuation copies backward up to and including its lead. For example,
            // with leads at indexes 0 and 3, an edit at index 2 writes into vials 1 and 0.
            var idx = Vials.IndexOf(vial);
            if (vial.ChannelStart > 0)
            {
                for (var i = idx + 1; i < Vials.Count; i++)
                {
                    var asVial = Vials[i];
                    if (asVial.ChannelStart > 0) break;
                    Subscribe(asVial, false);
                    asVial.SampleInfo = ASStatic.Clone(vial.SampleInfo);
                    Subscribe(asVial, true);
                }
            }
            else
            {
                for (var i = idx - 1; i >= 0; i--)
                {
                    var asVial = Vials[i];
                    var contin = asVial.ChannelStart > 0;

                    Subscribe(asVial, false);
                    asVial.SampleInfo = ASStatic.Clone(vial.SampleInfo);
                    Subscribe(asVial, true);

                    if (contin) break;
                }
            }
        }

        private void ResetChannelStartDelay()
        {
            for (var i = 0; i < ChannelStartDelay.Length; i++)
            {
                ChannelStartDelay[i] = 0;
            }
        }

        private void ResetCorrect()
        {
            // Each vial gets the method's current sampling time and a CorrectDelay of zero;
            // handlers are off so these writes raise no reschedule.
            var samplingTime = Method.GetSamplingTime();
            foreach (var asVial in Vials)
            {
                Subscribe(asVial, false);

                asVial.CorrectDelay = 0;
                asVial.SamplingTime = samplingTime;

                Subscribe(asVial, true);
            }
        }

        /// <summary>
        /// Thermostat positions whose UsePos entry is false are set to int.MaxValue, so their time
        /// is later than any vial's.
        /// </summary>
        public void RecalcAllStartTime()
        {
            var th = new Thermostat(ThermostatCount);
            var position = 0;

            foreach (var pos in Method.CommonParam.UsePos)
            {
                if (!pos.Value)
                {
                    th.SetTime(position, int.MaxValue);
                }
                position++;
            }

            // New scheduling path: every vial's correction is reset and each lead refreshes its
            // analysis time before ModelHelper computes the schedule. Vials are re-subscribed only
            // after the helper's writes. SetDeadTime and DoFoolProtect are not run on this path.
            if (ModelCommon.NewCompile)
            {
                var samplingTime = Method.GetSamplingTime();

                foreach (var asVial in Vials)
                {
                    Subscribe(asVial, false);

                    asVial.CorrectDelay = 0;
                    asVial.SamplingTime = samplingTime;

                    if (asVial.ChannelStart > 0)
                        asVial.RefreshAnalyseTime(-1);

                }
                var result = ModelHelper.RecalcAllStartTime(Vials, th, Method);

                TimeLine = result.TimeLine;
                EndTime = -1;
                EndTime = result.EndTime;

                foreach (var asVial in Vials) Subscribe(asVial, true);

                return;
            }

            var first = true;
            var lastFastChannel = 0;

            // Channels begin with no lead (-1000) and become free at their ChannelStartDelay
            // entry, which is 0 unless DoFoolProtect set it.
            for (var i = 0; i < _chStartTime.Length; i++)
            {
                _chStartTime[i] = -1000;
                _chEndTime[i] = ChannelStartDelay[i];
                _chContTime[i] = -1000;
            }

            var preSmpl = ASStatic.NewSampleInfoEx(ASStatic.Host, null);
            var prevAnalyseTime = 0;
            var prevDelayTime = 0;
            ASVial prevVial = null;

            foreach (var asVial in Vials)
            {
                Subscribe(asVial, false);

                // The first vial is made a lead on channel 1 when it is a continuation, so every
                // later continuation has a channel to inherit.
                if (first)
                {
                    if (asVial.ChannelStart == 0)
                    {
                        asVial.ChannelStart = 1;
                    }

                    lastFastChannel = asVial.ChannelStart;
                    first = false;

                    asVial.StartTime = ModelCommon.ASDefaultDeviceTime;
                }

                // A continuation vial runs on the channel of the vial before it.
                var realChannel = asVial.ChannelStart == 0 ? lastFastChannel : asVial.ChannelStart;

                // First estimate: a lead finishes incubation when its channel is free, and a
                // continuation finishes incubation its DelayTime after the channel's latest vial.
                // For example, _chEndTime of 3000 and RealIncubationTime of 1200 give a lead
                // StartTime of 1800.
                if (asVial.ChannelStart == 0)
                {
                    asVial.StartTime = _chContTime[realChannel] - asVial.RealIncubationTime + asVial.DelayTime;
                }
                else
                {
                    asVial.StartTime = _chEndTime[realChannel] - asVial.RealIncubationTime;
                }

                if (asVial.StartTime < 0)
                {
                    asVial.StartTime = ModelCommon.ASDefaultDeviceTime;
                }

                int thNumber;
                // A vial cannot start before the thermostat reports a free time.
                asVial.StartTime = Math.Max(th.GetTimeFree(out thNumber), asVial.StartTime);

                // Each lead becomes the reference for following continuations: its sample info,
                // analysis time and delay are copied from here.
                if (asVial.ChannelStart > 0)
                {
                    asVial.RefreshAnalyseTime(-1);

                    preSmpl = asVial.SampleInfo;
                    prevAnalyseTime = asVial.AnalyseTime;
                    prevDelayTime = asVial.DelayTime;
                    prevVial = asVial;
                }
                else
                {
                    asVial.SampleInfo = ASStatic.Clone(preSmpl);

                    // timeLeft is the analysis time still available on the channel. With
                    // _chEndTime 5000, start 2000, incubation 1200 and previous delay 300 it is
                    // 1500, and if contMore is false the vial gets that analysis time.
                    var timeLeft = _chEndTime[realChannel] - asVial.StartTime - asVial.RealIncubationTime - prevDelayTime;
                    var contMore = _chContTime[realChannel] - asVial.RealIncubationTime + asVial.DelayTime < asVial.StartTime;
                    if ((timeLeft < 0 || asVial.StartTime + asVial.RealIncubationTime > _chEndTime[realChannel]) || contMore)
                    {
                        var fail1 = true;

                        // When the vial would start later than its slot after the previous vial,
                        // TryCorrectDeadTime tries to absorb the gap by shifting it and setting a
                        // user delay.
                        if (contMore)
                        {
                            fail1 = !TryCorrectDeadTime(asVial, prevVial,
                                asVial.StartTime - _chContTime[realChannel] - asVial.RealIncubationTime);
                        }

                        // If the gap cannot be absorbed or the vial does not fit, it becomes a
                        // lead on the same channel and takes over as the reference.
                        if (fail1)
                        {
                            asVial.ChannelStart = realChannel;
                            asVial.RefreshAnalyseTime(prevAnalyseTime);

                            preSmpl = asVial.SampleInfo;
                            prevAnalyseTime = asVial.AnalyseTime;
                            prevDelayTime = asVial.DelayTime;
                            prevVial = asVial;
                        }
                    }
                    else
                    {
                        asVial.SetAnalyseTime(timeLeft);
                    }
                }

                // Start time is computed again because the vial may just have become a lead or
                // received a new analysis time.
                if (asVial.ChannelStart == 0)
                {
                    asVial.StartTime = _chContTime[realChannel] - asVial.RealIncubationTime + asVial.DelayTime;
                }
                else
                {
                    asVial.StartTime = _chEndTime[realChannel] - asVial.RealIncubationTime;
                }

                if (asVial.StartTime < 0)
                {
                    asVial.StartTime = ModelCommon.ASDefaultDeviceTime;
                }

                asVial.StartTime = Math.Max(th.GetTimeFree(out thNumber), asVial.StartTime);

                // The chosen thermostat position stays busy until this vial's incubation ends.
                th.SetTime(thNumber, asVial.StartTime + asVial.RealIncubationTime);

                // A lead opens a new run on the channel, which is free after its analysis plus the
                // previous delay; a continuation only moves the channel's latest incubation end.
                if (asVial.ChannelStart > 0)
                {
                    _chStartTime[realChannel] = asVial.StartTime + asVial.RealIncubationTime;
                    _chContTime[realChannel] = _chStartTime[realChannel];
                    _chEndTime[realChannel] = _chStartTime[realChannel] + asVial.AnalyseTime + prevDelayTime;
                }
                else
                {
                    _chContTime[realChannel] = asVial.StartTime + asVial.RealIncubationTime;
                }

                lastFastChannel = realChannel;

                Subscribe(asVial, true);
            }

            // The last delay is subtracted, so the end time is the latest channel end without that
            // trailing delay.
            _endTime = _chEndTime.Max() - prevDelayTime;

            SetDeadTime();

            OnPropertyChanged(EndTimeStr);
        }

        public const string HaveErrorStr = "HaveError";
        public const string HaveVialErrorStr = "HaveVialError";
        private bool _haveVialError;

        /// <summary>
        /// Notifications for this property come from the HaveVialError setter and from method parts
        /// forwarded in MethodPropertyChanged.
        /// </summary>
        public bool HaveError
        {
            get
            {
                return HaveVialError || Method.HaveError;
            }
        }

        public bool HaveVialError
        {
            get
            {
                return _haveVialError;
            }
            set
            {
                _haveVialError = value;
                OnPropertyChanged(HaveVialErrorStr);
                OnPropertyChanged(HaveErrorStr);
            }
        }

        private bool _isSleepCompile = false;
        public bool IsSleepCompile
        {
            get { return _isSleepCompile; }
            set
            {
                _isSleepCompile = value;
                OnPropertyChanged("IsSleepCompile");
            }
        }

        private bool _infiniteCompile;
        public bool InfiniteCompile
        {
            get { return _infiniteCompile; }
            set
            {
                _infiniteCompile = value;
                OnPropertyChanged("InfiniteCompile");
            }
        }

        /// <summary>
        /// An empty sequence counts as an error. Otherwise every vial sharing a vial number with
        /// another is flagged: numbers 3, 5, 3 flag the first and third vials. Vials already
        /// flagged are skipped, as their duplicates are flagged too.
        /// </summary>
        public void CheckError()
        {
            if (!Vials.Any())
            {
                HaveVialError = true;
                return;
            }

            foreach (var asVial in Vials)
            {
                asVial.HaveError = false;
            }

            foreach (var asVial in Vials)
            {
                if (asVial.HaveError) continue;
                var dups = Vials.Where(a =>
                {
                    return a.VialNumber == asVial.VialNumber && a != asVial;
                });

                if (dups.Any())
                {
                    asVial.HaveError = true;
                    foreach (var dup in dups)
                    {
                        dup.HaveError = true;
                    }
                }
            }

            HaveVialError = Vials.Any(a => { return a.HaveError; });

        }

        /// <summary>
        /// SetDeadTime calls this only after checking that Vials is not empty, since Min throws on
        /// an empty sequence.
        /// </summary>
        private int GetMinIncubationTime()
        {
            return Vials.Min(asVial => asVial.IncubationTime);
        }

        /// <summary>
        /// For each vial, PreStartTime is StartTime minus the device default time,
        /// BeforeAnalyseTime is the incubation end minus ddp and the sampling time, and
        /// PostAnalyseTime is the incubation end plus dd. The pre-blowdown duration is capped at
        /// the shortest incubation time, which is also written as its maximum.
        /// </summary>
        private void SetDeadTime()
        {
            if (!Vials.Any()) return;
            int ddp = ModelCommon.ASDefaultDeviceTime;
            int dd = ModelCommon.ASDefaultDeviceTime;
            var bdpp = Method.BlowdownBefore.Duration;
            var bdp = Method.BlowdownAfter.Duration;
            bdpp.Max = ModelCommon.ASTime2Minutes(GetMinIncubationTime());
            if (Method.BlowdownBefore.IsEnabled)
            {
                ddp += Math.Min(ModelCommon.Minutes2ASTime(bdpp), ModelCommon.Minutes2ASTime(bdpp.Max));
            }
            if (Method.BlowdownAfter.IsEnabled)
            {
                dd += ModelCommon.Minutes2ASTime(bdp);
            }
            foreach (var asVial in Vials)
            {
                asVial.PreStartTime = asVial.StartTime - ModelCommon.ASDefaultDeviceTime;
                var realStartTime = asVial.StartTime + asVial.RealIncubationTime;
                asVial.BeforeAnalyseTime = realStartTime - ddp - asVial.SamplingTime;
                asVial.PostAnalyseTime = realStartTime + dd;
            }

            DoFoolProtect();
        }

        /// <summary>
        /// The ranges are the span before StartTime and the span from sampling to the end of
        /// post-blowdown; DoFoolProtect keeps these spans from overlapping between vials.
        /// </summary>
        private List<Range<int>> GetRanges(ASVial vial)
        {
            return new List<Range<int>>()
            {
                new Range<int>() {Min = vial.PreStartTime, Max = vial.StartTime},
                new Range<int>() {Min = vial.BeforeAnalyseTime, Max = vial.PostAnalyseTime},
            };
        }

        /// <summary>
        /// A continuation vial's main vial is the nearest earlier lead on any channel; a lead's
        /// main vial is the nearest earlier lead on its own channel. Null when no such vial exists.
        /// </summary>
        private ASVial FindMainPrevVial(int num)
        {
            var ch = Vials[num].ChannelStart;
            for (var i = num - 1; i >= 0; i--)
            {
                var vial = Vials[i];
                if (ch == 0 && vial.ChannelStart > 0)
                {
                    return vial;
                }

                if (ch > 0 && vial.ChannelStart == ch)
                {
                    return vial;
                }
            }

            return null;
        }

        private void ShiftVial(ASVial vial, int delta)
        {
            vial.StartTime += delta;
            vial.PreStartTime += delta;
            vial.BeforeAnalyseTime += delta;
            vial.PostAnalyseTime += delta;
        }

        /// <summary>
        /// Succeeds only when the shifted incubation end stays before the main vial's analysis end.
        /// Example: main start 1000, incubation 1200 and analysis 1500 give 3700; a vial starting
        /// at 2000 with incubation 1200 and delta 300 ends at 3500, so it moves to 2300 with
        /// UserDelay 3500 - 2200 = 1300.
        /// </summary>
        private bool TryCorrectDeadTime(ASVial vial0, ASVial mainVial, int delta)
        {
            if (delta < 0) return false;
            var end = vial0.StartTime + vial0.RealIncubationTime + delta;
            var endMain = mainVial.StartTime + mainVial.RealIncubationTime + mainVial.AnalyseTime;
            if (end < endMain)
            {
                ShiftVial(vial0, delta);
                vial0.CorrectDelay = 0;
                vial0.UserDelay = Math.Max(vial0.StartTime + vial0.RealIncubationTime - mainVial.StartTime - mainVial.RealIncubationTime, 0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Vials are placed in order on one range line. When TryAddRangeToLine returns a non-null
        /// range r for one of a vial's ranges, delta = r.Max - range.Min + 1 moves that range just
        /// past r: Min 500 against r.Max 800 gives 301. The loop repeats until no range collides or
        /// the vial is handled some other way.
        /// </summary>
        private void DoFoolProtect()
        {
            var ppp = new RangeLine<int>();
            var count = Vials.Count;
            var ddd = false;

            for (var i = 0; i < count; i++)
            {
                var vial = Vials[i];
                Subscribe(vial, false);

                List<Range<int>> ranges;
                var skipAdd = false;

                for (;;)
                {
                    ranges = GetRanges(vial);

                    Range<int> prev = null;
                    Range<int> r = null;

                    foreach (var range in ranges)
                    {
                        var t = ppp.TryAddRangeToLine(range);
                        if (t != null)
                        {
                            prev = range;
                            r = t;
                            break;
                        }
                    }

                    if (prev == null)
                    {
                        break;
                    }

                    ddd = true;

                    var delta = r.Max - prev.Min + 1;

                    var mainVial = FindMainPrevVial(i);

                    // A continuation vial that cannot be absorbed is turned into a lead on its
                    // main vial's channel; its ranges are not added because the queued refresh
                    // places it again.
                    if (vial.ChannelStart == 0)
                    {
                        if (TryCorrectDeadTime(vial, mainVial, delta))
                        {
                            continue;
                        }

                        vial.ChannelStart = mainVial.ChannelStart;
                        ResetCorrect();
                        skipAdd = true;
                        break;
                    }
                    // A lead with no earlier lead on its channel is shifted and the channel's
                    // start delay records its new incubation end, which the next inline schedule
                    // uses to seed _chEndTime.
                    if (mainVial == null)
                    {
                        ShiftVial(vial, delta);
                        ChannelStartDelay[vial.ChannelStart] = vial.StartTime + vial.RealIncubationTime;
                        skipAdd = true;
                        break;
                    }
                    Subscribe(mainVial, false);
                    ShiftVial(vial, delta);

                    // The main vial's correction lengthens its analysis until this vial's shifted
                    // incubation ends, floored at zero.
                    mainVial.CorrectDelay = Math.Max(vial.StartTime + vial.RealIncubationTime - mainVial.UserDelay - mainVial.StartTime - mainVial.RealIncubationTime - mainVial.AnalyseTime, 0);
                    Subscribe(mainVial, true);
                }

                if (!skipAdd)
                {
                    foreach (var range in ranges)
                    {
                        ppp.AddRange(range);
                    }
                }

                Subscribe(vial, true);
            }

            // Any shift changes the inputs of the schedule, so a new calculation is queued.
            if (ddd)
            {
                AsyncRefreshAllTime();
            }
        }

        /// <summary>
        /// Detaching the collection handler lets a caller change many vials without a reschedule
        /// after each change; EndUpdate then reattaches, subscribes every vial and schedules once.
        /// </summary>
        public override void BeginUpdate()
        {
            Vials.CollectionChanged -= AsVialsCollectionChanged;
        }

        public override void EndUpdate()
        {
            Vials.CollectionChanged -= AsVialsCollectionChanged;
            Vials.CollectionChanged += AsVialsCollectionChanged;

            foreach (var asVial in Vials)
            {
                Subscribe(asVial, true);
            }

            ResetCorrect();
            ResetChannelStartDelay();
            RecalcAllStartTime();
        }

        public override ASMethod<ASStage> GetCurrentMethod()
        {
            return Method;
        }

        /// <summary>
        /// Each lead vial is one analysis; continuation vials are not counted.
        /// </summary>
        public override int GetCountAnalyses()
        {
            return Vials.Count(asVial => asVial.ChannelStart > 0);
        }

        /// <summary>
        /// currentAnalyse is a zero-based index among lead vials only: with leads at positions 0, 2
        /// and 5, index 1 returns the vial at position 2. Null when the index is past the last
        /// lead.
        /// </summary>
        public ASVial GetVial(int currentAnalyse)
        {
            var current = currentAnalyse;
            foreach (var asVial in Vials)
            {
                if (asVial.ChannelStart > 0)
                {
                    if (current == 0)
                    {
                        return asVial;
                    }

                    current--;
                }
                
            }

            return null;
        }

        public List<ASVial> GetVialsByNumber(int vialNumber)
        {
            return Vials.Where(asVial => asVial.VialNumber == vialNumber).ToList();
        }

        /// <summary>
        /// Passing 0 returns the first continuation vial.
        /// </summary>
        public ASVial GetFirstVial(int channelStart)
        {
            return Vials.FirstOrDefault(a => { return a.ChannelStart == channelStart; });
        }

        public ASVial GetNextVial(ASVial vial)
        {
            // IndexOf returns -1 for a vial not in the list, which becomes 0 here and returns
            // null.
            var idx = Vials.IndexOf(vial) + 1;
            if (idx <= 0)
            {
                return null;
            }

            for (var i = idx; i < Vials.Count; i++)
            {
                var asVial = Vials[i];
                if (asVial.ChannelStart == vial.ChannelStart)
                {
                    return asVial;
                }
            }
            return null;
        }
    }
}
