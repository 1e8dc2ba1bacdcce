/*
 * Models one sampler method: a random Id, a display name and an observable list of typed
 * parameters filled with a fixed default set. A change handler keeps Ids unique by folding a newly
 * added parameter's value into the existing entry with the same Id and removing the newcomer. The
 * string indexer finds a parameter by Id, and the static Types property lists the runtime types of
 * the default parameters.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.MelsaNia.Model;
using ZensaTia.Peripheral.Properties;

namespace ZensaTia.Peripheral
{
    public class SamplerMode : NotifyPropertyChanged
    {
        public const string IdPropertyName = "Id";
        /// <summary>
        /// Each new mode gets a fresh Guid written as 32 hex digits without hyphens.
        /// </summary>
        private string _id = Guid.NewGuid().ToString("N");
        public const string NamePropertyName = "Name";
        private string _name = Resources.SamplerMode__NewMethod;
        public const string ItemsPropertyName = "Items";
        /// <summary>
        /// Only this initial collection gets the merging handler; a collection assigned through
        /// Items is not subscribed.
        /// </summary>
        private ObservableCollection<ModeParameterBase> _items = new ObservableCollection<ModeParameterBase>();
      
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, IdPropertyName); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, NamePropertyName); }
        }

        public ObservableCollection<ModeParameterBase> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value, ItemsPropertyName); }
        }

        public SamplerMode()
        {
            // The 26 defaults start at default(T) and are added before the handler is attached, so
            // they are not checked against each other.
            Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_SolA_Prev_Wash, Id = "SolAPrevWash"});
            Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_SolA_Post_Wash, Id = "SolAPostWash"});
            Items.Add(new ModeParameter<double> {Name = Resources.SamplerMode_SamplerMode_SolA_Wash_Volume, Id = "SolAWashVolume"});

            Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_SolB_Prev_Wash, Id = "SolBPrevWash"});
            Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_SolB_Post_Wash, Id = "SolBPostWash"});
            Items.Add(new ModeParameter<double> {Name = Resources.SamplerMode_SamplerMode_SolB_Wash_Volume, Id = "SolBWashVolume"});

            Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_Sample_Wash, Id = "SampleWash"});
            Items.Add(new ModeParameter<double> {Name = Resources.SamplerMode_SamplerMode_Sample_Wash_Volume, Id = "SampleWashVolume"});
            Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_Sample_Pumps, Id = "SamplePumps"});
            Items.Add(new ModeParameter<double> {Name = Resources.SamplerMode_SamplerMode_Pump_Volume, Id = "PumpVolume"});
            Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_Viscosity_Delay, Id = "ViscosityDelay"});
            Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_Pre_Dwell_Time, Id = "PreDwellTime"});
            Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_Post_Dwell_Time, Id = "PostDwellTime"});
            Items.Add(new ModeParameter<InjectionMode> {Name = Resources.SamplerMode_SamplerMode_Injection_Mode, Id = "InjectionMode"});
            Items.Add(new ModeParameter<Speed> {Name = Resources.SamplerMode_SamplerMode_Infix_Speed, Id = "InfixSpeed"});
            Items.Add(new ModeParameter<Speed> {Name = Resources.SamplerMode_SamplerMode_Sample_Speed, Id = "SampleSpeed"});
            Items.Add(new ModeParameter<Speed> {Name = Resources.SamplerMode_SamplerMode_Injection_Speed, Id = "InjectionSpeed"});

            Items.Add(new ModeParameter<double> {Name = Resources.SamplerMode_SamplerMode_L2_Volume, Id = "L2Volume"});
            Items.Add(new ModeParameter<double> {Name = Resources.SamplerMode_SamplerMode_L3_Volume, Id = "L3Volume"});
            Items.Add(new ModeParameter<double> {Name = Resources.SamplerMode_SamplerMode_Push_Rod_Air_Volume, Id = "PushRodAirVolume"});
            Items.Add(new ModeParameter<double> { Name = Resources.SamplerMode_SamplerMode_AirVolume1, Id = "AirVolume1"});
            Items.Add(new ModeParameter<double> { Name = Resources.SamplerMode_SamplerMode_AirVolume2, Id = "AirVolume2"});
            Items.Add(new ModeParameter<double> { Name = Resources.SamplerMode_SamplerMode_AirVolume3, Id = "AirVolume3"});
			Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_Stir_Time, Id = "StirTime"});
			Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_Heat_Temperature, Id = "HeatTemperature"});
            Items.Add(new ModeParameter<int> {Name = Resources.SamplerMode_SamplerMode_Heat_Time, Id = "HeatTime"});

            Items.CollectionChanged += ItemsColelctionChanged;
        }

        /// <summary>
        /// Returns the first parameter with that Id, or null when none matches.
        /// </summary>
        public ModeParameterBase this[string key]
        {
            get
            {
                return Items.FirstOrDefault(i => i.Id == key);
            }
        }

        void ItemsColelctionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null)
                return;

            // Adding a ModeParameter<int> with Id StirTime and Value 30 removes the added item and
            // sets the existing StirTime to 30, keeping that item's type and position.
            foreach (var p in e.NewItems.OfType<ModeParameterBase>())
            {
                // The lookup skips the new item itself and finds the existing entry with that Id.
                var o = Items.FirstOrDefault(i => i.Id == p.Id && !ReferenceEquals(i, p));
                if (o != null)
                {
                    Items.Remove(p);
                    o.SetValue(p.GetValue<object>(null));
                }
            }
        }

        private static Type[] _types;

        public static Type[] Types
        {
            // Built once on first access from a throwaway SamplerMode and cached. It has one entry
            // per default parameter, so types repeat; ModeParameter<int> appears many times.
            get { return _types ?? (_types = new SamplerMode().Items.Select(i => i.GetType()).ToArray()); }
        }
    }
}
