/*
 * Immutable generic pair, with a triple built on it by inheritance, so a Triplet can be passed
 * wherever a Duplet of its first two types is expected.
 */
namespace Welnovel.Analytic31.CommonClasses
{
    public class Duplet<T, T1>
    {
        public Duplet(T value1, T1 value2)
        {
            Value1 = value1;
            Value2 = value2;
        }

        public T Value1 { get; private set; }

        public T1 Value2 { get; private set; }
    }

    public class Triplet<T, T1, T2> : Duplet<T, T1>
    {
        public Triplet(T value1, T1 value2, T2 value3) : base(value1, value2)
        {
            Value3 = value3;
        }

        public T2 Value3 { get; private set; }
    }
}
