/*
 * Collects one concentration value per spiked chromatogram and one per blank chromatogram for a
 * named component, and carries the detection-limit statistics computed from them. MDLExtension
 * creates one component per peak name and feeds it through AddInfo and AddBlankInfo. It then calls
 * FillZero to add entries for chromatograms that have none, and only then fills in the statistics.
 * Both lists hold MDLChromatogramInfo entries built by the same helper; they differ only in which
 * list receives them.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Model = Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.MDL
{
    public class MDLComponent
    {
        public MDLComponent()
        {
            // Both lists start empty rather than null, so the add methods and FillZero can append
            // without checks.
            Infos = new List<MDLChromatogramInfo>();
            BlankInfos = new List<MDLChromatogramInfo>();
        }

        //Заданное концентрациeй в пробах (конц.)
        public double ConcentrationPredefined { get; set; }
        //Сред. знач. обнар. (конц.)
        public double XMid { get; set; }
        //Ед. изм. конц.
        public string Unit { get; set; }
        //Название компонента
        public string Name { get; set; }
        //Сред. квадр. отклонение обнар.
        public double Ss { get; set; }
        //Пределы обнар. (MDL) обнар.
        public double MDLs { get; set; }
        //Сред. квадр. отклонеине фона
        public double Sb { get; set; }
        //Пределы обнар. (MDL) фона
        public double MDLb { get; set; }
        //Пределы обнар. (MDL)
        public double MDL { get; set; }
        //Верхняя граница обнар.
        public SLVals HSL { get; set; }
        //Нижняя граница обнар.
        public SLVals LSL { get; set; }
        //Верхняя разность абс.
        public double HRPIR { get; set; }
        //Абсолютная разность (верхняя)
        public double UPIR { get; set; }
        //Абсолютная разность (нижняя)
        public double LPIR { get; set; }
        //Отнош. сигнал-шум (в обнар.)
        public double SN { get; set; }
        //Извлечение компонентов (в обнар.)
        public double Recovery { get; set; }
        //Относит. стандарт. отклонение (в обнар.)
        public double RSD { get; set; }

        /// <summary>
        /// Entries for spiked chromatograms where a peak of this name was found, plus those
        /// FillZero adds; SubCalc reads them for XMid, Ss and MDLs.
        /// </summary>
        public List<MDLChromatogramInfo> Infos { get; set; }
        /// <summary>
        /// Same as Infos, but for Baseline-purpose chromatograms; these feed Sb, MDLb and MDL.
        /// </summary>
        public List<MDLChromatogramInfo> BlankInfos { get; set; }

        public void AddInfo(Peak peak, Model.Chromatogram chromatogram)
        {
            InternalAddInfo(Infos, peak, chromatogram);
        }

        public void AddBlankInfo(Peak peak, Model.Chromatogram chromatogram)
        {
            InternalAddInfo(BlankInfos, peak, chromatogram);
        }

        /// <summary>
        /// Stores the chromatogram's id and number with the peak's calculated concentration from
        /// Calculation, not the peak's set Concentration that FillZero reads.
        /// </summary>
        private void InternalAddInfo(List<MDLChromatogramInfo> list, Peak peak, Model.Chromatogram chromatogram)
        {
            var chromInfo = new MDLChromatogramInfo();
            chromInfo.ChromatogramId = chromatogram.GetId();
            chromInfo.ChromatogramNumber = chromatogram.Number;
            chromInfo.Concentration = peak.Calculation.Concentration.Value;
            list.Add(chromInfo);
        }

        /// <summary>
        /// Must run after every AddInfo and AddBlankInfo call and before the statistics are
        /// computed. spikeChroms needs at least one element because index 0 is read; Calculate
        /// guarantees at least 7.
        /// </summary>
        public void FillZero(Model.Chromatogram[] spikeChroms, Model.Chromatogram[] blankChroms)
        {
            // The set concentration and unit come from the first spiked chromatogram's peak of
            // this name. If there is no such peak, ConcentrationPredefined stays 0, which Calc
            // treats as not applicable for HSL and LSL.
            var first = spikeChroms[0].AllPeaks(true).FirstOrDefault(a => a.Name == Name);
            if (first != null)
            {
                ConcentrationPredefined = first.Concentration.Value;
                Unit = first.Concentration.Unit;
            }
            InternalFillZero(Infos, spikeChroms);
            InternalFillZero(BlankInfos, blankChroms);
        }

        private void InternalFillZero(List<MDLChromatogramInfo> list, Model.Chromatogram[] chromatograms)
        {
            // Shortcut: equal counts are taken to mean that every chromatogram already has an
            // entry, so no id lookups are done.
            if (list.Count == chromatograms.Length)
                return;
            foreach (var chromatogram in chromatograms)
            {
                // Chromatograms are matched by GetId, not by number.
                var chromInfo = list.FirstOrDefault(a => a.ChromatogramId == chromatogram.GetId());
                // A chromatogram with no entry gets one built from a default Peak, so it still
                // adds one value to the count, mean and deviation.
                if (chromInfo == null)
                    InternalAddInfo(list, new Peak(), chromatogram);
            }
        }
    }
}
