namespace Welnovel.Chromatogram.Model.Helpers
{
  #region Using directives

  using System;

  #endregion

  /// <summary>
  ///   Тип адепрера.
  /// </summary>
  public enum NumberAdapterTable
  {
    Components,
    Results,
  }

  /// <summary>
  ///   Числовое значение, которое можно читать, менять и обновлять.
  /// </summary>
  public interface INumberAdapter
  {
    double Value { get; set; }
    void Refresh();
  }

  /// <summary>
  ///   Адаптер числового значения.
  /// </summary>
  public class NumberAdapter :
    NotifyPropertyChanged,
    INumberAdapter
  {
    #region Fields

    private readonly Func<double> _getter;
    private readonly Action<double> _setter;

    #endregion

    #region Properties

    /// <summary>
    ///   Число как таковое.
    /// </summary>
    public double Value
    {
      get
      {
        return _getter();
      }

      set
      {
        // Skips no-op writes so no change notification is raised.
        if (Equals(Value, value))
          return;

        _setter(value);
        RaisePropertyChanged("Value");
      }
    }

    /// <summary>
    /// Raises a change notification when the underlying source changed outside this adapter.
    /// </summary>
    public void Refresh()
    {
      RaisePropertyChanged("Value");
    }

    #endregion

    #region .ctor

    /// <summary>
    ///   Создаёт экземпляр адаптера.
    /// </summary>
    /// <param name="getter">Геттер числа.</param>
    /// <param name="setter">Сеттер числа.</param>
    public NumberAdapter(Func<double> getter, Action<double> setter)
    {
      if (getter == null)
        throw new ArgumentNullException("getter");
      if (setter == null)
        throw new ArgumentNullException("setter");
      _getter = getter;
      _setter = setter;
    }

    #endregion
  }
}
