/*
 * Computes expanded uncertainty, repeatability limits, the spread of repeated measurements and
 * absolute errors for composition fractions, using piecewise linear formulas chosen by a fraction
 * type. Each error method gets the type from GetDgType, which classifies a name once through
 * DetectDgType and caches the result, then passes a concentration to CalcExpandedUncertainty.
 * Classification reads the component table built in the constructor. The methane and methanol
 * settings fixed at construction decide whether those two types get a value at all. A
 * concentration outside every tabulated band yields NaN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Gost57851_1_2017_ExpandedUncertaintyCalculator :
        IExpandedUncertaintyCalculator,
        IRepeatabilityLimitCalculator,
        IAbsoluteErrorCalculator
    {
        private readonly Dictionary<string, DistComponent> _componentBySynonym;
        private readonly Dictionary<string, Gost57851_1FractionExpandedUncertaintyType> _typeBySynonym;

        private readonly DistillationMethane _methaneType;
        private readonly DistillationMethanol _methanolType;

        public Gost57851_1_2017_ExpandedUncertaintyCalculator(IEnumerable<DistComponent> components,
            DistillationMethane methaneType, DistillationMethanol methanolType)
        {
            _methaneType = methaneType;
            _methanolType = methanolType;
            // Every name of every component becomes a key in its ToSynonym form, so two names that
            // reduce to the same synonym make ToDictionary throw ArgumentException.
            _componentBySynonym = components
                .SelectMany(c => c.Names, (component, synonymName) =>
                    new KeyValuePair<string, DistComponent>(synonymName.ToSynonym(), component))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            // Starts empty and is filled only by GetDgType, keyed by the raw fraction name rather
            // than its synonym.
            _typeBySynonym = new Dictionary<string, Gost57851_1FractionExpandedUncertaintyType>();
        }

        public double CalcRepeatabilityLimit(IAvgFraction fraction)
        {
            var type = GetDgType(fraction.Name);
            // NaN from an out-of-range average is passed through unchanged here. For a Component
            // at 0.5, uncertainty is 0.09*0.5+0.006=0.051, so the limit is 0.0612.
            return 1.2*CalcExpandedUncertainty(fraction.AverageConcentration, type);
        }

        public double CalcAcceptability(IAvgFraction fraction)
        {
            // Seeded with opposite extremes so the first measurement sets both bounds. An empty
            // fraction gives |MinValue-MaxValue|, which overflows to positive infinity.
            double max = double.MinValue;
            double min = double.MaxValue;
            foreach (var measurement in fraction)
            {
                if (measurement > max)
                    max = measurement;
                if (measurement < min)
                    min = measurement;
            }
            return Math.Abs(max - min);
        }

        public double CalcWAbsoluteError(IFraction fraction)
        {
            var type = GetDgType(fraction.Name);
            // Turns the uncertainty into a relative one at Xmol and scales it onto Wmass. For a
            // Component with Xmol 2 and Wmass 3: 0.033*2+0.07=0.136, 0.136/2=0.068, 0.068*3=0.204.
            var uext = fraction.Wmass*CalcExpandedUncertainty(fraction.Xmol, type)/fraction.Xmol;
            // NaN arises when Xmol is outside the type's bands, or when Xmol is 0, since 0/0 is
            // NaN even for Undefined. Either case reports zero error.
            if (double.IsNaN(uext))
                uext = 0;
            return uext;
        }

        public double CalcXAbsoluteError(IFraction fraction)
        {
            var type = GetDgType(fraction.Name);
            var uext = CalcExpandedUncertainty(fraction.Xmol, type);
            if (double.IsNaN(uext))
                uext = 0;
            return uext;
        }

        public double CalcExpandedUncertainty(double x, Gost57851_1FractionExpandedUncertaintyType type)
        {
            // Stays NaN whenever no band below matches the concentration. Each band's upper bound
            // is inclusive, and only the first band's lower bound is.
            var uext = double.NaN;
            switch (type)
            {
                case Gost57851_1FractionExpandedUncertaintyType.Component:
                    if (x >= 0.001 && x <= 0.005)
                        uext = 0.3*x;
                    else if (x > 0.005 && x <= 0.01)
                        uext = 0.1*x + 0.001;
                    else if (x > 0.01 && x <= 0.1)
                        uext = 0.145*x + 0.0005;
                    else if (x > 0.1 && x <= 1)
                        uext = 0.09*x + 0.006;
                    else if (x > 1 && x <= 10)
                        uext = 0.033*x + 0.07;
                    else if (x > 10 && x <= 30)
                        uext = 0.015*x + 0.25;
                    break;
                case Gost57851_1FractionExpandedUncertaintyType.Methane:
                    // The methane formula applies only when methane is set to ByAnalysis; any
                    // other setting leaves NaN. At 90 the result is 0.47-0.063=0.407.
                    if (x >= 30 && x <= 99.97 && _methaneType == DistillationMethane.ByAnalysis)
                        uext = 0.47 - 0.0007*x;
                    break;
                // Matches the Component bands up to 1, then uses one line up to 25 instead of
                // splitting at 10.
                case Gost57851_1FractionExpandedUncertaintyType.C2C10:
                    if (x >= 0.001 && x <= 0.005)
                        uext = 0.3*x;
                    else if (x > 0.005 && x <= 0.01)
                        uext = 0.1*x + 0.001;
                    else if (x > 0.01 && x <= 0.1)
                        uext = 0.145*x + 0.0005;
                    else if (x > 0.1 && x <= 1)
                        uext = 0.09*x + 0.006;
                    else if (x > 1 && x <= 25)
                        uext = 0.033*x + 0.07;
                    break;
                case Gost57851_1FractionExpandedUncertaintyType.C6Plus:
                    if (x >= 0.005 && x <= 1.5)
                        uext = 0.15*x + 0.0007;
                    break;
                case Gost57851_1FractionExpandedUncertaintyType.Sulphide:
                    // At 5 the third band gives 0.047*5+0.033=0.268.
                    if (x >= 0.001 && x <= 0.01)
                        uext = 0.15*x + 0.00001;
                    else if (x > 0.01 && x <= 1)
                        uext = 0.08*x + 0.0007;
                    else if (x > 1 && x <= 10)
                        uext = 0.047*x + 0.033;
                    else if (x > 10 && x <= 35)
                        uext = 0.02*x + 0.3;
                    break;
                case Gost57851_1FractionExpandedUncertaintyType.Methanol:
                    // Methanol bands depend on the configured methanol setting. A setting other
                    // than Direct or Water leaves NaN.
                    switch (_methanolType)
                    {
                        case DistillationMethanol.Direct:
                            if (x >= 0.002 && x <= 0.01)
                                uext = 0.19*x + 0.0001;
                            else if (x > 0.01 && x <= 0.05)
                                uext = 0.15*x + 0.0005;
                            break;
                        case DistillationMethanol.Water:
                            if (x >= 0.001 && x <= 0.05)
                                uext = 0.1*x + 0.0002;
                            break;
                    }
                    break;
                case Gost57851_1FractionExpandedUncertaintyType.Undefined:
                    // Unclassified fractions contribute exactly zero uncertainty rather than NaN.
                    uext = 0;
                    break;
                default:
                    // Reached only for a value outside the declared enum members.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
            return uext;
        }


        public Gost57851_1FractionExpandedUncertaintyType GetDgType(string fractionName)
        {
            Gost57851_1FractionExpandedUncertaintyType type;
            // The first lookup for a name runs detection and stores its type. Later calls for the
            // same exact string reuse it, even if the component table would now classify it
            // differently.
            if (!_typeBySynonym.TryGetValue(fractionName, out type))
            {
                type = DetectDgType(fractionName);
                _typeBySynonym.Add(fractionName, type);
            }
            return type;
        }

        private Gost57851_1FractionExpandedUncertaintyType DetectDgType(string fractionName)
        {
            int _;
            bool hasFraction;
            // A name that parses here with hasFraction set is classed C6Plus before the component
            // table is consulted. The parsed number is discarded.
            if (DistillationCommonFunctions.TryParseCnName(fractionName, out _, out hasFraction))
            {
                if (hasFraction)
                    return Gost57851_1FractionExpandedUncertaintyType.C6Plus;
            }
            DistComponent component;
            _componentBySynonym.TryGetValue(fractionName.ToSynonym(), out component);
            // A name with no matching synonym is treated as a generic Component rather than
            // Undefined.
            if (component == null)
                return Gost57851_1FractionExpandedUncertaintyType.Component;
            // Sulfur is checked before methanol and hydrocarbon flags, so a sulfur-bearing
            // hydrocarbon is classed Sulphide.
            if (component.HasSulfur)
                return Gost57851_1FractionExpandedUncertaintyType.Sulphide;
            if (component.IsMethanol)
                return Gost57851_1FractionExpandedUncertaintyType.Methanol;
            if (component.IsHydrocarbon)
            {
                if (component.FormulaCn == 1)
                    return Gost57851_1FractionExpandedUncertaintyType.Methane;
                if (component.FormulaCn >= 2 && component.FormulaCn <= 10)
                    return Gost57851_1FractionExpandedUncertaintyType.C2C10;
                // Hydrocarbons above ten carbons share the C6Plus formula. A hydrocarbon whose
                // FormulaCn is below 1 falls through to the gas checks below.
                if (component.FormulaCn > 10)
                    return Gost57851_1FractionExpandedUncertaintyType.C6Plus;
            }
            if (component.IsNitrogen || component.IsOxygen || component.IsHelium || component.IsHydrogen ||
                component.IsCarbonDioxide)
                return Gost57851_1FractionExpandedUncertaintyType.Component;
            // Any component matching none of the flags gets zero uncertainty.
            return Gost57851_1FractionExpandedUncertaintyType.Undefined;
        }
    }
}
