/*
 * Maps a time to the value of the last checkpoint at or before it, or to a default before the
 * first checkpoint, keeping checkpoints sorted by time. Time2Value remembers the interval found by
 * its last lookup in _cache, so repeated times within that interval skip the scan. Add and Clear
 * empty that cache so it cannot return a stale interval.
 */
namespace Welnovel.Chromatogram.Model.Helpers
{
  #region Using directives

  using System;
  using System.Collections;
  using System.Collections.Generic;

  #endregion

  /// <summary>
  ///   Ступенчатое отображение изменения количественной характеристики.
  /// </summary>
  /// <typeparam name="TValue">Тип зависимой переменной.</typeparam>
  [Serializable]
  public class SteppedChange<TValue> : IEnumerable<KeyValuePair<double, TValue>>
  {
    #region Constant(s)

    /// <summary>
    /// Equal times are told apart by value only when TValue implements IComparable&lt;TValue&gt;;
    /// otherwise a second pair at an existing time counts as a duplicate and Add ignores it.
    /// </summary>
    private static readonly IComparer<KeyValuePair<double, TValue>> _comparer = new KeyValueComparer();

    #endregion

    #region Fields

    private readonly List<KeyValuePair<double, TValue>> _pairs = new List<KeyValuePair<double, TValue>>();

    /// <summary>
    /// A mutable struct changed in place through this field; making the field readonly would leave
    /// Init working on a copy, so the cache would never fill.
    /// </summary>
    private Cache _cache;

    #endregion

    #region Methods

    /// <summary>
    ///   Отображает значение независимой переменной (времени) в значение зависимой переменной.
    /// </summary>
    /// <param name="time">Значение независимой переменной.</param>
    /// <returns>Cootветствующее значение зависимой переменной.</returns>
    public TValue Time2Value(double time)
    {
      if (_cache.BeginTime <= time && time < _cache.EndTime)
        return _cache.Value;

      // On a miss, the cache first spans the whole time axis with the default value, and the scan
      // then narrows it. Example: checkpoints 5→A and 10→B with time 7 give [5, 10) holding A, so
      // a following call at 9 returns A without scanning. Before 5, the interval ends at 5 and
      // holds the default.
      _cache.Init(false);

      foreach (var pair in _pairs)
        if (pair.Key <= time)
        {
          _cache.BeginTime = pair.Key;
          _cache.Value = pair.Value;
        }
        else
        {
          _cache.EndTime = pair.Key;
          break;
        }

      return _cache.Value;
    }

    /// <summary>
    ///   Очищает хранилище параметров преобразования.
    /// </summary>
    public void Clear()
    {
      _pairs.Clear();
      _cache.Init();
    }

    /// <summary>
    ///   Добавляет новое значение, начиная с указанной контрольной точки.
    /// </summary>
    /// <param name="time">Контрольная точка (ключ).</param>
    /// <param name="value">Значение.</param>
    public void Add(double time, TValue value)
    {
      var pair = new KeyValuePair<double, TValue>(time, value);

      if (_pairs.BinarySearch(pair, _comparer) >= 0)
        return;

      _pairs.Add(pair);
      _pairs.Sort(_comparer);
      _cache.Init();
    }

    #endregion

    #region .ctor

    /// <summary>
    ///   Создаёт отображение по набору контрольных точек.
    /// </summary>
    /// <param name="pairs">Контрольные точки и значения.</param>
    /// <param name="defValue">Значение до первой контрольной точки.</param>
    public SteppedChange(IEnumerable<KeyValuePair<double, TValue>> pairs = null, TValue defValue = default(TValue))
    {
      if (pairs != null)
      {
        foreach (var pair in pairs)
          if (_pairs.BinarySearch(pair, _comparer) < 0)
            _pairs.Add(pair);

        _pairs.Sort(_comparer);
      }

      // DefValue must be set before Init, which copies it into Value.
      _cache.DefValue = defValue;
      _cache.Init();
    }

    #endregion

    #region Interface implementations

    IEnumerator<KeyValuePair<double, TValue>> IEnumerable<KeyValuePair<double, TValue>>.GetEnumerator()
    {
      return _pairs.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _pairs.GetEnumerator();
    }

    #endregion

    #region Nested types

    private struct KeyValueComparer : IComparer<KeyValuePair<double, TValue>>
    {
      public int Compare(KeyValuePair<double, TValue> pair1, KeyValuePair<double, TValue> pair2)
      {
        var compare = pair1.Key.CompareTo(pair2.Key);
        if (compare == 0)
        {
          var c1 = pair1.Value as IComparable<TValue>;
          if (c1 != null)
            compare = c1.CompareTo(pair2.Value);
        }
        return compare;
      }
    }

    [Serializable]
    private struct Cache
    {
      public double BeginTime;
      public double EndTime;
      public TValue DefValue;
      public TValue Value;

      /// <summary>
      /// The empty form sets BeginTime to MaxValue and EndTime to -MaxValue, a range no time falls
      /// into; the open form spans MinValue to MaxValue.
      /// </summary>
      public void Init(bool empty = true)
      {
        BeginTime = empty ? double.MaxValue : double.MinValue;
        EndTime = -BeginTime;
        Value = DefValue;
      }
    }

    #endregion
  }
}
