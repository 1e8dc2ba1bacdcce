/*
 * Holds persisted library-search settings and raises OnPropertyChanged on every change. Init fills
 * Path from NISTPaths.Root when the stored path is missing. Setting Path clears IsInitialized, and
 * CombineData sets it again once a fresh library list has been merged with the stored check marks.
 * Register wires each setting and the four Restriction values into a UniversalStorage under keys
 * prefixed with the caller's id, storing the library list as a Base64 string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.NIST.Classes
{
    public class NistLibrarySettings : BasePropertyChanged, IRegisterable
    {
        private List<NISTLibrary> _libraries = new List<NISTLibrary>();
        private NISTSearchType _searchType = NISTSearchType.Identity;
        private bool _isInitialized;

        public const String PathStr = "Path";
        private string _path;
        private NISTPresearchType _presearchType;
        private int _presearchMass;
        private bool _useRi;
        private readonly Restriction<double> _match = new Restriction<double>();
        private readonly Restriction<double> _rMatch = new Restriction<double>();
        private readonly Restriction<double> _probability = new Restriction<double>();
        private readonly Restriction<int> _countMatches = new Restriction<int>();

        /// <summary>
        /// A stored path that still exists is kept; otherwise Root is used, which may be empty.
        /// Exceptions are logged and leave the path as it was.
        /// </summary>
        public static void Init(NistLibrarySettings nistLibrarySettings)
        {
            try
            {
                if (!String.IsNullOrEmpty(nistLibrarySettings.Path) && Directory.Exists(nistLibrarySettings.Path))
                    return;

                nistLibrarySettings.Path = NISTPaths.Root;
            }
            catch (Exception ex)
            {
                StaticLog.Log(ex, false);
            }
        }

        [Browsable(false)]
        public bool IsInitialized
        {
            get { return _isInitialized; }
            private set
            {
                _isInitialized = value;
                OnPropertyChanged("IsInitialized");
            }
        }

        public String Path
        {
            get { return _path; }
            set
            {
                _path = value;
                // Any assignment, even of the same path, marks the library list as stale until
                // CombineData runs.
                IsInitialized = false;
                OnPropertyChanged(PathStr);
            }
        }

        public List<NISTLibrary> Libraries
        {
            get { return _libraries; }
            set
            {
                _libraries = value;
                OnPropertyChanged("Libraries");
            }
        }

        public NISTSearchType SearchType
        {
            get { return _searchType; }
            set
            {
                _searchType = value;
                OnPropertyChanged("SearchType");
            }
        }

        public NISTPresearchType PresearchType
        {
            get { return _presearchType; }
            set
            {
                _presearchType = value;
                OnPropertyChanged("PresearchType");
            }
        }

        public int PresearchMass
        {
            get { return _presearchMass; }
            set
            {
                _presearchMass = value;
                OnPropertyChanged("PresearchMass");
            }
        }

        public bool UseRI
        {
            get { return _useRi; }
            set
            {
                _useRi = value;
                OnPropertyChanged("UseRI");
            }
        }

        [Browsable(false)]
        public bool HavePresearch
        {
            // Off and MolecularMass both report no presearch.
            get { return PresearchType == NISTPresearchType.Fast || PresearchType == NISTPresearchType.Default; }
        }

        public Restriction<Double> Match
        {
            get { return _match; }
        }

        public Restriction<Double> RMatch
        {
            get { return _rMatch; }
        }

        public Restriction<Double> Probability
        {
            get { return _probability; }
        }

        public Restriction<Int32> CountMatches
        {
            get { return _countMatches; }
        }

        public void Register(UniversalStorage storage, String id)
        {
            // Keys are the id plus the property name, so id "Nist" gives "NistPath". The setters
            // cast the stored object back, so stored values must keep their types.
            storage.Register(id + PathStr, () => Path, a => Path = a as String, null);
            storage.Register(id + "Libraries", () => Libraries.SerializeToBase64String(), SetLibraries, null);
            storage.Register(id + "SearchType", () => SearchType, a => SearchType = (NISTSearchType)a, null);
            storage.Register(id + "PresearchType", () => PresearchType, a => PresearchType = (NISTPresearchType)a, null);
            storage.Register(id + "PresearchMass", () => PresearchMass, a => PresearchMass = (Int32)a, null);
            storage.Register(id + "UseRI", () => UseRI, a => UseRI = (Boolean)a, null);
            Match.Register(storage, id + "Match");
            RMatch.Register(storage, id + "RMatch");
            Probability.Register(storage, id + "Probability");
            CountMatches.Register(storage, id + "CountMatches");
        }

        /// <summary>
        /// Null, empty or undeserializable input yields an empty list rather than an exception.
        /// </summary>
        void SetLibraries(object val)
        {
            try
            {
                var str = val as String;
                Libraries = String.IsNullOrEmpty(str) ? new List<NISTLibrary>() : Serializer.DeserializeFromBase64String<List<NISTLibrary>>(str);
            }
            catch (Exception)
            {
                Libraries = new List<NISTLibrary>();
            }
        }

        public void CombineData(List<NISTLibrary> result)
        {
            // The sort key puts MAIN_LIB first (-2), then REP_LIB (-1), then the others by flag
            // value, so [USER a, MAIN m, REP r] becomes [m, r, a]. Reassigning result leaves the
            // caller's list order unchanged.
            result = result.OrderBy(a =>
            {
                switch (a.Type)
                {
                    case NISTLibraryType.MAIN_LIB:
                        return -2;
                    case NISTLibraryType.REP_LIB:
                        return -1;
                    default:
                        return (int)a.Type;
                }
            }).ToList();

            var haveChecked = false;
            foreach (var nistLibrary in result)
            {
                // Check marks carry over by name; a library absent from the old list keeps its own
                // IsChecked, which does not count toward haveChecked.
                var oldLib = Libraries.FirstOrDefault(a => a.Name == nistLibrary.Name);
                if (oldLib != null)
                {
                    nistLibrary.IsChecked = oldLib.IsChecked;
                    haveChecked |= oldLib.IsChecked;
                }
            }

            // When no carried-over mark is set, every MAIN_LIB is checked, and failing that the
            // first library is, so a non-empty list always ends with a check.
            if (!haveChecked)
                foreach (var nistLibrary in result)
                    if (nistLibrary.Type == NISTLibraryType.MAIN_LIB)
                    {
                        nistLibrary.IsChecked = true;
                        haveChecked = true;
                    }

            if (!haveChecked && result.Any())
                result.First().IsChecked = true;

            // IsInitialized is raised before Libraries changes, so listeners of IsInitialized
            // still see the old list.
            IsInitialized = true;
            Libraries = result;
        }
    }

    /// <summary>
    /// Pairs an on/off flag with a value; each raises its own change notice and is stored under
    /// id+"IsOn" and id+"Value".
    /// </summary>
    public class Restriction<T> : BasePropertyChanged, IRegisterable
    {
        private bool _isOn;
        private T _value;

        public bool IsOn
        {
            get { return _isOn; }
            set
            {
                _isOn = value;
                OnPropertyChanged("IsOn");
            }
        }

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public void Register(UniversalStorage storage, String id)
        {
            storage.Register(id + "IsOn", () => IsOn, a => IsOn = (Boolean)a, null);
            // (T)a unboxes, so the stored object must be exactly T; a boxed int fails for
            // Restriction<double>.
            storage.Register(id + "Value", () => Value, a => Value = (T)a, null);
        }
    }
}
