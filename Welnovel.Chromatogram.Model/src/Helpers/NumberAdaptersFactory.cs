/*
 * Builds read-only lists of NumberAdapter getter/setter pairs over live model values, so that
 * markers, peak retention windows and time responses can be shown and edited as plain numbers. A
 * retention window always yields three adapters in this order: lower bound, upper bound, centre.
 * Writing a bound updates Percent, and writing the centre updates Value. For peaks, the window is
 * either plain, rescaled in time, or index-based; the rescaled forms use LinearChange maps built
 * from the channel's reper peaks at creation time.
 */
namespace Welnovel.Chromatogram.Model.Helpers
{
  #region Using directives

  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;


  #endregion

  /// <summary>
  ///   Фабрика адаптеров чисел.
  /// </summary>
  public static class NumberAdaptersFactory
  {
    #region Fields

    /// <summary>
    /// Shared empty result for missing input; every such call returns this same unmodifiable
    /// instance.
    /// </summary>
    private static readonly ReadOnlyCollection<NumberAdapter> Empty = new ReadOnlyCollection<NumberAdapter>(new NumberAdapter[0]);

    #endregion

    #region Methods

    /// <summary>
    ///   Создаёт коллекцию адаптеров маркера: времени и, при необходимости, значения.
    /// </summary>
    /// <param name="marker">Маркер.</param>
    /// <returns>Коллекция адаптеров.</returns>
    public static ReadOnlyCollection<NumberAdapter> Create(Marker marker)
    {
      if (marker == null)
        return Empty;
      if (marker.Type == null)
        return Empty;

      // The time adapter always comes first; capacity 2 leaves room for the optional value
      // adapter.
      var adapters = new List<NumberAdapter>(2)
      {
        new NumberAdapter(
          () => marker.Time,
          t => marker.Time = t),
      };

      // Only marker types ending in "2Time" also expose Value; a null Value reads as NaN.
      if (marker.Type.EndsWith("2Time"))
        adapters.Add(new NumberAdapter(
          () => marker.Value ?? double.NaN,
          t => marker.Value = t));

      return adapters.AsReadOnly();
    }

    /// <summary>
    ///   Меняет местами ключи и значения пар.
    /// </summary>
    private static IEnumerable<KeyValuePair<TValue, TKey>> Swap<TKey, TValue>(
      this IEnumerable<KeyValuePair<TKey, TValue>> pairs)
    {
      return pairs.Select(pair => new KeyValuePair<TValue, TKey>(pair.Value, pair.Key));
    }

    /// <summary>
    ///   Возвращает сеттер либо пустое действие, если адаптер работает только для получения значения.
    /// </summary>
    private static Action<double> Setter(Action<double> action, bool isReadOnly)
    {
      // A read-only adapter still accepts writes but drops them, and NumberAdapter still raises
      // its Value notification after the no-op.
      if (!isReadOnly)
        return action;

      return _ => { };
    }

    private static ReadOnlyCollection<NumberAdapter> CreateWithTimeScale(PercentValue value, bool isReadOnly)
    {
      // Returns null, not Empty, when the value has no owning channel or chromatogram, and
      // Create(Peak) passes that null on.
      var channel = value.FindOwner<Channel>();
      if (channel == null)
        return null;

      var chromatogram = channel.FindOwner<Chromatogram>();
      if (chromatogram == null)
        return null;

      // Reference points come from permanent reper peaks. The key is the nominal retention time;
      // the value is the observed top time, or the nominal time itself for an undetected peak when
      // UseUndetectedRepers is set.
      var pairs = (
        from peak in channel.Peaks
        where peak.IsPermanent && peak.Identification == PeakIdentification.Reper
        let retention = peak.Retention.Time.Value
        where retention != null
        let topTime = peak.Points != null
          ? (double?)peak.Points.Top.Time
          : chromatogram.ProcessIdentification.UseUndetectedRepers
            ? retention
            : null
        where topTime != null
        select new KeyValuePair<double, double>(retention.Value, topTime.Value)).ToArray();

      // Without reper points, the window falls back to the unscaled percent adapters.
      if (pairs.Length == 0)
        return Create(value, isReadOnly);

      // forward maps a nominal time to this chromatogram's time and backward undoes it; with line
      // extrapolation, times outside the reper range follow the end segments.
      var forward = new LinearChange(pairs, Extrapolation.Line);
      var backward = new LinearChange(pairs.Swap(), Extrapolation.Line);

      var timeFromValue = new Func<double>(() => forward.Time2Value(value.Value ?? double.NaN));

      // Both bounds share this setter: the percent is the relative distance of the new bound from
      // the mapped centre, so writing 13.2 with a centre of 12 sets Percent to 10 from either
      // bound.
      var setPercent =
        new Action<double>(t => value.Percent = (Math.Abs(t / timeFromValue() - 1)) * 100);

      // Example: a centre mapped to 12 with Percent 5 gives bounds 11.4 and 12.6. Writing the
      // centre converts the new time back through backward before storing it in Value.
      return Array.AsReadOnly(new[]
      {
        new NumberAdapter(
          () => (1 - value.Percent / 100) * timeFromValue(),
          Setter(t => setPercent(t), isReadOnly)),
        new NumberAdapter(
          () => (1 + value.Percent / 100) * timeFromValue(),
          Setter(t => setPercent(t), isReadOnly)),
        new NumberAdapter(
          timeFromValue,
          Setter(v => value.Value = backward.Time2Value(v), isReadOnly)),
      });
    }

