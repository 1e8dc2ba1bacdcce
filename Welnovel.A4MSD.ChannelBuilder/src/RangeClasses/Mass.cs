/*
 * Range subclasses: an explicit mass interval, or a single mass widened by half a unit on each
 * side.
 */
namespace Welnovel.A4MSD.ChannelBuilder.RangeClasses
{
    public class MassRange : Range
    {
        public MassRange(double start, double end) : base(start, end)
        {
        }

        public MassRange()
        {
        }
    }


    public class SingleMass : Range
    {
        /// <summary>
        /// For example, 100 becomes the interval 99.5 to 100.5, yet ToString shows only "100".
        /// </summary>
        public SingleMass(double mass)
            : base(mass - 0.5, mass + 0.5)
        {
            Mass = mass;
        }

        public double Mass { get; private set; }

        public override string ToString()
        {
            return Round(Mass);
        }
    }
}
