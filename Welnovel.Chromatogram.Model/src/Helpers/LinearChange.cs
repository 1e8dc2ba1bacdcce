/*
 * Keeps (time, value) points sorted by time and then by value, and maps between the two by going
 * along the segment between neighbouring points. Time2Value finds the segment around a time.
 * Value2Time scans the segments starting from the origin for the first one whose values bracket
 * the target. Outside the points, the mapping either follows the end segments or, with
 * Extrapolation.Const, clamps to the end points.
 */
namespace Welnovel.Chromatogram.Model.Helpers
{
  #region Using directives

  using System;
  using System.Collections;
  using System.Collections.Generic;

  #endregion

  /// <summary>
  ///   Линейное отображение изменения количественной характеристики.
  /// </summary>
  [Serializable]
  public class LinearChange : IEnumerable<KeyValuePair<double, double>>
  {
    #region Constant(s)

    /// <summary>
    /// Orders by key, then by value, so points that share a time are kept in value order; Add
    /// treats only an identical pair as a duplicate.
    /// </summary>
    private static readonly IComparer<KeyValuePair<double, double>> _comparer = new KeyValueComparer();

    #endregion

    #region Fields

    private readonly Extrapolation _extrapolation;
    private readonly List<KeyValuePair<double, double>> _pairs = new List<KeyValuePair<double, double>>();

    #endregion

    #region Methods

    /// <summary>
    ///   Отображает значение независимой переменной (времени) в значение зависимой переменной.
    /// </summary>
    /// <param name="time">Значение независимой переменной.</param>
    /// <returns>Cootветствующее значение зависимой переменной.</returns>
    public double Time2Value(double time)
    {
      if (_pairs.Count <= 0)
        return time;

      // Const extrapolation clamps to the first or last point; with Line extrapolation these times
      // fall through to the end segments below.
      if (_extrapolation == Extrapolation.Const)
      {
        var first = _pairs[0];
        if (time < first.Key)
          return first.Value;

        var last = _pairs[_pairs.Count - 1];
        if (time > last.Key)
          return last.Value;
      }

      if (_pairs.Count == 1)
      {
        var single = _pairs[0];
        // A single point defines a line through the origin; when its time is zero, its value is
        // returned for every time.
        if (!NumericExtension.IsZero(single.Key, 1e-15))
          return Line.X2Y(0, 0, single.Key, single.Value, time);
        return single.Value;
      }

      var left = _pairs[0];
      var right = left;

      // right trails left by one point, and the loop stops at the first point later than time. For
      // 15 with points at 0, 10 and 20, it leaves right at 10 and left at 20. Earlier or later
      // times end on the first or last segment.
      for (var i = 1; i < _pairs.Count; i++)
      {
        right = left;
        left = _pairs[i];

        if (left.Key > time)
          break;
      }

      // Reached when two points share one time: before that time the first (smaller) value is
      // returned, otherwise the second.
      if (right.Key == left.Key)
        return time < left.Key ? right.Value : left.Value;

      return Line.X2Y(right.Key, right.Value, left.Key, left.Value, time);
    }

