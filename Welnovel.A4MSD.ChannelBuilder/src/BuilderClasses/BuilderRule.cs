/*
 * Abstract base that gives each rule a numeric kind, set only by subclasses, and an identifier.
 */
namespace Welnovel.A4MSD.ChannelBuilder.BuilderClasses
{
    public abstract class BuilderRule
    {
        public int RuleType { get; protected set; }

        public int Id { get; set; }
    }
}
