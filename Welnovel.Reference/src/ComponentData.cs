/*
 * Defines the row types that Component in Components.cs keeps in its temperature tables, plus
 * free-form extra attributes. Each row class pairs a Temperature with one measured value, and some
 * add a Pressure or an Uncertainty. Every setter goes through SetProperty from the
 * NotifyPropertyChanged base. Extra is a name/value pair of strings. Extras is an observable list
 * of them, read and written by name: a non-empty write creates a missing entry, and a null or
 * empty write removes the entry.
 */
namespace Welnovel.Reference
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using Helpers;

    #region Component data (properties)

    /// <summary>
    /// Row of Component.Temperatures2CompressFactors: the compress factor at one temperature, with
    /// its uncertainty.
    /// </summary>
    [Serializable]
    public class Temperature2CompressFactor : NotifyPropertyChanged
    {
        #region property Temperature

        private double _temperature;

        public double Temperature
        {
            get => _temperature;
            set => SetProperty(ref _temperature, value);
        }

        #endregion

        #region property CompressFactor

        private double _compressFactor;

        public double CompressFactor
        {
            get => _compressFactor;
            set => SetProperty(ref _compressFactor, value);
        }

        #endregion

        #region property Uncertainty

        private double _uncertainty;

        public double Uncertainty
        {
            get => _uncertainty;
            set => SetProperty(ref _uncertainty, value);
        }

        #endregion
    }

    #endregion

    #region Component data (properties)

    /// <summary>
    /// Row of Component.Temperatures2SumFactors, laid out like Temperature2CompressFactor: one sum
    /// factor at one temperature plus its uncertainty.
    /// </summary>
    [Serializable]
    public class Temperature2SumFactor : NotifyPropertyChanged
    {
        #region property Temperature

        private double _temperature;

        public double Temperature
        {
            get => _temperature;
            set => SetProperty(ref _temperature, value);
        }

        #endregion

        #region property SumFactor

        private double _sumFactor;

        public double SumFactor
        {
            get => _sumFactor;
            set => SetProperty(ref _sumFactor, value);
        }

        #endregion

        #region property Uncertainty

        private double _uncertainty;

        public double Uncertainty
        {
            get => _uncertainty;
            set => SetProperty(ref _uncertainty, value);
        }

        #endregion
    }

    #endregion

    #region Component data (properties)

    /// <summary>
    /// Used by both Component.Temperatures2HighCombustionHeats and Temperatures2LowCombustionHeats;
    /// which heat a row holds depends only on the list it sits in.
    /// </summary>
    [Serializable]
    public class Temperature2CombustionHeat : NotifyPropertyChanged
    {
        #region property Temperature

        private double _temperature;

        public double Temperature
        {
            get => _temperature;
            set => SetProperty(ref _temperature, value);
        }

        #endregion

        #region property CombustionHeat

        private double _combustionHeat;

        public double CombustionHeat
        {
            get => _combustionHeat;
            set => SetProperty(ref _combustionHeat, value);
        }

        #endregion

        #region property Uncertainty

        private double _uncertainty;

        public double Uncertainty
        {
            get => _uncertainty;
            set => SetProperty(ref _uncertainty, value);
        }

        #endregion
    }

    #endregion

    #region Component data (properties)

    /// <summary>
    /// Row of Component.Temperatures2AbsoluteDensities; unlike the rows above it has no
    /// Uncertainty.
    /// </summary>
    [Serializable]
    public class Temperature2AbsoluteDensity : NotifyPropertyChanged
    {
        #region property Temperature

        private double _temperature;

        public double Temperature
        {
            get => _temperature;
            set => SetProperty(ref _temperature, value);
        }

        #endregion

        #region property AbsoluteDensity

        private double _absoluteDensity;

        public double AbsoluteDensity
        {
            get => _absoluteDensity;
            set => SetProperty(ref _absoluteDensity, value);
        }

        #endregion
    }

    #endregion

    #region Component data (properties)

    /// <summary>
    /// Row of Component.Temperatures2Pressures2Fugacities: one fugacity at a given temperature and
    /// pressure.
    /// </summary>
    [Serializable]
    public class Temperature2Pressure2Fugacity : NotifyPropertyChanged
    {
        #region property Temperature

        private double _temperature;

        public double Temperature
        {
            get => _temperature;
            set => SetProperty(ref _temperature, value);
        }

        #endregion

        #region property Pressure

        private double _pressure;

        public double Pressure
        {
            get => _pressure;
            set => SetProperty(ref _pressure, value);
        }

        #endregion

        #region property Fugacity

        private double _fugacity;

        public double Fugacity
        {
            get => _fugacity;
            set => SetProperty(ref _fugacity, value);
        }

        #endregion
    }

    #endregion

    #region Component data (properties)

    /// <summary>
    /// Row of Component.Temperatures2Pressures: a single pressure at a temperature, with no third
    /// value.
    /// </summary>
    [Serializable]
    public class Temperature2Pressure : NotifyPropertyChanged
    {
        #region property Temperature

        private double _temperature;

        public double Temperature
        {
            get => _temperature;
            set => SetProperty(ref _temperature, value);
        }

        #endregion

        #region property Pressure

        private double _pressure;

        public double Pressure
        {
            get => _pressure;
            set => SetProperty(ref _pressure, value);
        }

        #endregion
    }

    #endregion

    #region Extra data (properties)

    /// <summary>
    /// One free-form attribute of a component, with both parts stored as strings;
    /// Components.ExtraNames gathers the distinct Name values across all components.
    /// </summary>
    [Serializable]
    public class Extra : NotifyPropertyChanged
    {
        #region property Name

#pragma warning disable 8618
        private string _name;
#pragma warning restore 8618

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        #endregion

        #region property Value

#pragma warning disable 8618
        private string _value;
#pragma warning restore 8618

        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        #endregion
    }

    /// <summary>
    /// Lookups by name reach only the first item whose Name matches.
    /// </summary>
    [Serializable]
    public class Extras : ObservableCollection<Extra>
    {
        #region method GetItem

        /// <summary>
        /// Linear scan with ordinal string equality; returns the first item whose Name equals name,
        /// or null when none does.
        /// </summary>
        private Extra? GetItem(string name)
        {
            for (var i = 0; i < Count; i++)
                if (this[i].Name == name)
                    return this[i];

            return null;
        }

        #endregion

        #region method this[]

        /// <summary>
        /// Reads return the stored Value, or null for an unknown name. Example: ["Colour"] = "red"
        /// on an empty list adds one item, ["Colour"] = "blue" changes that same item, and
        /// ["Colour"] = "" leaves the list empty again.
        /// </summary>
        public string? this[string name]
        {
#pragma warning disable 8603
            get => GetItem(name)?.Value;
            set
            {
                var item = GetItem(name);
                if (string.IsNullOrEmpty(value))
                    Remove(item!);
                else
                {
                    // The new item is appended before Value is set, so the list raises its add
                    // notification first and the item's own Value change follows.
                    if (item == null) Add(item = new Extra { Name = name });
                    item.Value = value!;
                }
            }
        }
#pragma warning restore 8603

        #endregion

        #region method RaisePropertyChanged
        /// <summary>
        /// ObservableCollection exposes OnPropertyChanged only to derived types. This wrapper lets
        /// outside code raise PropertyChanged for any property name, for instance after changing an
        /// Extra in place, which the collection does not report by itself.
        /// </summary>
        public void RaisePropertyChanged(string property) =>
            OnPropertyChanged(new PropertyChangedEventArgs(property));

        #endregion
    }

#endregion
}
