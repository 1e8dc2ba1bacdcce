/*
 * Holds a component's display name and molar mass for Run.
 */
namespace CalcPhthalides
{
    public class Component
    {
        public string Name { get; set; }
        public double MolarMass { get; set; }
    }
}
