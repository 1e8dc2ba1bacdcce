/*
 * Holds one component's name, retention window, support masses and mass; the mass can change only
 * through a constructor or the IChinaComponent interface.
 */
namespace Welnovel.A4MSD.ChannelBuilder.BuilderClasses
{
    public class ChinaComponent : IChinaComponent
    {
        public ChinaComponent(double mass)
        {
            Mass = mass;
        }

        /// <summary>
        /// Copies the other fields from an existing component but takes a new mass; the SupportMass
        /// array reference is shared, not duplicated.
        /// </summary>
        public ChinaComponent(ChinaComponent component, double mass)
            : this(mass)
        {
            Name = component.Name;
            RetentionTime = component.RetentionTime;
            WindowWidth = component.WindowWidth;
            SupportMass = component.SupportMass;
        }

        public string Name { get; set; }
        public double RetentionTime { get; set; }
        public double WindowWidth { get; set; }
        public double Mass { get; private set; }
        public double[] SupportMass { get; set; }

        /// <summary>
        /// This is an explicit implementation, so it can be called only through an IChinaComponent
        /// reference.
        /// </summary>
        void IChinaComponent.SetMass(double value)
        {
            this.Mass = value;
        }
    }
}
