namespace Welnovel.Msd.AutoTune.Helpers
{
    /// <summary>
    /// Counts values equal to the given one (TrueCount) and the others (FalseCount).
    /// </summary>
    public class BoolCounter
    {
        private readonly bool _value;

        public int TrueCount { get; private set; }

        public int FalseCount { get; private set; }

        public BoolCounter(bool value)
        {
            _value = value;
        }

        public void Increment(bool value)
        {
            if (value == _value)
                TrueCount++;
            else
                FalseCount++;
        }
    }
}
