/*
 * Builds a rule from one component and one mass; it turns the component's retention window into
 * start and end times and wraps the mass in a range one unit wide.
 */
using System;
using Welnovel.A4MSD.ChannelBuilder;
using Welnovel.A4MSD.ChannelBuilder.RangeClasses;

namespace Welnovel.A4MSD.ChannelBuilder.BuilderClasses
{
    public class ChinaRule : BuilderRule
    {
        public ChinaRule(ChinaComponent component, double mass, double[] supportMass, short numScanInClassicMode)
        {
            RuleType = RuleTypes.China;

            Component = component;
            NumScanInClassicMode = numScanInClassicMode;
            // SingleMass spans half a unit on each side of the mass.
            Range = new SingleMass(mass);
            // The window is centred on RetentionTime and then scaled by 60; for example,
            // RetentionTime 5 and WindowWidth 2 give StartTime (5 - 1) * 60 = 240 and EndTime 360.
            StartTime = (float)(component.RetentionTime - component.WindowWidth / 2) * 60;
            EndTime = (float)(component.RetentionTime + component.WindowWidth / 2) * 60;
            SupportMasses = supportMass;
        }

        public double[] SupportMasses { get; private set; }
        public float StartTime { get; private set; }
        public float EndTime { get; private set; }
        public ChinaComponent Component { get; private set; }

        public short NumScanInClassicMode { get; private set; }

        public Range Range { get; private set; }
    }
}
