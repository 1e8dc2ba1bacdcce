/*
 * Builds graduation (calibration) results for each component, held in PeakShape objects and their
 * CoeffGrad lists, which the methods change in place and usually return. Calibration peak tuples
 * are read from the chromatogram files on disk and attached to coefficients by peak name.
 * Sensitivity coefficients are then derived in three ways: linear K = C·V/A for K-controlled
 * shapes, a log-log regression for sulfur shapes, and, for the rest, either n-butane's average K
 * scaled by carbon count or the stored calibration function. The coefficients feed the equation
 * strings of the dependency table and the stability-control rows that compare measured
 * concentrations with standard ones. CalcKHydrocarbon reads nButane.KAver, and
 * PrepareForTableGradDependencies reads KAver, K0 and K1; of the shown methods, CalcK and
 * CalcKSulfurs set these fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Combine.Base;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Reference;
using Welnovel.ReportHelper;
using Welnovel.Analytic31.Combine.Properties;

namespace Welnovel.Analytic31.Combine.Calculations
{
    /// <summary>
    /// Коды, используемые в расчетах.
    /// </summary>
    public partial class MI_313939_31_665_2023
    {
        /// <summary>
        /// Выдать минимум-диапазон по концентрации.
        /// </summary>
        /// <param name="conc">Концентрация.</param>
        /// <returns>Мин-макс.</returns>
        private static List<double> GradStabControlMinMax(double conc)
        {
            // Returns a two-element list: index 0 is the lower bound and index 1 the upper bound
            // of the allowed band around conc.
            var list = new List<double>();
            double min, max;
            // Upper limits are inclusive, so conc 0.1 gives 0..0.2 and conc 1 gives 0.5..1.5. A
            // conc of 0.5 gives 0.25..0.75, and 5 gives 4.5..5.5.
            if (conc >= 0.001 & conc <= 0.1)
            {
                min = 0;
                max = conc * 2;
            }
            else if (conc > 0.1 & conc <= 1)
            {
                min = conc * 50 / 100;
                max = conc * 150 / 100;
            }
            else if (conc > 1 & conc <= 10)
            {
                min = conc * 90 / 100;
                max = conc * 110 / 100;
            }
            else if (conc > 10 & conc <= 50)
            {
                min = conc * 95 / 100;
                max = conc * 105 / 100;
            }
            else
            {
                // Covers values above 50 and every value no earlier test accepts: below 0.001,
                // zero, negatives and NaN (NaN fails every comparison). For example, 100 gives
                // 97..103 and 0.0005 gives 0.000485..0.000515.
                min = conc * 97 / 100;
                max = conc * 103 / 100;
            }
            list.Add(min);
            list.Add(max);
            return list;
        }

        /// <summary>
        /// Контроль стабильности градуировочной характеристики
        /// </summary>
        /// <param name="peakShapes">Список объектов PeakShape</param>
        /// <param name="reference">Reference</param>
        /// <param name="round">Округление</param>
        /// <returns>Информация для таблицы контроля стабильности</returns>
        public static List<GradStabilityControlWrMainn> MakeGradStabControlWrapper(List<PeakShape> peakShapes, 
                                                                                  ReferencePackage reference,
                                                                                  string round)
        {
            // One wrapper per shape, in input order. Shapes that share a Name get separate
            // wrappers.
            List<GradStabilityControlWrMainn> list = new List<GradStabilityControlWrMainn>();
            foreach (var shape in peakShapes)
            {
                list.Add(new GradStabilityControlWrMainn()
                {
                    Name = shape.Name,
                    Information = new List<ConcDeltas2>(),
                    PassportConcs = new List<double>()
                });
            }

            // Every wrapper whose Name equals the shape's name receives that shape's rows. With
            // two shapes named alike, each of their two wrappers gets the rows of both, and
            // PassportConcs keeps the value from the later shape.
            foreach (var shape in peakShapes)
            {
                // Called before the shape's InTable45 and TZDataTable45 are read further down in
                // this loop.
                GetDataFromTable(shape, Table45, 45, reference);
                foreach (var wrap in list)
                {
                    if (shape.Name == wrap.Name)
                    {
                        wrap.PassportConcs = shape.PassportGradConcs;
                        string units = "";
                        // The shape's PPFD flag picks the unit label. The measured value below is
                        // chosen by each coefficient's own PPFD flag.
                        if (shape.PPFD)
                        {
                            units = Resources.Mi2024ConcUnit;
                        }
                        else
                        {
                            units = Resources.Mi2024TabPGMol;
                        }

                        List<double> listConcStMol = new List<double>();
                        List<double> listDeltaMol = new List<double>();

                        foreach (var coeff in shape.CoeffsAnalysis)
                        {
                            listConcStMol.Add(coeff.ConcStandard);
                            listDeltaMol.Add(coeff.AbsoluteDelta);
                        }

                        // Distinct standard concentrations, kept in first-seen order. One group is
                        // built per value.
                        listConcStMol = listConcStMol.Distinct().ToList();
                        listDeltaMol = listDeltaMol.Distinct().ToList();

                        List<ConcDeltas1> listConcDeltas1 = new List<ConcDeltas1>();

                        foreach (var conc in listConcStMol)
                        {
                            listConcDeltas1.Add(new ConcDeltas1()
                            {
                                ConcSt = conc,
                                DeltaSt = new List<double>()
                            });
                        }

                        // Fills each group with the AbsoluteDelta of every coefficient whose
                        // ConcStandard equals the group's value. For example, coefficients (5,
                        // 0.1), (5, 0.1), (5, 0.2) and (10, 0.3) give the groups 5:[0.1, 0.2] and
                        // 10:[0.3] after the de-duplication below.
                        foreach (var coeff in shape.CoeffsAnalysis)
                        {
                            foreach (var concTuple in listConcDeltas1)
                            {
                                if (coeff.ConcStandard == concTuple.ConcSt)
                                {
                                    concTuple.DeltaSt.Add(coeff.AbsoluteDelta);
                                }
                            }
                        }

                        foreach (var concTuple in listConcDeltas1)
                        {
                            concTuple.DeltaSt = concTuple.DeltaSt.Distinct().ToList();
                        }

                        List<ConcDeltas2> listConcDeltas2 = new List<ConcDeltas2>();


                        // One output row per (ConcSt, DeltaSt) pair, so the example above yields
                        // three rows. Computed fields start at zero or empty and are filled in the
                        // next loops.
                        foreach (var concTuple in listConcDeltas1)
                        {
                            foreach (double deltaSt in concTuple.DeltaSt)
                            {
                                listConcDeltas2.Add(new ConcDeltas2()
                                {
                                    Name = shape.Name,
                                    RangeCgradCpasp = new List<double>(),
                                    CGrad = 0,
                                    PPFD = shape.PPFD,
                                    IsSulfur = shape.ControlToCalcSulfurK,
                                    Normative = 0,
                                    NormativeRound = new DeltaValueRounded(0, 0),
                                    Accuracy = 0,
                                    AccuracyRound = new DeltaValueRounded(0, 0),
                                    Acceptability = "",
                                    Units = units,

                                    ConcSt = concTuple.ConcSt,
                                    DeltaSt = deltaSt,
                                    C_Izm = 0,
                                    ConcMolarNonNormalized = new List<double>()
                                });
                            }
                        }
                        
                        // Each coefficient adds its measured concentration to every row whose
                        // ConcSt and DeltaSt equal its own. The tests use exact ==, so NaN keys
                        // never match.
                        List<double> listConcFirst = new List<double>();
                        foreach (var item in shape.CoeffsAnalysis)
                        {
                            foreach (var tuple in listConcDeltas2)
                            {
                                if (item.ConcStandard == tuple.ConcSt && item.AbsoluteDelta == tuple.DeltaSt)
                                {                               
                                    if (item.PPFD)
                                    {
                                        tuple.ConcMolarNonNormalized.Add(item.ConcMass);
                                    }
                                    else
                                    {
                                        tuple.ConcMolarNonNormalized.Add(item.ConcMolar);
                                    }
                                }
                            }
                            // Gathers the calibration concentrations of all non-rejected grad
                            // components from every coefficient of the shape. NaN values and
                            // values Common.IsNull flags are stored as 0.
                            foreach (var tuple in item.GradComponents)
                            {
                                if (!tuple.IsReject)
                                {
                                    double gradConc = tuple.CalibrationConcentration.Value;
                                    double gradDelta = tuple.CalibrationConcentration.Delta;

                                    if (double.IsNaN(gradConc) | Common.IsNull(gradConc))
                                        gradConc = 0;
                                    listConcFirst.Add(gradConc);
                                }
                            }
                        }
                        
                       
                        // C_Izm is the mean of the matched measurements, and Accuracy is its
                        // distance from the standard. For example, 4.9 and 5.1 against ConcSt 5.2
                        // give C_Izm 5.0 and Accuracy 0.2. An empty list gives 0/0, which is NaN
                        // in double arithmetic.
                        foreach (var tuple in listConcDeltas2)
                        {
                            tuple.C_Izm = tuple.ConcMolarNonNormalized.Sum()/tuple.ConcMolarNonNormalized.Count;
                            tuple.Accuracy = Math.Abs(tuple.C_Izm - tuple.ConcSt);
                            tuple.AccuracyRound = new DeltaValueRounded(tuple.Accuracy, tuple.Accuracy, 2);
                            
                        }
                        listConcFirst = listConcFirst.Distinct().ToList();
                        // Every row of the shape gets the first distinct calibration concentration
                        // in collection order, or 0 when none was gathered.
                        double cgrad = listConcFirst.FirstOrDefault();
                        foreach (var tuple in listConcDeltas2)
                        {
                            tuple.CGrad = cgrad;
                            // PPFD sulfur rows are tested first, so they use DeltaSt even when the
                            // shape is in table 45. Other table-45 rows use a percentage of C_Izm:
                            // TZDataTable45[2] = 4 with C_Izm 5.0 gives 0.2.
                            if (tuple.PPFD & tuple.IsSulfur)
                            {
                                tuple.Normative = tuple.DeltaSt;
                            }
                            else if (shape.InTable45)
                            {
                                tuple.Normative = 0.01 * shape.TZDataTable45[2] * tuple.C_Izm;
                            }
                            else
                            {
                                tuple.Normative = tuple.DeltaSt;
                            }
                            tuple.NormativeRound = new DeltaValueRounded(tuple.Normative, tuple.Normative, 2);
                            // The band is taken from the standard concentration, not from the
                            // measured one.
                            tuple.RangeCgradCpasp = GradStabControlMinMax(tuple.ConcSt);
                           
                            // Rows are judged only when a coefficient-calculation flag is set on
                            // the shape. The test compares the rounded values, and equal values
                            // pass.
                            if (shape.Calc213 | shape.Calc214 | shape.Calc215)
                            {
                                if (tuple.AccuracyRound.Value <= tuple.NormativeRound.Value)
                                {
                                    tuple.Acceptability = Resources.CommonAcceptable;
                                }
                                else
                                {
                                    tuple.Acceptability = Resources.CommonUnacceptable;
                                }
                            }
                            else
                            {
                                tuple.Acceptability = Resources.Gost34723NonControled;
                            }
                        }




                        wrap.Information.AddRange(listConcDeltas2);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Вспомогательный метод для функции GradLevelsMain.
        /// </summary>
        /// <param name="r1">Левая граница диапазона.</param>
        /// <param name="r2">Правая граница диапазона.</param>
        /// <param name="sequence">Полной диапазон значений.</param>
        /// <returns>Результат.</returns>
        private static List<double> GradLevelesRanges(double r1, double r2, List<double> sequence)
        {
            // Inclusive filter that keeps order and repeated values. GradLevelesMain relies on the
            // input being sorted, so the result is a contiguous run starting at r1.
            List<double> list = new List<double>();
            foreach (var value in sequence)
            {
                if (value >= r1 && value <= r2)
                {
                    list.Add(value);
                }
            }
            return list;
        }

        /// <summary>
        /// Вспомогательный метод для функции GradLevelsMain.
        /// </summary>
        /// <param name="collectionCV">Коллекция данных концентрации ГОСО.</param>
        /// <param name="r2">Правая граница диапазона.</param>
        /// <returns>Результат.</returns>
        private static int GradLevelsFindIndexR2(List<double> collectionCV, double r2)
        {
            // Exact-match search. The caller always passes an element taken from collectionCV, so
            // the value is present.
            return collectionCV.LastIndexOf(r2);
        }

        /// <summary>
        /// Функция, трансформирующая полный список значений concGrad в лист листов, где каждый внутренний лист правильно разделен по диапазонам.
        /// </summary>
        /// <param name="pS">Объект пика.</param>
        /// <param name="collectionCV">Коллекция данных концентрации ГОСО.</param>
        /// <param name="collectionCVRange">Рабочая переменная.</param>
        private static void GradLevelesMain(PeakShape pS, List<double> collectionCV, List<List<double>> collectionCVRange)
        {
            // Needs a non-empty list sorted ascending (CalcKSulfurs sorts it first). Each band
            // starts at the first unconsumed value r1 and takes every value up to r1·1.1.
            // collectionSkip first refers to the same list as collectionCV and later to re-skipped
            // copies of it.
            var collectionSkip = new List<double>();
            collectionSkip = collectionCV;
            int indexToSkip = 0;
            double r1 = collectionSkip[0];
            double r2 = collectionSkip[0] * 1.1;
            do
            {
                r1 = collectionSkip[0];
                r2 = collectionSkip[0] * 1.1;
                var tempRange = GradLevelesRanges(r1, r2, collectionSkip);
                collectionCVRange.Add(tempRange);
                // The last occurrence of the band's last value is found, so repeats of that value
                // stay in this band and the index is one past the last copy.
                int indexR2 = GradLevelsFindIndexR2(collectionSkip, tempRange.Last()) + 1;//Index находится exclusive правой границы.
                // indexR2 is relative to collectionSkip, so adding indexToSkip gives the absolute
                // start of the next band. Once that start is at or past Count-1, at most one value
                // remains and it becomes a final band of its own. Example: [1, 1.05, 1.2, 1.3, 2,
                // 2.1, 3] gives [1, 1.05], [1.2, 1.3], [2, 2.1], [3].
                if (indexToSkip + indexR2 >= collectionCV.Count - 1)
                {
                    var lastRange = collectionCV.Skip(indexToSkip + indexR2).ToList();
                    if (lastRange.Count > 0)
                    {
                        collectionCVRange.Add(lastRange);
                    }
                    break;
                }
                else
                {
                    indexToSkip += indexR2;
                }
                // Stops before Skip can produce an empty list, which would make collectionSkip[0]
                // throw on the next pass.
                if (indexToSkip >= collectionCV.Count - 1)
                {
                    break;
                }
                collectionSkip = collectionCV.Skip(indexToSkip).ToList();//Выкидываем уже рассчитанные элементы.
            } while (r2 < collectionCV.Last());
        }
        
        /// <summary>
        /// Получить кортежи постоянных пиков хроматограммы.
        /// </summary>
        /// <param name="package">Пакет хроматограммы.</param>
        /// <returns>Список PeakTuple.</returns>
        public static List<PeakTuple> MiGetPeakTuples(ChromatogramPackage package)
        {
            List<PeakTuple> dynamicPeakTuples = new List<PeakTuple>();
            // Each permanent peak of each channel is expanded by PeakTuple.ParallelPeaks for
            // calibration purpose, and all resulting tuples are collected together.
            foreach (var c in package.Chromatogram.Channels)
            {
                foreach (var peak in c.Peaks.Where(p => p.IsPermanent))
                {
                    var peakTuples = PeakTuple.ParallelPeaks(peak, c, package, ChromatogramPurpose.Calibration);
                    dynamicPeakTuples.AddRange(peakTuples);
                }
            }
            return dynamicPeakTuples.ToList();
        }

        /// <summary>
        /// Метод, выбирающий тьюплы пиков из всех пробирок ГСО.
        /// </summary>
        /// <param name="data">СombineData.</param>
        /// <returns>Список тьюплов.</returns>
        private static List<PeakTuple> GetGraduationData(CombineData data)
        {
            List<PeakTuple> list = new List<PeakTuple>();
            // Paths come from every chromatogram provider of the package with the prefix removed.
            // Paths without a file are skipped without an error, and each existing file is
            // deserialized as a full package.
            foreach (var path in data.Package.AllChromatograms.Select(c => Utils.UnPrefix(c.Provider)).ToArray())
            {
                if (File.Exists(path))
                {
                    ChromatogramPackage packadge = ChromatogramPackageSerializer.Deserialize(
                        path, ChromatogramPackageDepth.FullPackage);

                    List<PeakTuple> tuples = MiGetPeakTuples(packadge);
                    list.AddRange(tuples);
                }
            }
            return list;
        }
        
        /// <summary>
        /// Добавление данных по градуировкам
        /// </summary>
        /// <param name="peaksShapes">Массив пиков</param>
        /// <param name="data">Хромы</param>
        private static List<PeakShape> AddGraduationData(List<PeakShape> peaksShapes, CombineData data)
        {
            // A tuple goes to every coefficient, in any shape, whose Name equals its peak's name.
            // Tuples without a Peak are ignored, and coefficients with no match keep their
            // existing list.
            List<PeakTuple> list = GetGraduationData(data);
            foreach (var peakShape in peaksShapes)
            {
                foreach (var coeff in peakShape.CoeffsAnalysis)
                {
                    foreach (var peakTuple in list)
                    {
                        if (peakTuple.Peak != null)
                        {
                            if (coeff.Name == peakTuple.Peak.Name)
                            {
                                coeff.GradComponents.Add(peakTuple);
                            }
                        }
                    }
                }
            }
            foreach (var peakShape in peaksShapes)
            {
                foreach (var coeff in peakShape.CoeffsAnalysis)
                {
                    // OrderBy is a stable sort, so tuples from the same chromatogram number keep
                    // their collection order.
                    coeff.GradComponents = coeff.GradComponents.OrderBy(n => n.Chromatogram.Number).ToList();
                }
            }
            return peaksShapes;
        }

        /// <summary>
        /// Создать класс настроек.
        /// </summary>
        /// <param name="settings">Настройки общие.</param>
        /// <returns>Настройки.</returns>
        private static Mi2024Settings CreateSettings(CombineSettings settings)
        {
            // Each option is read from the calculation settings under _calcName and falls back to
            // the default given as the last argument when not found. Rounding defaults to "F5".
            var result = new Mi2024Settings()
            {
                CalculateType = CombineBase.GetValue<Mi2024CalculateType>(settings.Calculations, _calcName, CommonCalculationConst,
                    Mi2024CalculateType.Composition),

                StableGradControl = CombineBase.GetValue<bool>(settings.Calculations, _calcName, Mi2024NeedGradStabilityControlConst,
                    true),

                QualityControl = CombineBase.GetValue<Mi2024QualityControl>(settings.Calculations, _calcName, Mi2024QualityControlConst,
                    Mi2024QualityControl.Accuracy),

                UncertaintyOMR = CombineBase.GetValue<Mi2024UncertaintyOMR>(settings.Calculations, _calcName,
                    Mi2024UncertaintyOMRConst, Mi2024UncertaintyOMR.NoCalc),

                CalcResolution = CombineBase.GetValue<bool>(settings.Calculations, _calcName, Mi2024IsNeedCalcResolutionConst,
                    false),

                DeleteOxygen = CombineBase.GetValue<bool>(settings.Calculations, _calcName, Mi2024DeleteOxygenConst,
                    false),
                
                Round = CombineBase.GetValue<string>(settings.Calculations, _calcName, "CommonRounding",
                    "F5"),
            };

            //раздел Отчета
            var report = CombineBase.GetValue<string>(settings.Calculations, _calcName, "CommonReportSections", "");
            
            // The stored value can be the localized "show all" text or the raw resource key.
            // Either one turns on all six tables.
            if (report == Resources.CommonReportShowAll || report == "CommonReportShowAll")
            {
                result.PassportGradTableShow = true;
                result.AcceptGradCoeffsTableShow = true;
                result.GradDependenciesTableShow = true;
                result.StableGradControlShow = true;
                result.NormSampleCompTableShow = true;
                result.QualityControlTableShow = true;
            }
            else
            {
                // Otherwise each table is switched on when the stored text contains its title, so
                // one string can list several sections.
                if (report.Contains(Resources.Mi2024TablePassportGrad))
                {
                    result.PassportGradTableShow = true;
                }
                if (report.Contains(Resources.Mi2024TableAcceptGradCoeffs))
                {
                    result.AcceptGradCoeffsTableShow = true;
                }
                if (report.Contains(Resources.Mi2024TableGradDependencies))
                {
                    result.GradDependenciesTableShow = true;
                }
                // The GSO sample-check section turns on the stability-control table.
                if (report.Contains(Resources.Mi2024TableGSOSampleCheck))
                {
                    result.StableGradControlShow = true;
                }
                if (report.Contains(Resources.Mi2024TableNormSampleComp))
                {
                    result.NormSampleCompTableShow = true;
                }
                if (report.Contains(Resources.Mi2024TableQualityControl))
                {
                    result.QualityControlTableShow = true;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Получить коэффициенты градуировани.
        /// </summary>
        /// <param name="func">Функция.</param>
        /// <returns>Коэффициенты.</returns>
        private static List<double> GetCalibrationCoeffs(CalibrationFunction func)
        {
            List<double> result = new List<double>();

            // Type pattern cases do not match null, so a null function or an unlisted type returns
            // an empty list. Polynomial functions give all their K values, the other two give one.
            switch (func)
            {
                case PolynomialCalibrationFunction polynomial:
                    result.AddRange(polynomial.K);
                    break;
                case AverageCalibrationFunction average:
                    result.Add(average.K);
                    break;
                case TabularCalibrationFunction tabular:
                    result.Add(tabular.K);
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Рассчитывает коэффициент чувствительности и его относительные отклонения, если необходимо
        /// </summary>
        /// <param name="peaksShapes">Список градуируемых компонентов</param>
        /// <returns>Список градуируемых компонентов</returns>
        private static List<PeakShape> CalcK(List<PeakShape> peaksShapes)
        {
            // Only K-controlled shapes are computed, and only coefficients with positive
            // concentration and area count. For example, C 2, V 0.5 and A 400 give K 0.0025. With
            // AbsoluteDelta 0.04, NormativeGrad = 0.04/2·100 = 2 (%).
            foreach (var peakShape in peaksShapes)
            {
                if (peakShape.ControlToCalcK)
                {
                    foreach (var grad in peakShape.Coeffs)
                    {
                        if ((grad.ConcStandard > 0) & (grad.Area > 0))
                        {
                            grad.K = grad.ConcStandard * grad.V / grad.Area;
                            grad.Calc213 = true;
                            peakShape.CoeffsOnly.Add(grad.K);
                            grad.NormativeGrad = grad.AbsoluteDelta / grad.ConcStandard * 100;
                            peakShape.NormativesGradOnly.Add(grad.NormativeGrad);
                        }
                    }
                }
            }
            // The spread is the max-min range as a percentage of the mean K. The strictest
            // (smallest) per-point normative is the limit.
            foreach (var peakShape in peaksShapes)
            {
                if (peakShape.ControlToCalcK & peakShape.CoeffsOnly.Count != 0)
                {
                    peakShape.KMax = peakShape.CoeffsOnly.Max();
                    peakShape.KMin = peakShape.CoeffsOnly.Min();
                    peakShape.KAver = peakShape.CoeffsOnly.Average();
                    peakShape.RangeGrad = (peakShape.KMax - peakShape.KMin) / peakShape.KAver * 100;
                    peakShape.NormativeGrad = peakShape.NormativesGradOnly.Min();
                    // Both values are rounded to two significant figures through "G2" text before
                    // comparing, so 3.456 becomes 3.5. Example: K 0.0024, 0.0025, 0.0026 gives 8
                    // %, which is unacceptable against a 2 % limit.
                    var rangeGradStr = Convert.ToDouble(peakShape.RangeGrad.ToString("G2"));
                    var normativeGradStr = Convert.ToDouble(peakShape.NormativeGrad.ToString("G2"));
                    if (rangeGradStr <= normativeGradStr)
                    {
                        peakShape.AcceptabilityGrad = Resources.CommonAcceptable;
                    }
                    else
                    {
                        peakShape.AcceptabilityGrad = Resources.CommonUnacceptable;
                    }
                }
            }

            return peaksShapes;
        }

        /// <summary>
        /// Подготовит часть таблицы 34.
        /// </summary>
        /// <param name="peaksShapes">Коэффициенты градуировок.</param>
        /// <param name="round">Округление.</param>
        /// <returns>Общая логика: является ли формула полиномом.</returns>
        private static bool PrepareForTableGradDependencies(List<PeakShape> peaksShapes, string round)
        {
            //заполнили значения уравнений
            var toFormat = round;
            // The round's first character is replaced by "E" everywhere it occurs, so "F5" becomes
            // "E5" and the K values print in exponential notation. "R" is left unchanged.
            if (round != "R")
            {
                toFormat = round.Replace(round[0].ToString(), "E");
            }
            
            var result = false;
            // ongly is declared outside the shape loop, so once set to true it stays true for all
            // later shapes.
            bool ongly = false;
            foreach (var peakShape in peaksShapes)
            {
                var only = false;
                foreach (var grad in peakShape.Coeffs)
                {
                    // K-controlled shapes show the shape's average K in every equation. Otherwise
                    // each coefficient shows its own K, in log form when a second coefficient Kk
                    // exists.
                    if (peakShape.ControlToCalcK)
                    {
                        grad.Equation = string.Format("X = ({0}) · A / q",
                            peakShape.KAver.ToString(toFormat));
                    }
                    else
                    {
                        if (double.IsNaN(grad.Kk))
                        {
                            grad.Equation = string.Format("X = ({0}) · A / q",
                                grad.K.ToString(toFormat));
                        }
                        else
                        {
                            grad.Equation = string.Format("LgA = {0} + {1} · Lg(C·q)",
                                grad.K.ToString(toFormat),
                                grad.Kk.ToString(toFormat));
                        }
                        // only marks a shape with a coefficient whose K came from a stored
                        // function rather than from the n-butane rule or the sulfur regression.
                        if (!grad.Calc214 & !(peakShape.ControlToCalcSulfurK))
                        {
                            only = true;
                        }
                    }
                    // For sulfur shapes this overwrites the equation set above with the regression
                    // coefficients K0 and K1.
                    if (peakShape.ControlToCalcSulfurK)
                    {
                        grad.Equation = string.Format("LgA = {0} + {1} · Lg(C·q)",
                            peakShape.K0.ToString(toFormat),
                            peakShape.K1.ToString(toFormat));
                    }
                    else if (!grad.Calc214 & !(peakShape.ControlToCalcK))
                    {
                        only = true;
                    }
                    peakShape.Equations.Add(grad.Equation);
                }

                if (only == true)
                {
                    // A flagged shape makes the result true unless it has exactly one sensitivity
                    // coefficient.
                    ongly = peakShape.CoeffsOnly.Count == 1 ? false : true;
                }
                result = ongly | result;
                //убраем дублиаты
                peakShape.Equations = peakShape.Equations.Distinct().ToList();
            }

            // If every shape ends with a single distinct equation, the result is false whatever
            // the flags said.
            if(peaksShapes.All(c => c.Equations.Count == 1))
            {
                result = false;
            }

            return result;
        }
        
        /// <summary>
        /// Рассчитывает сернисты соединения
        /// </summary>
        /// <param name="peaksShapes">Список градуируемых компонентов</param>
        /// <param name="errors">Список ошибок</param>
        /// <returns>Список градуируемых компонентов</returns>
        private static List<PeakShape> CalcKSulfurs(List<PeakShape> peaksShapes, List<string> errors)
        {
            // Names of sulfur shapes that lack enough calibration levels are collected here. They
            // are reported in one formatted message added to the shared errors list.
            var errorsList = new List<string>();
            foreach (var peakShape in peaksShapes)
            {
                if (peakShape.ControlToCalcSulfurK)
                {
                    // With fewer than two distinct calibration concentrations no regression is
                    // attempted, and the shape is marked NoEquation.
                    if (peakShape.GradSulfursConcCol.Distinct().ToList().Count <= 1)
                    {
                        errors.Add(Resources.Mi2024TabGDMessageCLess2);
                        peakShape.NoEquation = true;
                    }
                    else
                    {
                        // At least five values are needed. They are sorted, split into 10 % bands,
                        // and the shape's name is recorded when there are fewer than five bands or
                        // any band holds fewer than three values.
                        if (peakShape.CollectionCV.Count >= 5)
                        {
                            peakShape.CollectionCV = peakShape.CollectionCV.OrderBy(n => n).ToList();
                            var collectionCVRange = new List<List<double>>();
                            GradLevelesMain(peakShape, peakShape.CollectionCV, collectionCVRange);
                            //collectionCVRange - нужное значение.
                            if (collectionCVRange.Count < 5)
                            {
                                errorsList.Add(peakShape.Name);
                            }
                            var collectionCVRangeLess3 = collectionCVRange.Where(c => c.Count < 3).ToList();
                            if (collectionCVRangeLess3.Count > 0)
                            {
                                errorsList.Add(peakShape.Name);
                            }
                        }
                        else
                        {
                            errorsList.Add(peakShape.Name);
                        }
                        // The ratio check adds a warning when the largest concentration is more
                        // than 10 times the smallest. The regression still runs.
                        peakShape.SulfCgradMax = peakShape.GradSulfursConcCol.Max();
                        peakShape.SulfCgradMin = peakShape.GradSulfursConcCol.Min();
                        if (peakShape.SulfCgradMax / peakShape.SulfCgradMin > 10)
                        {
                            errors.Add(Resources.Mi2024TabGDMessageC10MinMax);
                        }
                        // The sums start from the XAver and YAver values already stored on the
                        // shape before they are divided by the coefficient count.
                        foreach (var grad in peakShape.Coeffs)
                        {
                            grad.X = Math.Log10(grad.ConcStandard * grad.V);
                            grad.Y = Math.Log10(grad.Area);
                            peakShape.XAver = peakShape.XAver + grad.X;
                            peakShape.YAver = peakShape.YAver + grad.Y;
                        }

                        peakShape.XAver = peakShape.XAver / peakShape.Coeffs.Count;
                        peakShape.YAver = peakShape.YAver / peakShape.Coeffs.Count;

                        double up = 0;
                        double down = 0;

                        foreach (var grad in peakShape.Coeffs)
                        {
                            up = up + (grad.X - peakShape.XAver) * grad.Y;
                            down = down + Math.Pow(grad.X - peakShape.XAver, 2);
                            grad.Calc215 = true;
                        }

                        // Least-squares slope and intercept of lg A against lg(C·V). Example:
                        // points (C·V 1, A 100) and (10, 1000) give X 0,1 and Y 2,3; means 0.5 and
                        // 2.5; up 0.5 and down 0.5, so K1 = 1 and K0 = 2.
                        peakShape.K1 = up / down;
                        peakShape.K0 = peakShape.YAver - peakShape.K1 * peakShape.XAver;
                    }
                    
                    // errorsList is kept across shapes. Each later sulfur shape with problems
                    // re-adds a message naming all shapes recorded so far, and only exact
                    // duplicates are removed below.
                    if (errorsList.Count > 0)
                    {
                        errorsList = errorsList.Distinct().ToList();
                        var message = string.Format(Resources.Mi2024TabGDMessageCLess35,
                                  string.Join(", ", errorsList));
                        errors.Add(message);
                    }
                }
                // Runs after every shape, sulfur or not. It removes repeated messages in place and
                // keeps the first-occurrence order.
                var distinctErrors = errors.Distinct().ToList();
                errors.Clear();
                errors.AddRange(distinctErrors);
            }
            return peaksShapes;
        }

        /// <summary>
        /// Рассчитывает углеводороды компонентов
        /// </summary>
        /// <param name="peaksShapes">Список компонентов</param>
        /// <param name="nButane">Н-бутан</param>
        /// <returns>Список раскладок</returns>
        private static List<PeakShape> CalcKHydrocarbon(List<PeakShape> peaksShapes, PeakShape nButane)
        {
            // n-butane's own calculation peaks are used to find its peak in the same chromatogram
            // as each component coefficient.
            var peaks = nButane.PeaksCalc;

            foreach (var peakShape in peaksShapes)
            {
                // Shapes that are neither K-controlled nor sulfur-controlled get a new coefficient
                // list, one entry per calculation peak. A zero concentration or delta is stored as
                // NaN, and Kk starts as NaN.
                if (!peakShape.ControlToCalcK & !peakShape.ControlToCalcSulfurK)
                {
                    peakShape.Coeffs = new List<CoeffGrad>();
                }

                foreach (var peak in peakShape.PeaksCalc)
                {
                    
                    if (!peakShape.ControlToCalcK & !peakShape.ControlToCalcSulfurK)
                    {
                        peakShape.Coeffs.Add(new CoeffGrad()
                        {
                            Name = peak.Name,
                            ChromNumber = peak.ChromNumber,
                            ChromDate = peak.ChromDate,
                            ConcStandard = peak.ConcStandard.Value == 0 ? double.NaN: peak.ConcStandard.Value,
                            AbsoluteDelta = peak.ConcStandard.Delta == 0 ? double.NaN : peak.ConcStandard.Delta,
                            Formula = new ChemFormulaInfo(peak.Formula(Id)),
                            Function = peak.Function,
                            Detector = peak.Detector,
                            Area = peak.Area,
                            K = 0,
                            Kk = double.NaN,
                            V = peak.Volume,
                            Calc213 = false,
                            Calc214 = false,
                            Calc215 = false,
                            Equation = "",
                            GradComponents = new List<PeakTuple>(),
                            NormativeGrad = 0,
                            OrdinalNumber = peak.OrdinalNumber,
                            X = 0,
                            Y = 0,
                            ConcMass = 0,
                            ConcMolar = 0,
                            ConcMolarNorm = 0,
                            OtherIsPPFD = false,
                            IsSulfurs3NoPPFD = false
                        });
                    }
                }
            }

            foreach (var peakShape in peaksShapes)
            {
                // Same shape selection as above: only the rebuilt, function-based shapes are
                // processed. NoMakeGrad is set on every path.
                if (!(peakShape.ControlToCalcK | peakShape.ControlToCalcSulfurK))
                {
                    foreach (var peakShapes in peakShape.Coeffs)
                    {
                        //10.11 Переменные
                        if (peakShapes.Formula.IsHydrocarbon & nButane.Name != "")
                        {
                            peakShape.NoMakeGrad = true;

                            var peakPar = peaks.Where(n=>n.ChromNumber == peakShapes.ChromNumber)
                                .FirstOrDefault();
                            //8 Определить для расчета используемых градуировочные коэффициенты, по формуле (39)
                            var chemFormula = peakShape.PeaksCalc.FirstOrDefault().ChemFormula.AtomCount("C");
                            var h = peakShape.PeaksCalc.FirstOrDefault().ChemFormula.AtomCount("H");
                            var calK = GetCalibrationCoeffs(peakShapes.Function);
                            // peakPar is null when n-butane has no peak in the same chromatogram;
                            // the component then does not take the n-butane K.
                            if (chemFormula >= 5 & chemFormula <= 8 & peakShapes.Area > 0 && peakPar != null && peakShapes.Detector == peakPar.Detector & calK.Count == 0)
                            {
                                // Scales n-butane's four-carbon average K by carbon count. For
                                // example, KAver 0.002 gives pentane (5 C) 0.0016 and hexane (6 C)
                                // about 0.00133.
                                var sensitivityCoefficient = nButane.KAver;
                                peakShapes.K = (sensitivityCoefficient * 4) / chemFormula;
                                peakShapes.Calc214 = true;
                                peakShape.CoeffsOnly.Add(peakShapes.K);
                            }
                            //8,9 + 10.11 Даные
                            else
                            {
                                // Otherwise K is the stored function's first coefficient, and a
                                // second one becomes Kk. Every stored coefficient is added to
                                // CoeffsOnly.
                                peakShape.NoMakeGrad = true;
                                var collectK = GetCalibrationCoeffs(peakShapes.Function);
                                peakShapes.K = GetCalibrationCoeffs(peakShapes.Function).FirstOrDefault();
                                if (collectK.Count > 1)
                                {
                                    peakShapes.Kk = collectK[1];
                                }
                                peakShape.CoeffsOnly.AddRange(collectK);

                            }
                        }
                        //10.11 Постоянные
                        else
                        {
                            peakShape.NoMakeGrad = true;
                            var collectK = GetCalibrationCoeffs(peakShapes.Function);
                            peakShapes.K = GetCalibrationCoeffs(peakShapes.Function).FirstOrDefault();
                            if (collectK.Count > 1)
                            {
                                peakShapes.Kk = collectK[1];
                            }
                            peakShape.CoeffsOnly.AddRange(collectK);
                        }
                    }

                    // Duplicate coefficient values are removed per shape, which is why repeated
                    // stored functions count once.
                    peakShape.CoeffsOnly = peakShape.CoeffsOnly.Distinct().ToList();
                }
            }
            return peaksShapes;
        }
    }
}
