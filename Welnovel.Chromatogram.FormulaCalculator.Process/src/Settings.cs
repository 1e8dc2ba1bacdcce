/*
 * Keeps ten user formula slots, keyed 0 to 9, and persists them as one base64 string under the
 * StoredString setting. The constructor must call Init before Load, because Load only fills slots
 * that already exist. Each slot subscribes to PropertyChanged, so changing a slot's Value
 * serializes and saves every slot again. Load uses SetValue, which raises no event, so restoring
 * saved values does not trigger a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.BaseProcessSettings;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace  Welnovel.Chromatogram.FormulaCalculator.Process
{
    public class Settings: BaseSettings
    {
        private const string StoredString = "StoredString";

        public Settings(string id, PluginData data, Extras settings) : base(id, data, settings)
        {
            Init();
            Load();
        }

        public int CountRepeat
        {
            get
            {
                // An unset value defaults to 1, and the result goes through MakeInRange with
                // bounds 1 and 20.
                return Utils.MakeInRange(Get("CountRepeat", 1), 1, 20);
            }
            set
            {
                Set("CountRepeat", value);
            }
        }

        public string SaveData
        {
            get
            {
                return Get(StoredString, string.Empty);
            }
            set
            {
                Set(StoredString, value);
            }
        }

        public StoredFormula[] Formulas { get; private set; }

        public string[] GetStringFormulas()
        {
            // The size matches the ten slots Init creates, so keys 0–9 map directly to array
            // positions.
            var charts = new string[10];
            foreach (var stFormula in Formulas)
            {
                charts[stFormula.Key] = stFormula.Value;
            }
            return charts;
        }

        private void Init()
        {
            var list = new List<StoredFormula>();
            Model.Chromatogram chrom = null;
            // With no data or no package, every slot keeps a null chromatogram.
            if (PluginData != null && PluginData.Package != null)
            {
                chrom = PluginData.Package.Chromatogram;
            }

            for (var i = 0; i < 10; i++)
            {
                var st = new StoredFormula { Key = i };
                st.SetChromatogram(chrom);
                st.PropertyChanged += SvPropertyChanged;
                list.Add(st);
            }
            Formulas = list.ToArray();
        }

        private void SvPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Save();
        }

        public void Load()
        {
            try
            {
                // Any deserialization failure, including an empty stored string, is swallowed by
                // the catch below, leaving the slots unchanged.
                var stored = Serializer.DeserializeFromBase64String<StoredFormula[]>(SaveData);
                for (int i = 0; i < stored.Length; i++)
                {
                    var st = stored[i];
                    // Stored entries are matched by Key, so an entry whose key is not among the
                    // ten slots is ignored.
                    var f = Formulas.FirstOrDefault(a => a.Key == st.Key);
                    if (f != null)
                    {
                        f.SetValue(st.Value);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Save()
        {
            // Writing SaveData stores the whole array through Set, replacing the previous string.
            SaveData = Serializer.SerializeToBase64String(Formulas);
        }
    }
}
