/*
 * Per-vial settings for the headspace autosampler, built on the generic autosampler settings and
 * exposed through IHSVial. Integer timing fields are combined by read-only properties into
 * schedule points such as StartAnalyseTime, EndAnalyseTime, EndTime and SumTime. Each setter
 * raises change notifications for the derived values that read it. Analysis state round-trips as
 * an "a|b|c" string, and the vial keeps a replace-on-write error array plus a list of blocked
 * incubator positions. Check validates a settings object against a device configuration before
 * running its method rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Periphery.AS2M;
using Welnovel.Periphery.ASCommon;
using Welnovel.PeripheryPlugin.Common;

namespace Welnovel.Periphery.ASHS
{
    public abstract class HSSettingsBase<M, S, C> : ASSettingsBase<M, S, C>, IHSVial
        where M : BaseASMethod<C>, new()
        where S : BaseASMethod<C>, new()
        where C : BaseASConfig
    {
        #region Static and consts

        public const string EvaporatorNumberStr = "EvaporatorNumber";

        public const string MainChannelStartStr = "MainChannelStart";

        /// <summary>
        /// This is the stored channel start, used only when the base StartChannel is not positive.
        /// </summary>
        private int _mainChannelStart;

        public const string IncubatorNumberStr = "IncubatorNumber";

        private int _incubatorNumber;

        public const string IncubationTimeStr = "IncubationTime";

        private int _startTime;

        private int _samplingTime;

        private int _preStartTime;

        private int _beforeAnalyseTime;

        private int _postAnalyseTime;

        public const string UserDelayStr = "UserDelay";

        private int _userDelay;

        private int _correctDelay;

        public const string EndTimeStr = "EndTime";

        public const string RealIncubationTimeStr = "RealIncubationTime";

        public const string DelayTimeStr = "DelayTime";

        public const string StartAnalyseTimeStr = "StartAnalyseTime";

        public const string EndAnalyseTimeStr = "EndAnalyseTime";

        public const string MinTimeStr = "MinTime";

        public const string SumTimeStr = "SumTime";

        public const string AnalyseTimeStr = "AnalyseTime";

        #endregion

        public HSSettingsBase(ASMethodStorage<M> methodStorage, ASMethodStorage<S> samplePreparationStorage) : base(methodStorage, samplePreparationStorage)
        {
            // Each instance gets a fresh GUID in braces form, so no two settings objects share an
            // Id.
            Id = Guid.NewGuid().ToString("B");
        }

        #region IHSVial

        private int _evaporatorNumber = 1;

        /// <summary>
        /// The field default is 60, but SetAnalysisState falls back to 1800 when the incoming part
        /// is empty or not a number.
        /// </summary>
        private int _incubationTime = 60;

        public string Id { get; private set; }

        protected override void SetModeState(string value)
        {
            // The first part is taken as the method id and the second as the sample-preparation
            // id.
            var strs = Parse(value, 2);
            UpdateMethod(strs[0]);
            UpdateSamplePreparation(strs[1]);
        }

        protected override string GetModeState()
        {
            return MethoId;
        }

        protected override void SetAnalysisState(string value)
        {
            // The parts are read in the order GetAnalysisState writes them. For example,
            // "2|900|120" gives evaporator 2, incubation 900 and delay 120, while an empty or
            // non-numeric part falls back to 1, 1800 or 360.
            var strs = Parse(value, 3);
            EvaporatorNumber = ToInt(strs[0], 1);
            IncubationTime = ToInt(strs[1], 1800);
            UserDelay = ToInt(strs[2], 360);
        }

        protected override string GetAnalysisState()
        {
            return string.Format("{0}|{1}|{2}", EvaporatorNumber, IncubationTime, UserDelay);
        }

        protected override void OnAnalysisTimeChanged()
        {
            // AnalyseTime is derived from AnalysisTime, so every property that adds it is
            // re-announced. StartAnalyseTime does not read it and is left out.
            OnMultiplePropertyChanged(AnalyseTimeStr, EndTimeStr, EndAnalyseTimeStr, SumTimeStr);
        }

        public int EvaporatorNumber
        {
            get { return _evaporatorNumber; }
            set { SetProperty(ref _evaporatorNumber, value, EvaporatorNumberStr); }
        }

        /// <summary>
        /// Начало канала
        /// </summary>
        public int MainChannelStart
        {
            // A positive StartChannel overrides the stored value, so after the setter runs the
            // getter may still return StartChannel instead of what was just set.
            get { return StartChannel > 0 ? StartChannel : _mainChannelStart; }
            set { SetProperty(ref _mainChannelStart, value, MainChannelStartStr); }
        }

        public int IncubatorNumber
        {
            get { return _incubatorNumber; }
            set { SetProperty(ref _incubatorNumber, value, IncubatorNumberStr); }
        }

        public int IncubationTime
        {
            get { return _incubationTime; }
            set
            {
                SetProperty(ref _incubationTime, value, IncubationTimeStr);
                // Every derived property that reads IncubationTime is re-announced after the field
                // is stored.
                OnMultiplePropertyChanged(EndTimeStr, RealIncubationTimeStr, StartAnalyseTimeStr, EndAnalyseTimeStr, SumTimeStr);
            }
        }

        public int StartTime
        {
            get { return _startTime; }
            set
            {
                SetProperty(ref _startTime, value);
                // StartTime shifts the absolute points but not the durations, so SumTime and
                // RealIncubationTime are not re-announced.
                OnMultiplePropertyChanged(EndTimeStr, StartAnalyseTimeStr, EndAnalyseTimeStr);
            }
        }

        public int SamplingTime
        {
            get { return _samplingTime; }
            set
            {
                SetProperty(ref _samplingTime, value);
                OnMultiplePropertyChanged(EndTimeStr, RealIncubationTimeStr, StartAnalyseTimeStr, EndAnalyseTimeStr, SumTimeStr);
            }
        }

        public int PreStartTime
        {
            get { return _preStartTime; }
            set
            {
                SetProperty(ref _preStartTime, value);
                // MinTime is the only derived value that reads this field.
                OnPropertyChanged(MinTimeStr);
            }
        }

        public int BeforeAnalyseTime
        {
            get { return _beforeAnalyseTime; }
            set
            {
                SetProperty(ref _beforeAnalyseTime, value);
                OnPropertyChanged(MinTimeStr);
            }
        }

        public int PostAnalyseTime
        {
            get { return _postAnalyseTime; }
            // No derived property reads this value, so nothing else is re-announced.
            set { SetProperty(ref _postAnalyseTime, value); }
        }

        public int UserDelay
        {
            get { return _userDelay; }
            set
            {
                SetProperty(ref _userDelay, value, UserDelayStr);
                // UserDelay and CorrectDelay are both summed into DelayTime, which in turn feeds
                // SumTime and EndTime.
                OnMultiplePropertyChanged(EndTimeStr, DelayTimeStr, SumTimeStr);
            }
        }

        public int CorrectDelay
        {
            get { return _correctDelay; }
            set
            {
                SetProperty(ref _correctDelay, value);
                OnMultiplePropertyChanged(EndTimeStr, DelayTimeStr, SumTimeStr);
            }
        }

        /// <summary>
        /// Worked example: with StartTime 100, IncubationTime 60, SamplingTime 10, AnalysisTime 2.5
        /// (so AnalyseTime is 150) and delays 30 and 5, SumTime is 60+10+150+35=255 and EndTime is
        /// 355.
        /// </summary>
        public int EndTime
        {
            get { return StartTime + SumTime; }
        }

        public int RealIncubationTime
        {
            get { return IncubationTime + SamplingTime; }
        }

        public int DelayTime
        {
            get { return UserDelay + CorrectDelay; }
        }

        /// <summary>
        /// In the example above this is 100+70=170, and EndAnalyseTime is 170+150=320.
        /// </summary>
        public int StartAnalyseTime
        {
            get { return StartTime + RealIncubationTime; }
        }

        /// <summary>
        /// This is a plain auto-property, so unlike the other timing values it raises no change
        /// notifications.
        /// </summary>
        public int StartSamplingTime { get; set; }

        public int EndAnalyseTime
        {
            get { return StartAnalyseTime + AnalyseTime; }
        }

        public int MinTime
        {
            get { return Math.Min(PreStartTime, BeforeAnalyseTime); }
        }

        public int SumTime
        {
            get { return IncubationTime + SamplingTime + AnalyseTime + DelayTime; }
        }

        public int AnalyseTime
        {
            get { return  ToSec(AnalysisTime); }
        }

        /// <summary>
        /// The value is multiplied by 60 and rounded half away from zero, so 0.375 becomes 22.5 and
        /// then 23 (banker's rounding would give 22), and -0.375 becomes -23.
        /// </summary>
        public static int ToSec(double time)
        {
            return (int)Math.Round(time * 60, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Multiplying by 1.0 forces floating division, so 90 becomes 1.5 and AnalyseTime reads
        /// back 90, whereas integer division would give 1.
        /// </summary>
        public void SetAnalyseTime(int value)
        {
            AnalysisTime = value*1.0/60;
        }

        public void SetSampleInfo(object obj)
        {
        }

        #endregion

        public HSVialError[] Error
        {
            get { return _error; }
        }

        /// <summary>
        /// The array is replaced rather than modified, so an array already returned by Error never
        /// changes afterwards.
        /// </summary>
        protected HSVialError[] _error = new HSVialError[0];

        #region Internal thermobloc settings

        private List<int> _blockThermo;

        internal List<int> IntBlockThermo
        {
            // The list is created lazily on first use.
            get { return _blockThermo ?? (_blockThermo = new List<int>()); }
        }

        public IEnumerable<int> BlockThermo
        {
            get { return IntBlockThermo; }
        }

        HSMethod IHSVial.Method
        {
            // The `as` cast yields null when the base Method is not an HSMethod.
            get { return Method as HSMethod; }
        }

        public void ClearBlockThermo()
        {
            // The null-conditional avoids creating the list just to clear it.
            _blockThermo ?.Clear();
        }

        public void AddError(HSVialError error)
        {
            // NoError clears every recorded error but leaves the blocked thermostat positions
            // untouched.
            if (error == HSVialError.NoError)
            {
                _error = new HSVialError[0];
                return;
            }
            // A load error marks the current incubator position as blocked, and each position is
            // recorded only once.
            if (error == HSVialError.ErrLoad)
            {
                var index = IncubatorNumber;
                if (!IntBlockThermo.Contains(index))
                    IntBlockThermo.Add(index);
            }
            // A duplicate error is ignored. Otherwise a new array is built with the error
            // appended, keeping earlier arrays unchanged.
            if (_error.Contains(error))
                return;
            var newError = _error.ToList();
            newError.Add(error);
            _error = newError.ToArray();
        }

        #endregion

        public HSVialStage Stage { get; set; }

        public bool IsProgMode { get; set; }

        /// <summary>
        /// Null, empty, non-numeric or out-of-range text returns defValue. For example, "42" gives
        /// 42, while "abc" or "99999999999" gives the default.
        /// </summary>
        protected int ToInt(string val, int defValue)
        {
            if (string.IsNullOrEmpty(val))
                return defValue;
            int result;
            if (int.TryParse(val, out result))
                return result;
            return defValue;
        }

        /// <summary>
        /// This returns the vial to its initial run state: unknown stage, no errors and no blocked
        /// positions.
        /// </summary>
        public void Reset()
        {
            Stage = HSVialStage.Unknown;
            _error = new HSVialError[0];
            ClearBlockThermo();
        }

        /// <summary>
        /// The checks run on the passed settings, not on this instance, and the first failing check
        /// throws. The order is vial number range, evaporator 1 to 3, volume against syringe
        /// maximum, presence of a method, the optional extra check, and finally the method's own
        /// rules.
        /// </summary>
        public virtual void Check(HSSettingsBase<M, S, C> settings, HSConfig config, Func<string> extraCheck = null)
        {
            if (settings.VialNumber < config.MinVialNumber || settings.VialNumber > config.MaxVialNumber)
                throw new PeripheryException(AS2M.Properties.Resources.AS2DeviceBase_Check_Плохой_номер_виалы__0_) { Parameters = new [] { settings.VialNumber.ToString(), config.MinVialNumber.ToString(), config.MaxVialNumber.ToString() } };
            if (settings.EvaporatorNumber < 1 || settings.EvaporatorNumber > 3)
                throw new PeripheryException(Properties.Resources.HSDevice_Check_Плохой_номер_испрителя__0_) { Parameters = new[] {  settings.EvaporatorNumber.ToString() } };
            if (settings.Volume > config.Syringe.MaxVolume)
                throw new PeripheryException(AS2M.Properties.Resources.AS2DeviceBase_Check_Плохой_объём_пробы__0_) { Parameters = new [] { settings.Volume.ToString() } };
            // A null Method passes through this cast and is caught by the null check below.
            var method = (BasePeripheryMethod) settings.Method;
            if (method == null)
                throw new PeripheryException(AS2M.Properties.Resources.AS2DeviceBase_Check_Не_выбран_метод_работы_у_виалы__0_) { Parameters = new[] { settings.VialNumber.ToString() } };

            // The callback returns an error message, and any non-empty text becomes the exception
            // message, while null or empty means the check passed.
            if (extraCheck != null)
            {
                var result = extraCheck();
                if (!string.IsNullOrEmpty(result))
                    throw new PeripheryException(result);

            }
            // The method's rules run only after every vial-level check has passed.
            method.CheckRules();
        }

        bool IHSVial.BlockPropertyChangedEvent
        {
            // This explicit interface member forwards to the base flag.
            get { return BlockPropertyChangedEvent; }
            set { BlockPropertyChangedEvent = value; }
        }
    }
}
