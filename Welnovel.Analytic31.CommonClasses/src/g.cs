namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Wraps one value so a list of plain values can be shown and edited as rows.
    /// </summary>
    public class g<T>
    {
        public g(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
