/*
 * Keeps one slot per chromatogram for a single fraction and derives averaged values from the
 * filled slots. Slots are filled through SetValue. Empty (null) slots are read as concentration
 * 0.0. Derived values are cached in NaN-marked fields, and SetValue clears all of them.
 * Temperature and MolarMass pass (value, concentration) pairs to WeightedAverageByProduct and take
 * Item1 of its result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.Combine.Calculations {

  public class AvgFraction<T> : IAvgFraction, IEnumerable<double>, IEnumerable, IEditableSortData, IHasSortData where T : DistCommonFraction {

    /// <summary>
    /// Length is fixed by valuesCount at construction, so the indexer, enumerator and averages all
    /// run over every slot, filled or not.
    /// </summary>
    private readonly T[] _chromaFractions;

    /// <summary>
    /// NaN marks "not yet computed"; each getter fills its field on first read until SetValue
    /// resets it.
    /// </summary>
    private double _concentration = double.NaN;
    private double _absConcentration = double.NaN;
    private double _temperature = double.NaN;
    private double _molarMass = double.NaN;

    public double RepeatabilityLimit { get; set; } = double.NaN;

    public AvgFraction(string name, int valuesCount) {
      Name = name;
      this._chromaFractions = new T[valuesCount];
    }

    public string Name { get; }

    public double Temperature {
      get {
        if ( double.IsNaN(_temperature) == false )
          return _temperature;
        // Null slots are not skipped here; they contribute a (0.0, 0.0) pair.
        _temperature = _chromaFractions.Select(cf =>
          Tuple.Create(cf == null ? 0.0 : cf.Temperature,
                       cf == null ? 0.0 : cf.CommonConcentration)).WeightedAverageByProduct().Item1;
        return _temperature;
      }
    }

    void IEditableSortData.SetSortData(ISortCTFData sortData) => SortData = sortData;

    public IEnumerable<T> ChromaFractions { get { return _chromaFractions; } }

    public ISortCTFData SortData { get; private set; } = null;

    string IAvgFraction.Name { get { return Name; } }
    int IAvgFraction.Count { get { return _chromaFractions.Length; } }
    double IAvgFraction.AverageConcentration { get { return AvgConcentration; } }
    public double this[int index] { get { return (_chromaFractions[index] == null) ? 0.0 : _chromaFractions[index].CommonConcentration; } }

    public IEnumerator<double> GetEnumerator() {
      return this._chromaFractions.Select(f => ((f == null) ? 0.0 : f.CommonConcentration)).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }

    /// <summary>
    /// The index must lie within valuesCount. Clearing all four caches makes the next read of each
    /// derived value recompute from the updated slots.
    /// </summary>
    public void SetValue(int index, T chromaFraction) {
      this._chromaFractions[index] = chromaFraction;
      this._concentration = this._absConcentration
                          = this._temperature
                          = this._molarMass = double.NaN;
    }

    public double AvgConcentration {
      get {
        if ( double.IsNaN(this._concentration) )
          this._concentration = _chromaFractions.Average(cf => (cf == null) ? 0.0 : cf.CommonConcentration);
        return this._concentration;
      }
    }

    public double AvgAbsConcentration {
      get {
        if ( double.IsNaN(_absConcentration) )
          _absConcentration = _chromaFractions.Average(cf => (cf == null) ? 0.0 : cf.AbsoluteConcentration);
        return _absConcentration;
      }
    }

    public double MolarMass {
      get {
        if ( double.IsNaN(_molarMass) == false )
          return _molarMass;
        // Only filled slots whose HasSlices is true take part, and MolarMass falls back to 0.0
        // when there are none.
        var chromFractionsWithSlices = this._chromaFractions.Where(cf => cf != null && cf.HasSlices);
        this._molarMass = chromFractionsWithSlices.Count() > 0
                        ? chromFractionsWithSlices.Select(cf => Tuple.Create(cf.Mr, cf.CommonConcentration)).WeightedAverageByProduct().Item1
                        : 0.0;

        return this._molarMass;
      }
    }

    public double Acceptability { get; set; }
    /// <summary>
    /// A NaN limit means no limit is set; the report then shows dashes and the unnormed rating.
    /// </summary>
    public bool IsValidRepeatabilityLimit => !double.IsNaN(RepeatabilityLimit);
  }
}