    private static ReadOnlyCollection<NumberAdapter> CreateWithIndexScale(PercentValue value, bool isReadOnly)
    {
      var channel = value.FindOwner<Channel>();
      if (channel == null)
        return null;

      var chromatogram = channel.FindOwner<Chromatogram>();
      if (chromatogram == null)
        return null;

      // logTime and powTime are inverses in logarithmic mode (base-10 log of the time after
      // DeadTime) and the identity otherwise. They read Index and DeadTime on every call, and
      // Math.Log10 yields NaN for times below DeadTime.
      var logTime = new Func<double, double>(t => chromatogram.ProcessIdentification.Index == IdentificationIndex.Logarithmic
                                                    ? Math.Log10(t - chromatogram.ProcessIdentification.DeadTime)
                                                    : t);

      var powTime = new Func<double, double>(t => chromatogram.ProcessIdentification.Index == IdentificationIndex.Logarithmic
                                                    ? Math.Pow(10, t) + chromatogram.ProcessIdentification.DeadTime
                                                    : t);

      // Same reper selection as the time scale, but keyed by retention index, with the
      // log-transformed top time as the value; an undetected reper uses its nominal retention
      // time.
      var pairs = (
        from peak in channel.Peaks
        where peak.IsPermanent && peak.Identification == PeakIdentification.Reper
        let retention = peak.Retention.Index.Value
        where retention != null
        let topTime = peak.Points != null
          ? (double?)peak.Points.Top.Time
          : chromatogram.ProcessIdentification.UseUndetectedRepers
            ? peak.Retention.Time.Value
            : null
        where topTime != null
        select new KeyValuePair<double, double>(retention.Value, logTime(topTime.Value))).ToArray();

      // Unlike the time scale, there is no fallback: without reper points, no adapters are
      // produced.
      if (pairs.Length == 0)
        return Empty;

      var forward = new LinearChange(pairs, Extrapolation.Line);
      var backward = new LinearChange(pairs.Swap(), Extrapolation.Line);

      var indexFromValue = new Func<double>(() => value.Value ?? double.NaN);

      // forward maps an index to a log time, and i shifts the index before conversion, so here
      // Percent is an index offset, not a percentage.
      var timeFromIndex = new Func<double, double>(i => powTime(forward.Time2Value(indexFromValue() + i)));

      var indexFromTime = new Func<double, double>(t => backward.Time2Value(logTime(t)));

      // Example: with Value 1000 and Percent 10, the bounds are the times at indices 990 and 1010.
      // Writing a bound whose time maps back to index 1015 sets Percent to 15.
      var setDelta =
        new Action<double>(t => value.Percent = Math.Abs(indexFromValue() - indexFromTime(t)));

      return Array.AsReadOnly(new[]
      {
        new NumberAdapter(
          () => timeFromIndex(-value.Percent),
          Setter(t => setDelta(t), isReadOnly)),
        new NumberAdapter(
          () => timeFromIndex(value.Percent),
          Setter(t => setDelta(t), isReadOnly)),
        new NumberAdapter(
          () => timeFromIndex(0),
          Setter(v => value.Value = indexFromTime(v), isReadOnly)),
      });
    }

