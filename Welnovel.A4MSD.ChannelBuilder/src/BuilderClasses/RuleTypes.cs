/*
 * Numeric codes stored in BuilderRule.RuleType, plus the interface used to set a component's mass.
 */
namespace Welnovel.A4MSD.ChannelBuilder.BuilderClasses
{
    public static class RuleTypes
    {
        public const int Classic = 1;
        public const int IgnoreSegment = 2;
        public const int China = 3;
    }

    public interface IChinaComponent
    {
        void SetMass(double value);
    }
}
