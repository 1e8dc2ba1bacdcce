/*
 * Pairs a byte parameter value with an integer counter.
 */
namespace LiquidAutosampler
{
    internal class TestParameter
    {
        internal byte Parameter { get; set; }
        internal int Counter { get; set; }
    }
}
