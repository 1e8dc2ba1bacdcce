/*
 * Holds the components of a reference and the rules for naming them. Component keeps a list of
 * names indexed by culture: slot 0 serves any culture name containing "ru", and slot 1 serves
 * every other culture. It also holds scalar properties, temperature tables built from the row
 * types in ComponentData.cs, and free-form Extras, and it reports name problems through SetError
 * from its DataErrorInfo base. Components is the observable list of them; it resolves a name to
 * its component and treats two names as synonyms when their ToSynonym forms match or when the
 * component found for the first lists the second. ComponentNamesEqualityComparer turns that rule
 * into an IEqualityComparer<string> bound to one Components instance.
 */
namespace Welnovel.Reference
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Xml.Serialization;
    using Helpers;
    using Properties;

    #region class Component

    /// <summary>
    /// Every collection property and Image turn a null assignment into an empty instance, and the
    /// constructor assigns null to each, so none of them is null after construction.
    /// </summary>
    [Serializable]
    public class Component : DataErrorInfo
    {
        #region property Name

        /// <summary>
        /// Left out of XML because it is only a view of one slot of Names, which is serialized
        /// instead.
        /// </summary>
        [XmlIgnore]
        public string? Name
        {
            get
            {
                // Example: under culture "en-US" the index is 1, so with Names = ["A"] the count 1
                // is not greater than 1 and Name is null, even though the component has a name.
                var index = GetNameIndex();
                return Names.Count > index ? Names[index] : null;
            }
            set
            {
                var index = GetNameIndex();
                // When the slot for the culture does not exist yet, empty slots are added before it
                // and the value is appended, so it lands in the slot for the culture.
                if (Names.Count > index)
                    Names[index] = value;
                else
                {
                    // Worked case: under "en-US" with Names empty, the loop adds one empty string
                    // and the value then goes to slot 1, giving ["", value]; each Add also fires
                    // the Names change handler.
                    while (Names.Count < index)
                        Names.Add(string.Empty);
                    Names.Add(value!);
                }
                // Both names are raised because writing through Name also changes the Names list.
                RaisePropertyChanged(NameProp, NamesProp);
                // Reads Name back rather than using value, so the check sees what the current
                // culture slot now holds; a null or empty result flags Name with Error_EmptyName.
                SetError(string.IsNullOrEmpty(Name), NameProp, Resources.Error_EmptyName);
            }
        }

        /// <summary>
        /// Returns 0 when the current thread's culture name contains "ru" in any case, as in
        /// "ru-RU", and 1 otherwise, including the invariant culture, whose name is empty.
        /// </summary>
        private int GetNameIndex() =>
            Thread.CurrentThread.CurrentCulture.Name.IndexOf("ru", StringComparison.InvariantCultureIgnoreCase) >= 0 ? 0 : 1;

        #endregion

        #region property Names

        /// <summary>
        /// Property-name strings passed to SetProperty, RaisePropertyChanged and SetError; they
        /// equal the property names, so notifications and errors are reported under those names.
        /// </summary>
        internal const string NameProp = "Name";
        internal const string NamesProp = "Names";

        /// <summary>
        /// Serialized as a list of elements named Name in slot order, so slot 0 keeps the "ru" name
        /// after a round trip.
        /// </summary>
        [XmlArrayItem("Name")]
#pragma warning disable 8618
        public ObservableCollection<string> Names
#pragma warning restore 8618
        {
            get => _names;
            set
            {
                // Null becomes a new empty list, and both Names and Name are announced because the
                // culture slot may now hold a different string.
                SetProperty(ref _names, value ?? new ObservableCollection<string>(), NamesProp, NameProp);
                // The handler is attached to whatever list _names holds after the assignment. As a
                // result, edits made directly on the list, and not only through Name, refresh Name
                // and re-run the duplicate check.
                _names.CollectionChanged += (sender, args) =>
                {
                    RaisePropertyChanged(NameProp);
                    // The first argument tells SetError whether the Names error applies, and the
                    // joined duplicate names are passed as its message argument.
                    var duplicates = Names.Duplicates().ToSeparated();
                    SetError(duplicates.Length > 0, NamesProp, Resources.Error_Duplicates, duplicates);
                };
            }
        }

        /// <summary>
        /// Holds null only until the constructor runs the Names setter.
        /// </summary>
        private ObservableCollection<string> _names = null!;

        #endregion

        #region property Formula

        internal const string FormulaProp = "Formula";

#pragma warning disable 8618
        public string Formula
#pragma warning restore 8618
        {
            get => _formula;
            set => SetProperty(ref _formula, value, FormulaProp);
        }

        private string _formula = null!;

        #endregion

        internal const string ImageProp = "Image";

#pragma warning disable 8618
        public byte[] Image
#pragma warning restore 8618
        {
            get => _image;
            // A null image is stored as an empty array, so readers can take Length without a null
            // check.
            set => SetProperty(ref _image, value ?? new byte[0], ImageProp);
        }

        private byte[] _image = null!;

        #region property MolarMass

        internal const string MolarMassProp = "MolarMass";

        /// <summary>
        /// These scalar setters apply no range check or validation, and null is accepted and stored
        /// as is.
        /// </summary>
        public double? MolarMass
        {
            get => _molarMass;
            set => SetProperty(ref _molarMass, value, MolarMassProp);
        }

        private double? _molarMass;

        #endregion

        #region property CarbonAtomsNumber

        internal const string CarbonAtomsNumberProp = "CarbonAtomsNumber";

        public int? CarbonAtomsNumber
        {
            get => _carbonAtomsNumber;
            set => SetProperty(ref _carbonAtomsNumber, value, CarbonAtomsNumberProp);
        }

        private int? _carbonAtomsNumber;

        #endregion

        #region property BoilingTemperature

        internal const string BoilingTemperatureProp = "BoilingTemperature";

        public double? BoilingTemperature
        {
            get => _boilingTemperature;
            set => SetProperty(ref _boilingTemperature, value, BoilingTemperatureProp);
        }

        private double? _boilingTemperature;

        #endregion

        #region property OctaneNumber

        internal const string OctaneNumberProp = "OctaneNumber";

        public double? OctaneNumber
        {
            get => _octaneNumber;
            set => SetProperty(ref _octaneNumber, value, OctaneNumberProp);
        }

        private double? _octaneNumber;

        #endregion

        #region property OctaneNumberMotor

        internal const string OctaneNumberMotorProp = "OctaneNumberMotor";

        public double? OctaneNumberMotor
        {
            get => _octaneNumberMotor;
            set => SetProperty(ref _octaneNumberMotor, value, OctaneNumberMotorProp);
        }

        private double? _octaneNumberMotor;

        #endregion

        #region property VapourPressure

        internal const string VapourPressureProp = "VapourPressure";

        public double? VapourPressure
        {
            get => _vapourPressure;
            set => SetProperty(ref _vapourPressure, value, VapourPressureProp);
        }

        private double? _vapourPressure;

        #endregion

        #region property CriticalTemperature

        internal const string CriticalTemperatureProp = "CriticalTemperature";

        public double? CriticalTemperature
        {
            get => _criticalTemperature;
            set => SetProperty(ref _criticalTemperature, value, CriticalTemperatureProp);
        }

        private double? _criticalTemperature;

        #endregion

        #region property CriticalPressure

        internal const string CriticalPressureProp = "CriticalPressure";

        public double? CriticalPressure
        {
            get => _criticalPressure;
            set => SetProperty(ref _criticalPressure, value, CriticalPressureProp);
        }

        private double? _criticalPressure;

        #endregion

        #region property AcentricityFactor

        internal const string AcentricityFactorProp = "AcentricityFactor";

        public double? AcentricityFactor
        {
            get => _acentricityFactor;
            set => SetProperty(ref _acentricityFactor, value, AcentricityFactorProp);
        }

        private double? _acentricityFactor;

        #endregion

        internal const string Temperatures2CompressFactorsProp = "Temperatures2CompressFactors";

#pragma warning disable 8618
        public ObservableCollection<Temperature2CompressFactor> Temperatures2CompressFactors
#pragma warning restore 8618
        {
            get => _temperatures2CompressFactors;
            // Every table property follows this pattern: a null assignment stores a new empty
            // list, so the tables can be iterated straight after construction.
            set => SetProperty(ref _temperatures2CompressFactors, value ?? new ObservableCollection<Temperature2CompressFactor>(), Temperatures2CompressFactorsProp);
        }

        private ObservableCollection<Temperature2CompressFactor> _temperatures2CompressFactors = null!;

        internal const string Temperatures2SumFactorsProp = "Temperatures2SumFactors";

#pragma warning disable 8618
        public ObservableCollection<Temperature2SumFactor> Temperatures2SumFactors
#pragma warning restore 8618
        {
            get => _temperatures2SumFactors;
            set => SetProperty(ref _temperatures2SumFactors, value ?? new ObservableCollection<Temperature2SumFactor>(), Temperatures2SumFactorsProp);
        }

        private ObservableCollection<Temperature2SumFactor> _temperatures2SumFactors = null!;

        internal const string Temperatures2HighCombustionHeatsProp = "Temperatures2HighCombustionHeats";

#pragma warning disable 8618
        /// <summary>
        /// Shares the Temperature2CombustionHeat row type with Temperatures2LowCombustionHeats;
        /// only the property tells high values from low ones.
        /// </summary>
        public ObservableCollection<Temperature2CombustionHeat> Temperatures2HighCombustionHeats
#pragma warning restore 8618
        {
            get => _temperatures2HighCombustionHeats;
            set => SetProperty(ref _temperatures2HighCombustionHeats, value ?? new ObservableCollection<Temperature2CombustionHeat>(), Temperatures2HighCombustionHeatsProp);
        }

        private ObservableCollection<Temperature2CombustionHeat> _temperatures2HighCombustionHeats = null!;

        internal const string Temperatures2LowCombustionHeatsProp = "Temperatures2LowCombustionHeats";

#pragma warning disable 8618
        public ObservableCollection<Temperature2CombustionHeat> Temperatures2LowCombustionHeats
#pragma warning restore 8618
        {
            get => _temperatures2LowCombustionHeats;
            set => SetProperty(ref _temperatures2LowCombustionHeats, value ?? new ObservableCollection<Temperature2CombustionHeat>(), Temperatures2LowCombustionHeatsProp);
        }

        private ObservableCollection<Temperature2CombustionHeat> _temperatures2LowCombustionHeats = null!;

        internal const string Temperatures2AbsoluteDensitiesProp = "Temperatures2AbsoluteDensities";

#pragma warning disable 8618
        public ObservableCollection<Temperature2AbsoluteDensity> Temperatures2AbsoluteDensities
#pragma warning restore 8618
        {
            get => _temperatures2AbsoluteDensities;
            set => SetProperty(ref _temperatures2AbsoluteDensities, value ?? new ObservableCollection<Temperature2AbsoluteDensity>(), Temperatures2AbsoluteDensitiesProp);
        }

        private ObservableCollection<Temperature2AbsoluteDensity> _temperatures2AbsoluteDensities = null!;

        internal const string Temperatures2Pressures2FugacitiesProp = "Temperatures2Pressures2Fugacities";

#pragma warning disable 8618
        public ObservableCollection<Temperature2Pressure2Fugacity> Temperatures2Pressures2Fugacities
#pragma warning restore 8618
        {
            get => _temperatures2Pressures2Fugacities;
            set => SetProperty(ref _temperatures2Pressures2Fugacities, value ?? new ObservableCollection<Temperature2Pressure2Fugacity>(), Temperatures2Pressures2FugacitiesProp);
        }

        private ObservableCollection<Temperature2Pressure2Fugacity> _temperatures2Pressures2Fugacities = null!;

        internal const string Temperatures2PressuresProp = "Temperatures2Pressures";

#pragma warning disable 8618
        public ObservableCollection<Temperature2Pressure> Temperatures2Pressures
#pragma warning restore 8618
        {
            get => _temperatures2Pressures;
            set => SetProperty(ref _temperatures2Pressures, value ?? new ObservableCollection<Temperature2Pressure>(), Temperatures2PressuresProp);
        }

        private ObservableCollection<Temperature2Pressure> _temperatures2Pressures = null!;

        internal const string ExtrasProp = "Extras";

#pragma warning disable 8618
        public Extras Extras
#pragma warning restore 8618
        {
            get => _extras;
            // Extras gets the same null-to-empty treatment, so its name indexer can be used right
            // after construction.
            set => SetProperty(ref _extras, value ?? new Extras(), ExtrasProp);
        }

        private Extras _extras = null!;

        /// <summary>
        /// Assigning null runs each setter, which swaps in an empty instance. For Names this is
        /// also what attaches the CollectionChanged handler; without it Names would stay null and
        /// no name checks would run.
        /// </summary>
        public Component()
        {
            Names = null!;
            Image = null!;
            Temperatures2CompressFactors = null!;
            Temperatures2SumFactors = null!;
            Temperatures2HighCombustionHeats = null!;
            Temperatures2LowCombustionHeats = null!;
            Temperatures2AbsoluteDensities = null!;
            Temperatures2Pressures2Fugacities = null!;
            Temperatures2Pressures = null!;
            Extras = null!;
        }
    }

    #endregion

    #region class Components

    /// <summary>
    /// Serialized under the XML type name Components. Name lookups scan the list in order, so when
    /// two components share a name the earlier one wins.
    /// </summary>
    [Serializable]
    [XmlType("Components")]
    public class Components : ObservableCollection<Component>
    {
        #region property ComponentNames

        /// <summary>
        /// Flattens every name slot of every component in list order, keeping repeats and any empty
        /// padding strings that the Name setter inserted.
        /// </summary>
        public IEnumerable<string> ComponentNames => this.SelectMany(c => c.Names);

        #endregion

        #region property ExtraNames

        /// <summary>
        /// Distinct Extra names across all components, so a name used by several components appears
        /// once.
        /// </summary>
        public IEnumerable<string> ExtraNames => this.SelectMany(c => c.Extras, (c, e) => e.Name).Distinct();

        #endregion

        #region indexer

        /// <summary>
        /// Null, empty or whitespace-only names return null without a scan; otherwise returns the
        /// first component whose Names contains the name, as tested by IsContains.
        /// </summary>
        public Component? this[string name] => string.IsNullOrWhiteSpace(name) ? null : this.FirstOrDefault(c => c.Names.IsContains(name));

        #endregion

        #region method IsSynonyms

        /// <summary>
        /// Runs two checks in order. The first, equal ToSynonym forms, can succeed even for names
        /// that no component knows. The second checks whether name2 is among the names of the
        /// component found for name1, so it depends on name1 being a known name.
        /// </summary>
        public bool IsSynonyms(string name1, string name2)
        {
            if (name1.ToSynonym() == name2.ToSynonym())
                return true;

            var component = this[name1];
            return component != null && component.Names.IsContains(name2);
        }

        #endregion

        #region method Duplicates

        /// <summary>
        /// Returns plain duplicates whenever names has any. Only when there are none does it look
        /// for distinct strings that resolve to one component. Example: with a component named
        /// ["A", "B"], the input ["A", "B", "C"] has no plain duplicates, A and B group under that
        /// component, and the result is A and B.
        /// </summary>
        public IEnumerable<string> Duplicates(IEnumerable<string> names)
        {
            // Materialized into an array so its Length can be tested without enumerating the
            // duplicate search twice.
            var valueEnumerable = names.Duplicates().ToArray();

            // Names that resolve to no component share the null key, and that group is skipped.
            return valueEnumerable.Length > 0 ? valueEnumerable :
                names.GroupBy(s => this[s]).Where(g => g.Key != null && g.Skip(1).Any()).SelectMany(g => g).Distinct();
        }

        #endregion

        #region property ComponentNamesEqualityComparer
        /// <summary>
        /// Not serialized; the constructor recreates it and binds it to this instance.
        /// </summary>
        [NonSerialized]
        private readonly IEqualityComparer<string> _componentNamesEqualityComparer;

        /// <summary>
        /// Compares names by this collection's synonym rule as it stands at the moment of each
        /// call. Keys held in a set or dictionary built with it should therefore not be renamed or
        /// removed from the components while stored.
        /// </summary>
        public IEqualityComparer<string> ComponentNamesEqualityComparer => _componentNamesEqualityComparer;

        #endregion

        #region method RaisePropertyChanged
        /// <summary>
        /// Exposes the protected OnPropertyChanged so outside code can announce changes to computed
        /// properties such as ComponentNames and ExtraNames, which the list never raises itself.
        /// </summary>
        public void RaisePropertyChanged(string property) =>
            OnPropertyChanged(new PropertyChangedEventArgs(property));

        #endregion

        /// <summary>
        /// Creates the comparer with a back-reference to this list, so it reads the live contents.
        /// </summary>
        public Components() =>
            _componentNamesEqualityComparer = new ComponentNamesEqualityComparer(this);
    }

    #endregion

    #region class ComponentNamesEqualityComparer

    [Serializable]
    internal class ComponentNamesEqualityComparer : IEqualityComparer<string>
    {
        private readonly Components _components;

        #region method Equals
        /// <summary>
        /// Two names are equal when Components.IsSynonyms(s1, s2) returns true.
        /// </summary>
        bool IEqualityComparer<string>.Equals(string s1, string s2) => _components.IsSynonyms(s1, s2);

        #endregion

        #region method GetHashCode
        /// <summary>
        /// A known name hashes by the component's culture-selected Name, or its first name when that
        /// slot is missing, so all synonyms of that component share one hash. An unknown name hashes
        /// by its synonym form, which matches the first test in IsSynonyms.
        /// </summary>
        int IEqualityComparer<string>.GetHashCode(string s) => (_components[s] is Component component
            ? component.Name ?? component.Names.FirstOrDefault() ?? string.Empty : s.ToSynonym()).GetHashCode();

        #endregion

        /// <summary>
        /// Keeps the list itself rather than a copy, so later additions and removals affect
        /// comparisons.
        /// </summary>
        public ComponentNamesEqualityComparer(Components components) => _components = components;
    }

    #endregion
}
