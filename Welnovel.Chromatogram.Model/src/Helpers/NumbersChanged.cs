namespace Welnovel.Chromatogram.Model.Helpers
{
  #region Using directives

  using System;
  using System.Collections.Generic;

  #endregion

  /// <summary>
  ///   Интерфейс контейнера адаптеров чисел, имеющий событие об их изменении.
  /// </summary>
  /// <remarks>
  ///   Связан с <see cref="NumbersChangedEventArgs" />.
  /// </remarks>
  [Obsolete("Use MessageAggregator instead")]
  public interface INotifyNumbersChanged
  {
    #region Methods

    /// <summary>
    ///   Вызывает событие об изменении чисел.
    /// </summary>
    void Notify();

    #endregion
  }

  /// <summary>
  ///   Контейнер полей, к которым привязано событие об из изменении.
  /// </summary>
  [Obsolete("Use MessageAggregator instead")]
  public class NumbersChangedEventArgs : EventArgs
  {
    #region Properties

    /// <summary>
    ///   Коллекция чисел, которые могли измениться.
    /// </summary>
    public IEnumerable<INumberAdapter> Numbers { get; private set; }

    #endregion

    #region .ctor

    /// <summary>
    ///   Создаёт экземпляр контейнера.
    /// </summary>
    public NumbersChangedEventArgs(IEnumerable<INumberAdapter> numbers)
    {
      // Stores the sequence reference as given.
      Numbers = numbers;
    }

    #endregion
  }

  /// <summary>
  /// Raise does nothing when there are no subscribers.
  /// </summary>
  [Obsolete("Use MessageAggregator instead")]
  public static class NumbersChangedExtension
  {
    #region Methods

    /// <summary>
    ///   Вызывает обраотчик события об изменении чисел.
    /// </summary>
    /// <param name="handler">Обработчик события.</param>
    /// <param name="sender">
    ///   Объект, вызвавший событие.
    /// </param>
    /// <param name="numbers">
    ///   Коллекция чисел, которые могли измениться.
    /// </param>
    public static void Raise(this EventHandler<NumbersChangedEventArgs> handler, INotifyNumbersChanged sender,
                             IEnumerable<INumberAdapter> numbers)
    {
      if (handler == null)
        return;
      handler(sender, new NumbersChangedEventArgs(numbers));
    }

    #endregion
  }
}