    /// <summary>
    ///   Отображает значение зависимой переменной в значение независимой переменной (времени).
    /// </summary>
    /// <param name="value">Значение зависимой переменной.</param>
    /// <param name="afterTime">Время, раньше которого интервал не ищется.</param>
    /// <param name="withAccuracy">
    ///   <c>True</c>, если возвращается время узла без интерполяции.
    /// </param>
    /// <returns>Cootветствующее значение независимой переменной.</returns>
    public double Value2Time(double value, double afterTime = double.NaN, bool withAccuracy = false)
    {
      if (_pairs.Count <= 0)
        return value;

      if (_extrapolation == Extrapolation.Const)
      {
        var first = _pairs[0];
        if (value < first.Value)
          return first.Key;

        var last = _pairs[_pairs.Count - 1];
        if (value > last.Value)
          return last.Key;
      }

      if (_pairs.Count == 1)
      {
        var single = _pairs[0];
        // A single point again gives a line through the origin, now inverted; a zero value or
        // withAccuracy returns the point's time itself.
        if (!(NumericExtension.IsZero(single.Value, 1e-15) | withAccuracy))
          return Line.X2Y(0, 0, single.Value, single.Key, value);
        return single.Key;
      }

      // The scan starts from an implicit (0, 0) point, so values between 0 and the first point's
      // value fall into the segment from the origin.
      var prevTime = 0.0;
      var prevValue = 0.0;
      var time = 0.0;
      var current = 0.0;
      var found = false;

      foreach (var pair in _pairs)
      {
        prevTime = time;
        prevValue = current;
        time = pair.Key;
        current = pair.Value;

        // A segment matches when value lies in [previous value, current value) and, if afterTime
        // is given, the segment does not end before it. Example: with points (10,100) and
        // (20,150), the value 125 matches the second segment.
        if (prevValue <= value && value < current && (double.IsNaN(afterTime) || !(time < afterTime)))
        {
          found = true;
          break;
        }
      }

      // A value exactly equal to the last point's value is accepted by the last segment.
      if (!found && prevValue <= value && value == current && (double.IsNaN(afterTime) || !(time < afterTime)))
        found = true;

      // With Line extrapolation, an unmatched value is still mapped on the last segment examined.
      if (!found && _extrapolation == Extrapolation.Const)
        return double.NaN;

      // withAccuracy returns a node time instead of interpolating: the matching end of the
      // segment, else its start, so 125 in the example returns 10.
      if (withAccuracy && NumericExtension.IsEqual(prevValue, value, 1e-15))
        return prevTime;

      if (withAccuracy && NumericExtension.IsEqual(current, value, 1e-15))
        return time;

      if (!withAccuracy)
        return Line.Y2X(prevTime, prevValue, time, current, value);

      return prevTime;
    }

    /// <summary>
    ///   Очищает хранилище параметров преобразования.
    /// </summary>
    public void Clear()
    {
      _pairs.Clear();
    }

    /// <summary>
    ///   Добавляет параметры преобразования для одного интервала.
    /// </summary>
    /// <param name="time">Независимая переменная.</param>
    /// <param name="value">Зависимая переменная.</param>
    public void Add(double time, double value)
    {
      var pair = new KeyValuePair<double, double>(time, value);

      if (_pairs.BinarySearch(pair, _comparer) >= 0)
        return;

      _pairs.Add(pair);
      _pairs.Sort(_comparer);
    }

    #endregion

    #region .ctor

    /// <summary>
    ///   Создаёт отображение по набору параметров преобразования.
    /// </summary>
    /// <param name="pairs">Параметры преобразования.</param>
    /// <param name="extrapolation">Способ экстраполяции за пределами известных точек.</param>
    public LinearChange(IEnumerable<KeyValuePair<double, double>> pairs = null,
                        Extrapolation extrapolation = Extrapolation.Line)
    {
      if (pairs != null)
      {
        foreach (var pair in pairs)
          if (_pairs.BinarySearch(pair, _comparer) < 0)
            _pairs.Add(pair);

        _pairs.Sort(_comparer);
      }

      _extrapolation = extrapolation;
    }

    #endregion

    #region Interface implementations

    IEnumerator<KeyValuePair<double, double>> IEnumerable<KeyValuePair<double, double>>.GetEnumerator()
    {
      return _pairs.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _pairs.GetEnumerator();
    }

    #endregion

    #region Nested types

    [Serializable]
    private struct KeyValueComparer : IComparer<KeyValuePair<double, double>>
    {
      public int Compare(KeyValuePair<double, double> pair1, KeyValuePair<double, double> pair2)
      {
        var compare = pair1.Key.CompareTo(pair2.Key);
        if (compare == 0)
          compare = pair1.Value.CompareTo(pair2.Value);
        return compare;
      }
    }

    #endregion
  }
}
