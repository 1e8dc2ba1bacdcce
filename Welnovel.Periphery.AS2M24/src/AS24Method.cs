/*
 * Supplies an autosampler run method on top of a shared base. The factory overrides return
 * device-specific stage objects, and AddRules registers value, min/max and visibility rules on
 * those stages. SetupSpeeds copies a speed preset into every stage whenever the common parameters
 * report a new SpeedSelection. Limits are passed as lambdas and read at check time, so they follow
 * the configured syringe's MaxVolume and MaxSpeed without being registered again. Volumes can also
 * be held as capacity percentages in _volumeRelatives, serialized through VolumeRelatives and
 * turned back into absolute values by RecalculateVolumes. Init must finish base initialization
 * before it writes the wash vial arrays and subscribes to the config.
 */
namespace Welnovel.Periphery.AS2M24
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    using Welnovel.Periphery.AS2M;
    using Welnovel.Periphery.ASCommon;
    using Welnovel.PeripheryPlugin.Common;
    using Welnovel.PeripheryPlugin.Common.Properties;

    using Common = Welnovel.Analytic31.CommonClasses.Common;

    /// <summary>
    /// Run method for the AS24 autosampler. It adds syringe speed presets for each syringe size,
    /// AS24 stage types, value rules bounded by syringe capacity, and storage of volumes as
    /// percentages of capacity.
    /// </summary>
    public class AS24Method : AS2MethodBase<AS24Config>
    {
        /// <summary>
        /// Speed presets keyed by syringe MaxVolume. The lookup in SetupSpeeds needs an exact key
        /// match, so a syringe whose capacity is not listed here leaves all speeds unchanged. Each
        /// preset value is still capped by the syringe's MaxSpeed when it is applied.
        /// </summary>
        [NonSerialized]
        private readonly Dictionary<double, SyringeSpeedSettings> _syringeSpeedSettings = new Dictionary<double, SyringeSpeedSettings>
                                                                                             {
                                                                                                 {
                                                                                                     0.5,
                                                                                                     new SyringeSpeedSettings
                                                                                                         {
                                                                                                             SamplingHigh
                                                                                                                 = 15,
                                                                                                             SamplingLow
                                                                                                                 = 15,
                                                                                                             SamplingCustom
                                                                                                                 = 15,
                                                                                                             SinkHigh
                                                                                                                 = 300,
                                                                                                             SinkLow
                                                                                                                 = 300,
                                                                                                             SinkCustom
                                                                                                                 = 300,
                                                                                                             InjectionHigh
                                                                                                                 = 300,
                                                                                                             InjectionLow
                                                                                                                 = 15,
                                                                                                             InjectionCustom
                                                                                                                 = 300,
                                                                                                             OnColumnSampling
                                                                                                                 = 15,
                                                                                                             OnColumnSink
                                                                                                                 = 300,
                                                                                                             OnColumnInjection
                                                                                                                 = 300
                                                                                                         }
                                                                                                 },
                                                                                                 {
                                                                                                     1,
                                                                                                     new SyringeSpeedSettings
                                                                                                         {
                                                                                                             SamplingHigh
                                                                                                                 = 30,
                                                                                                             SamplingLow
                                                                                                                 = 30,
                                                                                                             SamplingCustom
                                                                                                                 = 30,
                                                                                                             SinkHigh
                                                                                                                 = 600,
                                                                                                             SinkLow
                                                                                                                 = 600,
                                                                                                             SinkCustom
                                                                                                                 = 600,
                                                                                                             InjectionHigh
                                                                                                                 = 600,
                                                                                                             InjectionLow
                                                                                                                 = 30,
                                                                                                             InjectionCustom
                                                                                                                 = 600,
                                                                                                             OnColumnSampling
                                                                                                                 = 30,
                                                                                                             OnColumnSink
                                                                                                                 = 600,
                                                                                                             OnColumnInjection
                                                                                                                 = 600
                                                                                                         }
                                                                                                 },
                                                                                                 {
                                                                                                     5,
                                                                                                     new SyringeSpeedSettings
                                                                                                         {
                                                                                                             SamplingHigh
                                                                                                                 = 150,
                                                                                                             SamplingLow
                                                                                                                 = 150,
                                                                                                             SamplingCustom
                                                                                                                 = 150,
                                                                                                             SinkHigh
                                                                                                                 = 2250,
                                                                                                             SinkLow
                                                                                                                 = 2250,
                                                                                                             SinkCustom
                                                                                                                 = 2250,
                                                                                                             InjectionHigh
                                                                                                                 = 2000,
                                                                                                             InjectionLow
                                                                                                                 = 150,
                                                                                                             InjectionCustom
                                                                                                                 = 2000,
                                                                                                             OnColumnSampling
                                                                                                                 = 150,
                                                                                                             OnColumnSink
                                                                                                                 = 2250,
                                                                                                             OnColumnInjection
                                                                                                                 = 2000
                                                                                                         }
                                                                                                 },
                                                                                                 {
                                                                                                     10,
                                                                                                     new SyringeSpeedSettings
                                                                                                         {
                                                                                                             SamplingHigh
                                                                                                                 = 300,
                                                                                                             SamplingLow
                                                                                                                 = 300,
                                                                                                             SamplingCustom
                                                                                                                 = 300,
                                                                                                             SinkHigh
                                                                                                                 = 4500,
                                                                                                             SinkLow
                                                                                                                 = 4500,
                                                                                                             SinkCustom
                                                                                                                 = 4500,
                                                                                                             InjectionHigh
                                                                                                                 = 4000,
                                                                                                             InjectionLow
                                                                                                                 = 300,
                                                                                                             InjectionCustom
                                                                                                                 = 4000,
                                                                                                             OnColumnSampling
                                                                                                                 = 300,
                                                                                                             OnColumnSink
                                                                                                                 = 4500,
                                                                                                             OnColumnInjection
                                                                                                                 = 4000
                                                                                                         }
                                                                                                 },
                                                                                                 {
                                                                                                     100,
                                                                                                     new SyringeSpeedSettings
                                                                                                         {
                                                                                                             SamplingHigh
                                                                                                                 = 120,
                                                                                                             SamplingLow
                                                                                                                 = 120,
                                                                                                             SamplingCustom
                                                                                                                 = 3000,
                                                                                                             SinkHigh
                                                                                                                 = 3000,
                                                                                                             SinkLow
                                                                                                                 = 3000,
                                                                                                             SinkCustom
                                                                                                                 = 6000,
                                                                                                             InjectionHigh
                                                                                                                 = 6000,
                                                                                                             InjectionLow
                                                                                                                 = 300,
                                                                                                             InjectionCustom
                                                                                                                 = 6000,
                                                                                                             OnColumnSampling
                                                                                                                 = 120,
                                                                                                             OnColumnSink
                                                                                                                 = 3000,
                                                                                                             OnColumnInjection
                                                                                                                 = 6000
                                                                                                         }
                                                                                                 },
                                                                                                 {
                                                                                                     250,
                                                                                                     new SyringeSpeedSettings
                                                                                                         {
                                                                                                             SamplingHigh
                                                                                                                 = 300,
                                                                                                             SamplingLow
                                                                                                                 = 300,
                                                                                                             SamplingCustom
                                                                                                                 = 7500,
                                                                                                             SinkHigh
                                                                                                                 = 1500,
                                                                                                             SinkLow
                                                                                                                 = 1500,
                                                                                                             SinkCustom
                                                                                                                 = 7500,
                                                                                                             InjectionHigh
                                                                                                                 = 7500,
                                                                                                             InjectionLow
                                                                                                                 = 75,
                                                                                                             InjectionCustom
                                                                                                                 = 7500,
                                                                                                             OnColumnSampling
                                                                                                                 = 300,
                                                                                                             OnColumnSink
                                                                                                                 = 1500,
                                                                                                             OnColumnInjection
                                                                                                                 = 7500
                                                                                                         }
                                                                                                 },
                                                                                                 {
                                                                                                     500,
                                                                                                     new SyringeSpeedSettings
                                                                                                         {
                                                                                                             SamplingHigh
                                                                                                                 = 600,
                                                                                                             SamplingLow
                                                                                                                 = 600,
                                                                                                             SamplingCustom
                                                                                                                 = 15000,
                                                                                                             SinkHigh
                                                                                                                 = 3000,
                                                                                                             SinkLow
                                                                                                                 = 3000,
                                                                                                             SinkCustom
                                                                                                                 = 15000,
                                                                                                             InjectionHigh
                                                                                                                 = 15000,
                                                                                                             InjectionLow
                                                                                                                 = 150,
                                                                                                             InjectionCustom
                                                                                                                 = 15000,
                                                                                                             OnColumnSampling
                                                                                                                 = 600,
                                                                                                             OnColumnSink
                                                                                                                 = 3000,
                                                                                                             OnColumnInjection
                                                                                                                 = 15000
                                                                                                         }
                                                                                                 }
                                                                                             };

        /// <summary>
        /// Maps "stageId.PropertyName" to a volume as a percentage of syringe capacity, for example
        /// "3.Volume" -&gt; 40.
        /// </summary>
        private Dictionary<string, Double> _volumeRelatives = new Dictionary<string, double>();

        /// <summary>
        /// Each fixed SpeedSelection in SetupSpeeds sets this flag, and Custom clears it after
        /// loading its preset values. It starts false, so choosing Custom before any fixed preset
        /// changes no speed at all.
        /// </summary>
        private bool presetSpeeds;

        /// <summary>
        /// Capacity recorded by SaveSyringeVolume. SaveRelative records percentages only while this
        /// matches the current syringe's capacity.
        /// </summary>
        private double? CurrentSyringeVolume;

        /// <summary>
        /// Passes the VialCheck, SpeedSelection and AS24SolventVials types to the base
        /// AddArrayType, once for each new instance.
        /// </summary>
        public AS24Method()
        {
            this.AddArrayType(typeof(VialCheck));
            this.AddArrayType(typeof(SpeedSelection));
            this.AddArrayType(typeof(AS24SolventVials));
        }

        /// <summary>
        /// SubObjectPropertyChanged reacts only to senders of type AS24CommonParameters, and
        /// SetupInfoState casts the stored common parameters to that type, so this factory has to
        /// keep building that subtype.
        /// </summary>
        protected override CommonParameters CreateCommonParameters()
        {
            return new AS24CommonParameters();
        }

        /// <summary>
        /// This read-only property gives the text form of the percentage map, and DecodeRelatives
        /// parses the same format back. Values are written with the invariant culture, so decimals
        /// use a point and never a comma. Keys must not contain ',' or ';', because those
        /// characters separate the fields when the text is decoded.
        /// </summary>
        public string VolumeRelatives
        {
            get
            {
                // Entries are joined as "key,value;key,value" and then Base64-encoded. For
                // example, {"3.Volume": 40} becomes "3.Volume,40" before encoding. An empty or
                // null map encodes the empty string.
                var content = this._volumeRelatives?.Count > 0
                                  ? this._volumeRelatives?.Select(kvp => kvp.Key + "," + kvp.Value.ToString(CultureInfo.InvariantCulture)).Aggregate((x, y) => x + ";" + y)
                                  : "";
                // The returned text holds only Base64 characters, whatever characters the keys
                // contain.
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
            }
        }

        /// <summary>
        /// Rebuilds the percentage map from the Base64 text produced by VolumeRelatives. A null
        /// value leaves the current map untouched.
        /// </summary>
        private void DecodeRelatives(string value)
        {
            // Only null keeps the existing map. Text that is not valid Base64 makes
            // Convert.FromBase64String throw. An entry with no comma makes kvp[1] throw
            // IndexOutOfRangeException. Text that splits into no entries replaces the map with an
            // empty dictionary.
            if (value == null)
            {
                return;
            }
            // double.TryParse sets the result to 0 when parsing fails, so an unparsable value is
            // stored as 0, not NaN. Two entries with the same key make ToDictionary throw.
            this._volumeRelatives = Encoding.UTF8.GetString(Convert.FromBase64String(value))
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(str => str.Split(','))
                .ToDictionary(kvp => kvp[0], kvp => { double result = double.NaN; double.TryParse(kvp[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result); return result; });
        }

        /// <summary>
        /// Turns the stored percentages back into absolute volumes for the current syringe. For
        /// example, 40 % on a 250 syringe sets the property to 100.
        /// </summary>
        private void RecalculateVolumes()
        {
            // Any exception raised inside, including one from a stage property setter, is caught
            // at the end, so RecalculateVolumes always returns normally to its caller.
            try
            {
                // Percentages cannot be converted without a syringe capacity, so nothing is
                // changed.
                if (this._volumeRelatives.Count == 0 || this.Config.Syringe?.MaxVolume is null)
                {
                    return;
                }
                // Iterates over a copy, so the loop never enumerates the live dictionary while
                // stage property setters run.
                foreach (var kvp in this._volumeRelatives.ToArray())
                {
                    // The key "3.Volume" splits into the stage text "3" and the property "Volume".
                    // A key with no dot throws here, and the catch then ends the whole pass.
                    var keys = this.ParseRelativeKey(kvp.Key);
                    // For example, 40 on a 250 syringe gives 100, while 120 gives null because it
                    // is outside 0–100.
                    var absoluteValue = this.GetAbsoluteVolume(kvp.Value);
                    // Skips percentages outside 0–100 and keys whose stage part is not an integer.
                    if (absoluteValue is null || !int.TryParse(keys.Item1, out var stageId))
                    {
                        continue;
                    }
                    var propertyName = keys.Item2;
                    // Stages are matched by Id. When no stage has this Id, stage is null and the
                    // null-conditional call below skips the entry without an exception.
                    var stage = this.Stages.FirstOrDefault(st => st.Id == stageId);
                    // The target property must be a double, because absoluteValue is boxed as
                    // double. A stage with no such property makes GetProperty return null. The
                    // resulting exception is swallowed below and ends the pass, so later entries
                    // are not applied.
                    stage?.GetType().GetProperty(propertyName).SetValue(stage, absoluteValue, null);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Looks only at the first stored entry. The map must hold at least one entry, or ElementAt
        /// throws. The stage with that Id must exist and expose a double property with that name.
        /// </summary>
        private bool IsRelativesChanged()
        {
            // ElementAt(0) returns whichever entry the dictionary enumerates first. The method
            // returns true only when the stage's current value, converted to a percentage, equals
            // that stored percentage.
            var kvp = this._volumeRelatives.ElementAt(0);
            var keys = this.ParseRelativeKey(kvp.Key);
            // A stage part that is not an integer gives false without reading any stage.
            if (!int.TryParse(keys.Item1, out var stageId))
            {
                return false;
            }
            var propertyName = keys.Item2;
            var stage = this.Stages.FirstOrDefault(st => st.Id == stageId);
            // The cast to double is an unboxing, so a property of any other type throws
            // InvalidCastException. Without a syringe, GetRelativeVolume returns null, and null
            // never equals the stored value.
            var value = (double)stage.GetType().GetProperty(propertyName).GetValue(stage, null);
            // Exact floating-point comparison between the recomputed percentage and the stored
            // one.
            return this.GetRelativeVolume(value) == kvp.Value;
        }

        /// <summary>
        /// This builds the key that ParseRelativeKey splits again: "3" and "Volume" give
        /// "3.Volume". A property name that contains a dot would not come back whole, because
        /// parsing keeps only the text up to the second dot.
        /// </summary>
        private string GetRelativeKey(string stageId, string propertyName) => stageId + "." + propertyName;

        /// <summary>
        /// The key must contain a dot. Only the text before the first dot and the text between the
        /// first and second dots are used.
        /// </summary>
        private Tuple<string, string> ParseRelativeKey(string key)
        {
            var keys = key.Split('.');
            return new Tuple<string, string>(keys[0], keys[1]);
        }

        /// <summary>
        /// Each factory override returns the AS24 subtype of its stage. These subtypes carry the
        /// extra properties, such as AS24WashVials and CountA, that the rules below look up by
        /// name.
        /// </summary>
        protected override AirWashing CreateAirWashing()
        {
            return new AS24AirWashing();
        }

        protected override AirSyringeSampling CreateAirSyringeSampling()
        {
            return new AS24AirSyringeSampling();
        }

        /// <summary>
        /// SetupSpeeds casts the before and after solvent washing stages to AS24SolventWashing, the
        /// type built here. For example, a 250 syringe gives both fill volumes a default of 200.
        /// </summary>
        protected override SolventWashing CreateSolventWashing()
        {
            var result = new AS24SolventWashing();
            if (this.Config?.Syringe != null)
            {
                // Solvent washing fills default to 80 % of capacity, for example 8 on a 10
                // syringe. Without a syringe, the stage defaults are kept.
                result.FillVolumeA = this.Config.Syringe.MaxVolume * 0.8;
                result.FillVolumeB = this.Config.Syringe.MaxVolume * 0.8;
            }
            return result;
        }

        protected override SamplingSandwichWithStandart CreateSamplingSandwichWithStandart()
        {
            return new AS24SamplingSandwichWithStandart();
        }

        protected override SamplingSandwichWithSolvent CreateSamplingSandwichWithSolvent()
        {
            return new AS24SamplingSandwichWithSolvent();
        }

        /// <summary>
        /// SetupSpeeds casts _sampleWashing to AS24SampleWashing, the type built here. A 5 syringe
        /// gives a FillVolume default of 4.
        /// </summary>
        protected override SampleWashing CreateSampleWashing()
        {
            var result = new AS24SampleWashing();
            if (this.Config?.Syringe != null)
            {
                // Sample washing fill also defaults to 80 % of syringe capacity.
                result.FillVolume = this.Config.Syringe.MaxVolume * 0.8;
            }
            return result;
        }

        protected override SamplingSandwich CreateSamplingSandwich()
        {
            return new AS24SamplingSandwich();
        }

        /// <summary>
        /// The sampling stage gets the capped sampling preset speed from SetupSpeeds. Its Volume
        /// also feeds the FinalVolume rule and the FillVolume minimum.
        /// </summary>
        protected override Sampling CreateSampling()
        {
            return new AS24Sampling();
        }

        protected override Injection CreateInjection()
        {
            return new AS24Injection();
        }

        /// <summary>
        /// The FinalVolume rule in AddRules multiplies this stage's CountInjection by the sampling
        /// stage's Volume, and SetupSpeeds gives it the same injection speed as _injection.
        /// </summary>
        protected override InjectionBig CreateInjectionBig()
        {
            return new AS24InjectionBig();
        }

        protected override void Init()
        {
            base.Init();
            // Runs after base.Init, so the solvent washing stages it writes to already exist.
            this.UpdateWashVials();
            // Subscribes to the config, so syringe changes reach OnWeakPropertyChanged.
            this.Subscribe(this.Config);
            // CallOnInit runs last, after the wash vial arrays and the config subscription are in
            // place.
            this.CallOnInit();
        }

        protected override void SubObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Technical properties are ignored, so they never trigger speed presets or base
            // handling.
            if (Stage.IsTechnicProperty(e.PropertyName))
            {
                return;
            }
            // A change of SpeedSelection pushes the matching preset speeds into the stages before
            // base handling runs.
            if (sender is AS24CommonParameters && e.PropertyName == nameof(AS24CommonParameters.SpeedSelection))
            {
                // The is test above guarantees this cast. The selection is read from the sender's
                // current property, not from the event arguments.
                this.SetupSpeeds(((AS24CommonParameters)sender).SpeedSelection);
            }
            // Base handling runs for every non-technical change. For a SpeedSelection change, it
            // runs after SetupSpeeds has already written the new speeds into the stages.
            base.SubObjectPropertyChanged(sender, e);
        }

        protected SpecialVials[] CreateWashVials()
        {
            // Returns a new array on each call, so the before and after washing stages never share
            // one array instance.
            return new[] { SpecialVials.First, SpecialVials.Third };
        }

        /// <summary>
        /// This overwrites any WashVialsValues the two stages already hold. After Init and after
        /// every config change, both stages therefore offer exactly the First and Third special
        /// vials.
        /// </summary>
        private void UpdateWashVials()
        {
            this._solventWashingAfter.WashVialsValues = this.CreateWashVials();
            this._solventWashingBefore.WashVialsValues = this.CreateWashVials();
        }

        protected override void OnWeakPropertyChanged(object sender, EventArgs e)
        {
            base.OnWeakPropertyChanged(sender, e);
            // Wash vial choices are reassigned after every config change, once base handling has
            // finished.
            this.UpdateWashVials();
        }

        /// <summary>
        /// This adds nothing to the base; the rules specific to this device are registered in
        /// AddRules.
        /// </summary>
        protected override void CreateRules()
        {
            base.CreateRules();
        }

        /// <summary>
        /// Every limit here is passed as a lambda and evaluated when the rule checks, so a change
        /// of Config.Syringe changes the bounds without any new rule being registered. Each rule
        /// also receives () =&gt; this.Config.IsInvalid as its last argument.
        /// </summary>
        protected override void AddRules()
        {
            // FinalVolume is derived and not editable: the injection count times the sampling
            // volume, for example 3 × 2 = 6.
            base.AddValueRule<double>(
                this._injectionBig,
                "FinalVolume",
                ParameterInfoStates.ReadOnly,
                val => this._injectionBig.CountInjection * this._sampling.Volume,
                () => this.Config.IsInvalid);
            // Caps the sample washing sampling speed according to the stage's Volume.
            this.AddSpeedRules(this._sampleWashing);
            // Both solvent washing stages get a SamplingSpeed limit taken from
            // MaxSolventWashingVolume, so the limit changes with the selected vials.
            this.AddSolventWashingSpeedRules(this._solventWashingBefore, this._solventWashingAfter);
            // Then come the range and visibility rules for the fields of whichever vial is not
            // selected.
            this.AddSolventWashingCombinedRules(this._solventWashingBefore, this._solventWashingAfter);
            // The sample washing FillVolume is bounded to 0–MaxVolume. On a 10 syringe, any value
            // from 0 to 10 passes.
            this.AddVolumeRule(this._sampleWashing, "FillVolume");
            // The sampling FillVolume gets a minimum derived from its own Volume and the capacity,
            // as described on AddSamplingFillVolumeRule.
            this.AddSamplingFillVolumeRule(this._sampling);
            // The sample washing Count is bounded to the fixed range 0–15, whatever the syringe.
            this.AddSampleWashingCountRule(this._sampleWashing);
        }

        /// <summary>
        /// For each stage, limits SamplingSpeed using that stage's Volume, read at check time.
        /// </summary>
        private void AddSpeedRules(params object[] objects)
        {
            // Each lambda captures the obj of its own iteration, because C# 5 and later give each
            // foreach iteration a fresh variable. Without that, every rule would read the last
            // stage's Volume.
            foreach (var obj in objects)
            {
                // The Volume read is an unboxing cast, so the stage's Volume property must be a
                // double, or the check throws InvalidCastException.
                this.AddSpeedRule(
                    obj,
                    "SamplingSpeed",
                    () => (double)Common.GetValue(obj, nameof(Sampling.Volume)));
            }
        }

        /// <summary>
        /// Volume that the solvent washing speed rule is checked against. It depends on the
        /// selected vials: A uses VolumeA, B uses VolumeB, and A_B uses the larger of the two (4
        /// and 6 give 6). With no vial selection it returns NaN. Any other selection gives 0.
        /// </summary>
        private double MaxSolventWashingVolume(object obj)
        {
            var vial = Common.GetValue(obj, nameof(AS24SolventWashing.AS24WashVials));
            if (vial == null)
            {
                return double.NaN;
            }
            var v = 0.0;
            // Both volumes are read before the switch, even when only one is used. Both reads
            // unbox to double, so both properties must exist and be doubles.
            var volumeA = (double)Common.GetValue(obj, nameof(AS24SolventWashing.VolumeA));
            var volumeB = (double)Common.GetValue(obj, nameof(AS24SolventWashing.VolumeB));
            // The 'as AS24SolventVials?' conversion gives null when the boxed value is of another
            // type. Null matches no case, so v stays 0.
            switch (vial as AS24SolventVials?)
            {
                case AS24SolventVials.A:
                    v = volumeA;
                    break;
                case AS24SolventVials.B:
                    v = volumeB;
                    break;
                case AS24SolventVials.A_B:
                    v = Math.Max(volumeA, volumeB);
                    break;
            }
            return v;
        }

        /// <summary>
        /// This works like AddSpeedRules, except that the volume limit comes from
        /// MaxSolventWashingVolume, recomputed at each check. Switching from A to A_B with VolumeA
        /// 4 and VolumeB 6 raises the checked volume from 4 to 6.
        /// </summary>
        private void AddSolventWashingSpeedRules(params object[] objects)
        {
            foreach (var obj in objects)
            {
                this.AddSpeedRule(
                    obj,
                    nameof(AS24SolventWashing.SamplingSpeed),
                    () => { return this.MaxSolventWashingVolume(obj); });
            }
        }

        /// <summary>
        /// FillVolumeA and FillVolumeB must lie between their own washing volume and the syringe
        /// capacity.
        /// </summary>
        private void AddSolventWashingFillVolumeRules(params object[] objects)
        {
            foreach (var obj in objects)
            {
                // The lower bound is the stage's own VolumeA, read at check time. With VolumeA 5
                // on a 10 syringe, FillVolumeA must lie between 5 and 10, so 3 is below the
                // minimum.
                this.AddMinMaxRule(
                    obj,
                    nameof(AS24SolventWashing.FillVolumeA),
                    () => (double)Common.GetValue(obj, nameof(AS24SolventWashing.VolumeA)),
                    () => this.Config.Syringe.MaxVolume,
                    () => this.Config.IsInvalid);
                // This is the same rule for vial B, bounded below by VolumeB instead of VolumeA.
                this.AddMinMaxRule(
                    obj,
                    nameof(AS24SolventWashing.FillVolumeB),
                    () => (double)Common.GetValue(obj, nameof(AS24SolventWashing.VolumeB)),
                    () => this.Config.Syringe.MaxVolume,
                    () => this.Config.IsInvalid);
            }
        }

        /// <summary>
        /// FillVolume must lie between the washing Volume and the syringe capacity.
        /// </summary>
        private void AddSampleWashingFillVolumeRules(params object[] objects)
        {
            foreach (var obj in objects)
            {
                // With Volume 2 on a 10 syringe, the allowed FillVolume range is 2 to 10. Raising
                // Volume to 7 narrows it to 7 to 10 at the next check.
                this.AddMinMaxRule(
                    obj,
                    nameof(AS24SampleWashing.FillVolume),
                    () => (double)Common.GetValue(obj, nameof(AS24SampleWashing.Volume)),
                    () => this.Config.Syringe.MaxVolume,
                    () => this.Config.IsInvalid);
            }
        }


        /// <summary>
        /// Washing count is limited to 0–15.
        /// </summary>
        private void AddSampleWashingCountRule(object obj)
        {
            // Unlike the volume rules, both bounds are constants, so the allowed range does not
            // depend on the syringe.
            this.AddMinMaxRule(
                 obj,
                 "Count",
                 () => 0,
                 () => 15,
                () => this.Config.IsInvalid);
        }

        /// <summary>
        /// FillVolume must be at least Volume plus 10 % of capacity, but never above capacity. On a
        /// 10 syringe, Volume 8 gives a minimum of 9. Volume 9.5 gives 10.5, which is capped to 10.
        /// </summary>
        private void AddSamplingFillVolumeRule(object obj)
        {
            this.AddMinMaxRule(
                obj,
                "FillVolume",
                () => Math.Min((double)Common.GetValue(obj, nameof(Sampling.Volume)) + 0.1 * this.Config.Syringe.MaxVolume, this.Config.Syringe.MaxVolume),
                () => this.Config.Syringe.MaxVolume,
                () => this.Config.IsInvalid);
        }

        /// <summary>
        /// Records, as percentages of capacity, every volume property that a stage type actually
        /// has.
        /// </summary>
        private void AddVolumeRelativityRules(params Stage[] objects)
        {
            // The same eleven property names are offered to every stage, and
            // AddVolumeRelativityRule keeps only the ones that the stage's type defines.
            foreach (var obj in objects)
            {
                AddVolumeRelativityRule(
                    obj,
                   new[] {
                       "Volume", nameof(AS24SolventWashing.VolumeA), nameof(AS24SolventWashing.VolumeB),
                       nameof(AS24SolventWashing.FillVolumeA), nameof(AS24SolventWashing.FillVolumeB),
                       "FillVolume", "StandartVolume",
                       nameof(SamplingSandwich.VolumeDown), "VolumeMid", nameof(SamplingSandwich.VolumeUp),nameof(SamplingSandwichWithSolvent.SolventVolume) });
            }
        }

        private void AddVolumeRelativityRule(object obj, params string[] propertyNames)
        {
            foreach (var pName in propertyNames)
            {
                // The lookup uses the runtime type of obj, so a property declared on an AS24
                // subtype is found even when obj is typed as Stage.
                var property = obj.GetType().GetProperty(pName);
                // Stage types without this property are skipped, so one name list serves all stage
                // types.
                if (property == null)
                {
                    continue;
                }
                // The callback casts its first argument to Stage and forwards the property name
                // and the double value to SaveRelative, which turns the value into a percentage.
                this.AddRule(
                    new ActionRule(property, pName, obj, (o, s, arg3) => this.SaveRelative((Stage)o, s, arg3), () => this.Config.IsInvalid));
            }
        }

        /// <summary>
        /// Stores the edited volume as a percentage of the current capacity under
        /// "stageId.PropertyName".
        /// </summary>
        private void SaveRelative<T>(T obj, string propertyName, double value) where T : Stage
        {
            // Records nothing unless CurrentSyringeVolume equals the current syringe capacity.
            // This also covers the case where there is no syringe and CurrentSyringeVolume is set.
            if (this.CurrentSyringeVolume != this.Config.Syringe?.MaxVolume)
            {
                return;
            }
            // For example, a value of 100 on a 250 syringe gives 40. Values above capacity give
            // more than 100 and are still stored, though GetAbsoluteVolume refuses them later.
            var relativeValue = this.GetRelativeVolume(value);
            if (relativeValue != null)
            {
                // The indexer overwrites any earlier percentage for the same stage and property,
                // so each key holds only the latest edit.
                this._volumeRelatives[this.GetRelativeKey(obj.Id.ToString(), propertyName)] = (double)relativeValue;
            }
        }

        private void AddSpeedLockRules(params object[] objects)
        {
            foreach (var obj in objects)
            {
                this.AddSpeedLockRule(obj, nameof(Sampling.Speed), "SamplingSpeed");
            }
        }

        private void AddSpeedLockRule(object obj, params string[] propertyNames)
        {
            foreach (var pName in propertyNames)
            {
                if (obj.GetType().GetProperty(pName) == null)
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// With only vial A selected, the B volumes and the B count follow VialAInfoState, which
        /// hides them. With only B selected, the A fields follow VialBInfoState.
        /// </summary>
        private void AddSolventWashingCombinedRules(params object[] objects)
        {
            // Registers up to six rules per stage: VolumeB, FillVolumeB and CountB, then VolumeA,
            // FillVolumeA and CountA. A property that the stage type lacks is skipped.
            foreach (var obj in objects)
            {
                this.AddSolventWashingVolumeCombinedRule(
                    obj,
                    AS24SolventVials.A,
                    nameof(AS24SolventWashing.VolumeB),
                    nameof(AS24SolventWashing.FillVolumeB));
                this.AddSolventWashingCountCombinedRule(obj, AS24SolventVials.A, nameof(AS24SolventWashing.CountB));
                this.AddSolventWashingVolumeCombinedRule(
                    obj,
                    AS24SolventVials.B,
                    nameof(AS24SolventWashing.VolumeA),
                    nameof(AS24SolventWashing.FillVolumeA));
                this.AddSolventWashingCountCombinedRule(obj, AS24SolventVials.B, nameof(AS24SolventWashing.CountA));
            }
        }

        /// <summary>
        /// The count for the unused vial is bounded to 0–15 and is shown or hidden by the vial
        /// selection.
        /// </summary>
        private void AddSolventWashingCountCombinedRule(object obj, AS24SolventVials vials, string propertyName)
        {
            var property = obj.GetType().GetProperty(propertyName);
            if (property == null)
            {
                return;
            }
            // The vials argument only chooses the state function. A picks VialAInfoState, and any
            // other value picks VialBInfoState. The message is formatted with the same 0 and 15
            // that the bounds return.
            this.AddRule(
                vials == AS24SolventVials.A
                    ? new CombinedRule<int>(
                        property,
                        obj,
                        this.VialAInfoState,
                                () => 0,
                     () => 15,
                        () => this.Config.IsInvalid,
                        () => string.Format(Resources.BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_, 0, 15))
                    : new CombinedRule<int>(
                        property,
                        obj,
                        this.VialBInfoState,
                                          () => 0,
                     () => 15,
                        () => this.Config.IsInvalid,
                        () => string.Format(Resources.BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_, 0, 15)));
        }

        /// <summary>
        /// The volumes for the unused vial are bounded to 0–capacity and are shown or hidden by the
        /// vial selection.
        /// </summary>
        private void AddSolventWashingVolumeCombinedRule(object obj, AS24SolventVials vials, params string[] propertyNames)
        {
            foreach (var pName in propertyNames)
            {
                var property = obj.GetType().GetProperty(pName);
                if (property == null)
                {
                    continue;
                }
                // The message lambda reads MaxVolume when the message is requested, so it shows
                // the same upper bound the rule checks against. On a 5 syringe, that range is 0 to
                // 5.
                this.AddRule(
                    vials == AS24SolventVials.A
                        ? new CombinedRule<double>(
                            property,
                            obj,
                            this.VialAInfoState,
                            () => 0,
                            () => this.Config.Syringe.MaxVolume,
                            () => this.Config.IsInvalid,
                            () => string.Format(Resources.BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_, 0, this.Config.Syringe.MaxVolume))
                        : new CombinedRule<double>(
                            property,
                            obj,
                            this.VialBInfoState,
                            () => 0,
                            () => this.Config.Syringe.MaxVolume,
                            () => this.Config.IsInvalid,
                            () => string.Format(Resources.BasePeripheryMethod_AddMinMaxRule_Значение_должно_быть_от__0__до__1_, 0, this.Config.Syringe.MaxVolume)));
            }
        }

        private void AddSpeedSelectionRule(object obj, string propertyName)
        {
            var property = obj.GetType().GetProperty(propertyName);
            // The rule receives SetupSpeeds as its callback, so applying the rule can rewrite the
            // speeds of every stage. The property is looked up on the runtime type of obj.
            this.AddRule(new SpeedSelectionRule(property, obj, this.SetupSpeeds, () => this.Config.IsInvalid, null));
        }

        private void AddSolventVolumeRules(params object[] objects)
        {
            foreach (var obj in objects)
            {
                // The four solvent washing volumes go through AddVolumeRule, which bounds each
                // existing one to 0–MaxVolume.
                this.AddVolumeRule(obj, nameof(AS24SolventWashing.VolumeA), nameof(AS24SolventWashing.FillVolumeA), nameof(AS24SolventWashing.VolumeB), nameof(AS24SolventWashing.FillVolumeB));
            }
        }

        /// <summary>
        /// Each listed property that exists must lie between 0 and the syringe capacity. Names a
        /// type lacks are skipped.
        /// </summary>
        protected void AddVolumeRule(object obj, params string[] propertyNames)
        {
            foreach (var pName in propertyNames)
            {
                // A name that the runtime type of obj lacks is skipped, so one call can list
                // properties of several stage types.
                if (obj.GetType().GetProperty(pName) == null)
                {
                    continue;
                }
                // On a 5 syringe, every listed volume must lie between 0 and 5. After a switch to
                // a 500 syringe, the same rule accepts up to 500.
                this.AddMinMaxRule(
                    obj,
                    pName,
                    () => 0,
                    () => this.Config.Syringe.MaxVolume,
                    () => this.Config.IsInvalid);
            }
        }

        /// <summary>
        /// Applies preset speeds for the current syringe size. There is no effect without a
        /// syringe, or when its capacity has no entry in the preset table.
        /// </summary>
        internal void SetupSpeeds(SpeedSelection value)
        {
            var maxVolume = this.Config?.Syringe?.MaxVolume;
            if (maxVolume == null)
            {
                return;
            }
            // The key must equal a table capacity exactly, so only 0.5, 1, 5, 10, 100, 250 and 500
            // change any speed. A MaxVolume of 1.0000001 finds no preset.
            if (!this._syringeSpeedSettings.TryGetValue((double)maxVolume, out var speedSettings))
            {
                return;
            }
            // Each value is capped by the syringe's MaxSpeed when applied. For example, a preset
            // of 6000 with a MaxSpeed of 5000 applies 5000.
            var sinkValue = 0;
            // For example, a 100 syringe with Maximum gives sink 3000, sampling 120 and injection
            // 6000 before capping.
            var samplingValue = 0;
            // sinkValue goes to Speed of both solvent washing stages and of sample washing.
            // samplingValue goes to their SamplingSpeed and to Speed of sampling and the three
            // sandwich stages. injectionValue goes to both injection stages. The AS24 casts throw
            // if those stages are of other types.
            var injectionValue = 0;
            // A selection that matches no case leaves all three values at 0, and every speed is
            // then set to the smaller of MaxSpeed and 0.
            switch (value)
            {
                case SpeedSelection.Maximum:
                    // Picking a fixed preset marks the speeds as preset, so a later switch to
                    // Custom loads the Custom values once.
                    this.presetSpeeds = true;
                    sinkValue = speedSettings.SinkHigh;
                    samplingValue = speedSettings.SamplingHigh;
                    injectionValue = speedSettings.InjectionHigh;
                    break;
                // On a 250 syringe, OnColumn gives sink 1500, sampling 300 and injection 7500.
                case SpeedSelection.OnColumn:
                    this.presetSpeeds = true;
                    sinkValue = speedSettings.OnColumnSink;
                    samplingValue = speedSettings.OnColumnSampling;
                    injectionValue = speedSettings.OnColumnInjection;
                    break;
                // Minimum differs from Maximum mostly in injection speed: on a 10 syringe it gives
                // injection 300 instead of 4000, with sink 4500 and sampling 300 in both.
                case SpeedSelection.Minimum:
                    this.presetSpeeds = true;
                    sinkValue = speedSettings.SinkLow;
                    samplingValue = speedSettings.SamplingLow;
                    injectionValue = speedSettings.InjectionLow;
                    break;
                case SpeedSelection.Custom:
                    // Custom loads its preset values only right after a fixed preset. Choosing
                    // Custom again returns early and leaves the user's own speeds in place.
                    if (this.presetSpeeds)
                    {
                        // On a 100 syringe, Custom gives sink 6000, sampling 3000 and injection
                        // 6000. The flag is cleared right after, so the next Custom choice keeps
                        // whatever the user has typed.
                        sinkValue = speedSettings.SinkCustom;
                        samplingValue = speedSettings.SamplingCustom;
                        injectionValue = speedSettings.InjectionCustom;
                        this.presetSpeeds = false;
                    }
                    else
                    {
                        return;
                    }
                    break;
            }
            ((AS24SolventWashing)this._solventWashingBefore).Speed = ((AS24SampleWashing)this._sampleWashing).Speed =
                ((AS24SolventWashing)this._solventWashingAfter).Speed = Math.Min(this.Config.Syringe.MaxSpeed, sinkValue);
            ((AS24SolventWashing)this._solventWashingBefore).SamplingSpeed =
                ((AS24SolventWashing)this._solventWashingAfter).SamplingSpeed =
                    ((AS24SampleWashing)this._sampleWashing).SamplingSpeed = this._sampling.Speed =
                                                                                 this._samplingSandwich.Speed
                        = this._samplingSandwichWithSolvent.Speed =
                              this._samplingSandwichWithStandart.Speed =
                                  Math.Min(this.Config.Syringe.MaxSpeed, samplingValue);
            // Both injection stages share one injection speed.
            this._injection.Speed = this._injectionBig.Speed = Math.Min(this.Config.Syringe.MaxSpeed, injectionValue);
        }

        /// <summary>
        /// Disabled for every selection except Custom, where the result is ReadOnly.
        /// </summary>
        private ParameterInfoStates SetupInfoState(object obj)
        {
            // The cast throws InvalidCastException if the stored common parameters are not
            // AS24CommonParameters.
            if (((AS24CommonParameters)this._commonParameters).SpeedSelection != SpeedSelection.Custom)
            {
                return ParameterInfoStates.ReadOnly;
            }
            return ParameterInfoStates.ReadOnly;
        }

        /// <summary>
        /// The unboxing cast throws if AS24WashVials is null or not an AS24SolventVials.
        /// MaxSolventWashingVolume, by contrast, accepts a null selection.
        /// </summary>
        private ParameterInfoStates VialAInfoState(object obj)
        {
            // Hidden when only vial A is selected. Rules for the B fields use this state.
            if ((AS24SolventVials)Common.GetValue(obj, "AS24WashVials") == AS24SolventVials.A)
            {
                return ParameterInfoStates.Hidden;
            }
            // Any other selection, including B and A_B, gives ReadOnly.
            return ParameterInfoStates.ReadOnly;
        }

        private ParameterInfoStates VialBInfoState(object obj)
        {
            // Hidden when only vial B is selected. Rules for the A fields use this state.
            if ((AS24SolventVials)Common.GetValue(obj, "AS24WashVials") == AS24SolventVials.B)
            {
                return ParameterInfoStates.Hidden;
            }
            // Any other selection, including A and A_B, gives ReadOnly.
            return ParameterInfoStates.ReadOnly;
        }

        /// <summary>
        /// SaveRelative compares this recorded capacity with the current syringe, so percentages
        /// are saved only after a capacity has been recorded here and only while the syringe still
        /// has that capacity.
        /// </summary>
        private void SaveSyringeVolume()
        {
            // Without a syringe capacity, the last recorded capacity is kept.
            if (this.Config.Syringe?.MaxVolume != null)
            {
                this.CurrentSyringeVolume = this.Config.Syringe.MaxVolume;
            }
        }

        /// <summary>
        /// Percentage of capacity, for example 40 on a 100 syringe gives 40. Returns null without a
        /// syringe.
        /// </summary>
        private double? GetRelativeVolume(double value)
        {
            // MaxVolume is used as a plain double in Math.Min elsewhere, so this null test fails
            // only when Syringe is null. A MaxVolume of 0 makes the double division give Infinity
            // or NaN, not an exception.
            if (this.Config.Syringe?.MaxVolume != null)
            {
                // For example, 2.5 on a 5 syringe gives 50, and 600 on a 500 syringe gives 120.
                return value * 100 / this.Config.Syringe.MaxVolume;
            }
            return null;
        }

        private double? GetAbsoluteVolume(double percents)
        {
            // Only 0–100 % converts. Anything else, or a missing syringe, gives null, and
            // RecalculateVolumes then skips that entry.
            if (percents >= 0 && percents <= 100)
            {
                if (this.Config.Syringe?.MaxVolume != null)
                {
                    // For example, 50 on a 500 syringe gives 250, and 0 gives 0.
                    return percents * this.Config.Syringe.MaxVolume / 100;
                }
            }
            return null;
        }

        /// <summary>
        /// This adds nothing beyond the base implementation.
        /// </summary>
        public override void CheckAllAndCorrect()
        {
            base.CheckAllAndCorrect();
        }
    }
}
