namespace Welnovel.Periphery.ASHS {
  /// <summary>
  /// Scheduling result: the syringe-busy timeline and the time by which every scheduled analysis
  /// has ended, both already shifted so no time is negative.
  /// </summary>
  public class OptimizeResult<N> where N : IHSVial {
    /// <summary>
    /// Тайм-линия - диапазоны в которые занят стенд
    /// </summary>
    public RangeLine<int, N> TimeLine { get; private set; }
    /// <summary>
    /// Конечная точка анализа
    /// </summary>
    public int EndTime { get; private set; }

    public OptimizeResult(RangeLine<int, N> timeLine, int endTime) {
      TimeLine = timeLine;
      EndTime = endTime;
    }

  }
}