    /// <summary>
    ///   Создаёт коллекцию адаптеров распределения дисперсии времени, учитывающей
    ///   процентное отношение дисперсии к точному времени и коллекцию повторных адаптеров.
    /// </summary>
    /// <param name="value">Процентное значение.</param>
    /// <param name="isReadOnly">
    ///   <c>True</c>, если адаптер работает только для получения значения.
    /// </param>
    /// <returns>Коллекция адаптеров.</returns>
    public static ReadOnlyCollection<NumberAdapter> Create(PercentValue value, bool isReadOnly = false)
    {
      // Nothing is built while there is no value; if Value is cleared later, every adapter reads
      // NaN.
      if (value == null)
        return Empty;
      if (value.Value == null)
        return Empty;

      var getValue = new Func<double>(() => value.Value ?? double.NaN);

      // Example: Value 200 and Percent 5 give bounds 190 and 210. Writing 220 or 180 to either
      // bound sets Percent to 10, since the distance is taken as absolute.
      Action<double> setPercent = t => value.Percent = (Math.Abs(t / getValue() - 1)) * 100;

      return Array.AsReadOnly(new[]
      {
        new NumberAdapter(
          () => (1 - value.Percent / 100) * getValue(),
          Setter(t => setPercent(t), isReadOnly)),
        new NumberAdapter(
          () => (1 + value.Percent / 100) * getValue(),
          Setter(t => setPercent(t), isReadOnly)),
        new NumberAdapter(
          () => getValue(),
          Setter(v => value.Value = v, isReadOnly)),
      });
    }

    /// <summary>
    ///   Создаёт коллекцию адаптеров отметки пика, учитывающей тип значения отметки.
    /// </summary>
    /// <param name="peak">Пик.</param>
    /// <param name="table">Тип адаптера.</param>
    /// <param name="isReadOnly">
    ///   <c>True</c>, если адаптер работает только для получения значения.
    /// </param>
    /// <returns>Коллекция адаптеров.</returns>
    public static ReadOnlyCollection<NumberAdapter> Create(Peak peak, NumberAdapterTable table, bool isReadOnly = false)
    {
      // Null and non-positive numbers both count as absent, so a zero retention time moves on to
      // the index check.
      var isPositive = new Func<double?, bool>(v => v != null && v.Value > 0);

      if (peak != null)
        switch (table)
        {
          // Component rows are editable unless isReadOnly. A reper keeps its plain time window;
          // other peaks prefer a rescaled time window, then an index window.
          case NumberAdapterTable.Components:
            if (peak.Identification == PeakIdentification.Reper)
              return Create(peak.Retention.Time, isReadOnly);
            if (isPositive(peak.Retention.Time.Value))
              return CreateWithTimeScale(peak.Retention.Time, isReadOnly);
            if (isPositive(peak.Retention.Index.Value))
              return CreateWithIndexScale(peak.Retention.Index, isReadOnly);
            break;

          // Result rows are always read-only; a detected peak shows only its top time, otherwise
          // the same chain as for components applies.
          case NumberAdapterTable.Results:
            if (peak.Points != null)
              return Create(peak.Points.Top, isReadOnly: true);
            if (peak.Identification == PeakIdentification.Reper)
              return Create(peak.Retention.Time, isReadOnly: true);
            if (isPositive(peak.Retention.Time.Value))
              return CreateWithTimeScale(peak.Retention.Time, isReadOnly: true);
            if (isPositive(peak.Retention.Index.Value))
              return CreateWithIndexScale(peak.Retention.Index, isReadOnly: true);
            break;
        }

      // Reached for a null peak, for an unknown table value, or when neither retention value is
      // positive.
      return Empty;
    }

    /// <summary>
    ///   Создаёт коллекцию адаптеров времени отклика, учитывающей массив отметок.
    /// </summary>
    /// <param name="value">Время отклика.</param>
    /// <param name="isReadOnly">
    ///   <c>True</c>, если адаптер работает только для получения значения.
    /// </param>
    /// <returns>Коллекция адаптеров.</returns>
    public static ReadOnlyCollection<NumberAdapter> Create(TimeResponse value, bool isReadOnly = false)
    {
      if (value != null)
        return Array.AsReadOnly(new[]
        {
          new NumberAdapter(
            () => value.Time,
            v =>
            {
              // Read-only is enforced here by ignoring the write rather than through Setter.
              if (!isReadOnly)
                value.Time = v;
            }),
        });
      return Empty;
    }

    /// <summary>
    ///   Создаёт адаптер(ы) числа путём прямого задания его геттера и сеттера.
    /// </summary>
    /// <param name="getter">Геттер числа.</param>
    /// <param name="setter">Сеттер числа; если <c>null</c>, адаптер будет работать только для получения значения.</param>
    /// <returns>Коллекция адаптеров.</returns>
    public static ReadOnlyCollection<NumberAdapter> Create(Func<double> getter, Action<double> setter = null)
    {
      // A null setter yields an adapter whose writes are ignored.
      return getter == null
               ? Empty
               : Array.AsReadOnly(new[]
               {
                 new NumberAdapter(getter, setter ?? (v => { })),
               });
    }

    #endregion
  }
}
