using System;

namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    /// <summary>
    /// Group of a packet property in the editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GroupAttribute : Attribute
    {
        public GroupAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Allowed range of a packet property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
    }

    /// <summary>
    /// Edit step of a packet property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StepAttribute : Attribute
    {
        public StepAttribute(double step)
        {
            Step = step;
        }

        public double Step { get; private set; }
    }
}
