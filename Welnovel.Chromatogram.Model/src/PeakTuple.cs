using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.Model
{
    /// <summary>Пик вместе с его каналом и хроматограммой</summary>
    public class PeakTuple
    {
        /// <summary>Пик; null, если в хроматограмме такого пика нет</summary>
        public Peak Peak { get; set; }

        public Channel Channel { get; set; }

        public Chromatogram Chromatogram { get; set; }

        /// <summary>Хроматограмма отбракована</summary>
        public bool IsReject { get { return Chromatogram != null && Chromatogram.IsReject; } }

        /// <summary>Отклик пика</summary>
        public double Response { get { return Peak.Response(); } }

        /// <summary>Градуировочное количество пика</summary>
        public DeltaValue CalibrationQuantity { get { return Peak.CalibrationQuantity(Chromatogram.Sample); } }

        /// <summary>Градуировочная концентрация пика</summary>
        public DeltaValue CalibrationConcentration { get { return Peak.CalibrationConcentration(); } }

        // Члены пика, которые отчёт Report2 (Welnovel.Chromatogram.Report2.Process) читает у кортежа по путям из своих настроек
        // ("PeaksResultParam.Name", "PeaksResultParam.Calculation.Area", "PeaksResultParam.Time"...)
        public string Name { get { return Peak.Name; } }
        public double OrdinalNumber { get { return Peak.OrdinalNumber; } }
        public string Group { get { return Peak.Group; } }
        public string Standard { get { return Peak.Standard; } }
        public PeakRetention Retention { get { return Peak.Retention; } }
        public PeakConcentration Concentration { get { return Peak.Concentration; } }
        public PeakCalculation Calculation { get { return Peak.Calculation; } }
        public PeakCalculation2 Calculation2 { get { return Peak.Calculation2; } }
        public CalibrationFunction CalibrationFunc { get { return Peak.CalibrationFunc; } }
        public TenValues<double> Doubles { get { return Peak.Doubles; } }
        public TenValues<double> FormulaResult { get { return Peak.FormulaResult; } }
        public TenValues<string> Strings { get { return Peak.Strings; } }
        public double Time { get { return Peak.Calculation.Time; } }
        public string Detector { get { return Channel.Name; } }

        /// <summary>Площадь, процент площади и концентрация группы пика в его хроматограмме; NaN для пика вне группы</summary>
        public double GroupArea { get { return GroupSum(p => p.Calculation.Area); } }
        public double GroupAreaPercent { get { return GroupSum(p => p.Calculation.AreaPercent); } }
        public double GroupConc { get { return GroupSum(p => p.Calculation.Concentration.Value); } }

        double GroupSum(System.Func<Peak, double> value)
        {
            return string.IsNullOrEmpty(Peak.Group) ? double.NaN
                : Chromatogram.Channels.SelectMany(c => c.Peaks).Where(p => p.Group == Peak.Group).Sum(value);
        }

        /// <summary>
        /// Одноимённые пики того же канала во всех хроматограммах пакета с заданной целью; для
        /// хроматограммы без такого пика Peak равен null; без пакета (калибровка None) пусто.
        /// </summary>
        public static IEnumerable<PeakTuple> ParallelPeaks(Peak peak, Channel channel, ChromatogramPackage package, ChromatogramPurpose purpose)
        {
            if (package == null)
                yield break;
            foreach (var chromatogram in package.GetChromatograms(purpose))
            {
                var parallelChannel = chromatogram.Channels[channel];
                yield return new PeakTuple
                {
                    Peak = parallelChannel == null ? null : parallelChannel.Peaks[peak],
                    Channel = parallelChannel,
                    Chromatogram = chromatogram
                };
            }
        }

        /// <summary>Пики хроматограммы, входящие в группу с именем пика группы</summary>
        public static IEnumerable<PeakTuple> GroupPeaks(Peak groupPeak, Chromatogram chromatogram)
        {
            return from channel in chromatogram.Channels
                   from peak in channel.Peaks
                   where peak.Group == groupPeak.Name
                   select new PeakTuple { Peak = peak, Channel = channel, Chromatogram = chromatogram };
        }

        /// <summary>Пики групп хроматограммы: площадь, высота и концентрация суммируются по группе</summary>
        public static IEnumerable<Peak> Groups(Chromatogram chromatogram)
        {
            return from channel in chromatogram.Channels
                   from peak in channel.Peaks
                   where !string.IsNullOrEmpty(peak.Group)
                   group peak by peak.Group into g
                   select new Peak
                   {
                       Name = g.Key,
                       Calculation = new PeakCalculation
                       {
                           Area = g.Sum(p => p.Calculation.Area),
                           Height = g.Sum(p => p.Calculation.Height),
                           Concentration = DeltaValue.Sum(g.Select(p => p.Calculation.Concentration))
                       },
                       Calculation2 = new PeakCalculation2
                       {
                           Area = g.Sum(p => p.Calculation2.Area),
                           Height = g.Sum(p => p.Calculation2.Height),
                           Concentration = DeltaValue.Sum(g.Select(p => p.Calculation2.Concentration))
                       }
                   };
        }
    }
}
