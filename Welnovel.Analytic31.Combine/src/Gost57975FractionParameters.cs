using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Reference.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Суммы одной фракции ГОСТ 57975 (компонента, группы C6+ или температурной фракции ТЯН) для
    /// таблиц состава по фракциям: Σx (ConcMolar2), Σw (ConcMass2), Σx·M, Σx·Tкип.
    /// Фракция "NN+" (открытая, хвост) получает значения по умолчанию, как TemperatureFractionsProcessor
    /// задает их ее пикам: температура кипения - наибольшая температура кипения ее пиков (последнего
    /// компонента эталона), молярная масса - молярная масса этого компонента; она же берется для
    /// пиков фракции без молярной массы. Без значения по умолчанию они NaN.
    /// </summary>
    public class Gost57975FractionParameters
    {
        public string Name { get; set; }

        public double TemperatureBeginFraction { get; set; }

        public double SumConcMolar { get; private set; }

        public double SumConcMass { get; private set; }

        public double SumConcMolarMass { get; private set; }

        public double SumConcTemp { get; private set; }

        public double DefaultBoilingTemperature { get; private set; } = double.NaN;

        public double DefaultMolarMass { get; private set; } = double.NaN;

        public List<string> WithoutMolarMassPeaks { get; private set; } = new List<string>();

        public List<string> WithoutBoilingTempPeaks { get; private set; } = new List<string>();

        private Gost57975FractionParameters()
        {
        }

        /// <param name="peaks">Пики фракции (по одному на компонент); при isByTemperature - пики всех
        /// фракций, из них берутся пики с температурой начала кипения temperatureBeginFraction (Doubles.Value2)</param>
        /// <param name="isByTemperature">Фракция ТЯН: температура кипения пика - Doubles.Value5, иначе из эталона</param>
        public Gost57975FractionParameters(List<PeakWrapper> peaks, string name, string id, bool isByTemperature = false, double temperatureBeginFraction = double.NaN)
        {
            Name = name;
            TemperatureBeginFraction = temperatureBeginFraction;
            var fractionPeaks = isByTemperature
                ? peaks.Where(p => double.IsNaN(temperatureBeginFraction) ? double.IsNaN(p.Doubles.Value2) : p.Doubles.Value2.IsEqual(temperatureBeginFraction)).ToList()
                : peaks;

            if (isByTemperature && fractionPeaks.Any(p => (p.Strings?.Value0 ?? "").Contains("+")))
            {
                var withTemperature = fractionPeaks.Where(p => !double.IsNaN(p.Doubles.Value5)).ToList();
                if (withTemperature.Any())
                {
                    DefaultBoilingTemperature = withTemperature.Max(p => p.Doubles.Value5);
                    var last = withTemperature.FirstOrDefault(p => p.Doubles.Value5.IsEqual(DefaultBoilingTemperature) && !double.IsNaN(p.MolarMass(id)));
                    DefaultMolarMass = last?.MolarMass(id) ?? double.NaN;
                }
            }

            foreach (var peak in fractionPeaks)
            {
                var concMolar = peak.ConcMolar2.Value;
                var temperature = isByTemperature ? peak.Doubles.Value5 : peak.Extras.Value(id + "BoilingTemperature", double.NaN);
                var molarMass = peak.MolarMass(id, DefaultMolarMass);
                if (double.IsNaN(temperature) && !WithoutBoilingTempPeaks.Contains(peak.Name))
                    WithoutBoilingTempPeaks.Add(peak.Name);
                if (double.IsNaN(molarMass) && !WithoutMolarMassPeaks.Contains(peak.Name))
                    WithoutMolarMassPeaks.Add(peak.Name);
                SumConcMolar += concMolar;
                SumConcMass += peak.ConcMass2.Value;
                SumConcTemp += concMolar * temperature;
                SumConcMolarMass += concMolar * molarMass;
            }
        }

        /// <summary>
        /// Одна фракция из нескольких: суммы складываются, значения по умолчанию - самой тяжелой из них.
        /// </summary>
        public static Gost57975FractionParameters AdditionFractions(List<Gost57975FractionParameters> fractions)
        {
            var result = new Gost57975FractionParameters();
            foreach (var fraction in fractions)
            {
                result.SumConcMolar += fraction.SumConcMolar;
                result.SumConcMass += fraction.SumConcMass;
                result.SumConcMolarMass += fraction.SumConcMolarMass;
                result.SumConcTemp += fraction.SumConcTemp;
                result.WithoutMolarMassPeaks.AddRange(fraction.WithoutMolarMassPeaks.Except(result.WithoutMolarMassPeaks).ToList());
                result.WithoutBoilingTempPeaks.AddRange(fraction.WithoutBoilingTempPeaks.Except(result.WithoutBoilingTempPeaks).ToList());
            }
            var heaviest = fractions.Where(f => !double.IsNaN(f.DefaultBoilingTemperature)).OrderByDescending(f => f.DefaultBoilingTemperature).FirstOrDefault();
            if (heaviest != null)
            {
                result.DefaultBoilingTemperature = heaviest.DefaultBoilingTemperature;
                result.DefaultMolarMass = heaviest.DefaultMolarMass;
            }
            return result;
        }
    }

    public static class Gost57975DoubleExtension
    {
        /// <summary>
        /// double.IsNaN как расширение (вызывается в Gost57975_1_2017).
        /// </summary>
        public static bool IsNaN(this double value)
        {
            return double.IsNaN(value);
        }
    }
}
