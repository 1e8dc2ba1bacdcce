using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welnovel.Analytic31.MSDNoise.Properties;

namespace Welnovel.Analytic31.MSDNoise
{
    /// <summary>
    /// Класс для вычисления сигнал/шум.
    /// </summary>
    public class SignalNoiseCalculator
    {
        #region Private Variables
        /// <summary>
        /// Максимальная высота пика (площадь)
        /// </summary>
        private double _maxHeight;

        /// <summary>
        /// Общая интенсивность ионов в массдиапазонах.
        /// </summary>
        private ArrayList _listAr;
        #endregion

        #region Public Properties

        /// <summary>
        /// Количество накопленных сумм ионных интенсивностей в масс-диапазонах.
        /// </summary>
        public Int32 Count
        {
            // Count is the number of stored scans, which is also the length of the chromatogram
            // that GetIonSignalArray builds.
            get { return _listAr.Count; }
        }

        /// <summary>
        /// Максимальная высота пика (или площадь, если критерий - площадь)
        /// </summary>
        public Double MaxHeight
        {
            // Holds whichever was written last: the largest scan sum seen by AddScanDiapazone, or
            // the largest single point set by the array overload of GetSignalNoise.
            get { return _maxHeight; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Конструктор класса.
        /// </summary>
        public SignalNoiseCalculator()
        {
            // Init creates the scan list, so Count and the Add methods never see a null list.
            Init();
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Читка массива.
        /// Все Данные в массиве стираются.
        /// </summary>
        public void Init()
        {
            // Stored scans are dropped and the peak height goes back to 0, so one calculator can
            // be reused for a new chromatogram.
            _listAr = new ArrayList();
            _maxHeight = 0;
        }

        /// <summary>
        /// Добавление относительной массы/заряда и интенсивности ионов в массдиапазоне.
        /// </summary>
        /// <param name="ar">Интенсивность ионов.</param>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        public void AddScanDiapazone(Double[] ar)
        {
            // Empty scans are refused so that every stored scan yields one sum. The array itself
            // is stored, not a copy. Its peak height is taken now, so later changes to the array
            // change the chromatogram but not MaxHeight.
            if (ar == null || ar.Length == 0)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScanDiapazone_Array_is_empty_);
            }

            // Интенсивность ионов в диапазоне.
            _listAr.Add(ar);
            
            // Рассчитать максимальную высоту пика пика.
            CheckMaxHeight(ar);
         }

        /// <summary>
        /// Добавление списка массивов относительных масс/зарядов и интенсивностей ионов в массдиапазонах.
        /// </summary>
        /// <param name="list">Список массивов интенсивностей ионов.</param>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        public void AddScanDiapazones(IList list)
        {
            // Any failure is rethrown as SignalNoiseCalculatorException with the inner message
            // appended. That includes an item that is not double[] and fails the cast. Scans added
            // before the failing item stay in the list.
            try
            {
                for (Int32 i = 0; i < list.Count; i++)
                {
                    var ar = (double[])list[i];
                    if (ar == null || ar.Length == 0)
                    {
                        throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScanDiapazone_Array_is_empty_);
                    }

                    // Добавить в накопитель.
                    AddScanDiapazone(ar);
                }
            }
            catch(Exception exp)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScanDiapazones_Error__ + exp.Message);
            }
        }

        /// <summary>
        /// Добавление ионной интенсивности одного сканирования в оцениваемый массив (с учетом начального и конечного диапазонов масс).
        /// </summary>
        /// <param name="arX">Массив относительных масс сигнала масс-спектрометра.</param>
        /// <param name="ar">Массив интенсивностей сигнала масс-спектрометра.</param>
        /// <param name="startMass">Начальная масса для отобранного массива данных.</param>
        /// <param name="endMass">Конечная масса для отобранного массива данных.</param>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка расчета сигнал/шум.</exception>
        public Boolean AddScan(Double[] arX, Double[] ar, Double startMass, Double endMass)
        {
            // Preconditions: both arrays are present and of equal length, and 0 <= startMass <
            // endMass. The search below assumes the masses ascend. It takes the first mass at or
            // above startMass and stops at the first mass that equals or passes endMass.
            if (arX == null || ar == null)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScan_Mass_array_cannot_be_empty_);
            }

            if (arX.Length != ar.Length)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScan_Data_arrays_have_different_length_);
            }

            if (startMass >= endMass || startMass < 0 || endMass < 0)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScan_FirstStartMass_and_LastEndMass_mest_be_not_less_than_zero__à_FirstStartMass_less_than_LastEndMass_);
            }

            try
            {
                // Координаты начала и конца массива с интересующими данными.
                Int32 startIndex = -1, endIndex = -1;
                Double xx = Double.NaN;

                // Example: with masses {10,11,12,13,14}, range 11..13 gives startIndex 1 and
                // endIndex 3 (an exact hit). Range 11..12.5 stops at 13 and gives endIndex 2. The
                // kept slice includes both ends.
                for (Int32 i = 0; i < arX.Length; i++)
                {
                    xx = arX[i];

                    if (startIndex == -1 && xx >= startMass)
                    {
                        startIndex = i;
                    }

                    if (endIndex == -1 && xx == endMass)
                    {
                        endIndex = i;
                        break;
                    }
                    else
                    {
                        if (endIndex == -1 && xx > endMass)
                        {
                            endIndex = i - 1;
                            break;
                        }
                    }
                }

                // Обработка не найденных в сканировании данных.
                if (startIndex == 0 && endIndex == -1)
                {
                    if (xx == arX.First())
                    {
                        return false;
                    }

                    if (xx == arX.Last())
                    {
                        endIndex = arX.Length - 1;
                    }
                }
                
                // No mass reached startMass, so the whole scan lies below the range.
                if (startIndex == -1)
                {
                    // В данных сканирования нет нужноо диапазона. Не добавляем.
                    return false;
                }

                // endMass lies beyond the last mass, so the slice runs to the end of the scan. For
                // example, masses {10..14} with range 11..20 keep indices 1 to 4.
                if (endIndex == -1 || endIndex >= arX.Length)
                {
                    // В данных сканирования не нашлось endMass, поэтому "сохраняем" то, что есть.
                    endIndex = arX.Length - 1;
                }
                
                // A scan can have points below and above the range but none inside it, e.g. masses
                // {5,20} for 10..13. Then endIndex is one less than startIndex and len is 0.
                // AddScanDiapazone rejects the empty slice, and the catch below rewraps that.
                var len = endIndex - startIndex + 1;
                var ar2 = new Double[len];
                Array.Copy(ar, startIndex, ar2, 0, len);

                AddScanDiapazone(ar2);
            }
            catch (Exception exp)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScanDiapazones_Error__ + exp.Message);
            }

            // true means exactly one slice was added and Count grew by one.
            return true;
        }

        /// <summary>
        /// Добавление части ионной интенсивности сканирований в хроматограмму.
        /// </summary>
        /// <param name="listX">Список массивов масс.</param>
        /// <param name="listY">Список массивов данных.</param>
        /// <param name="startMass">Начальная масса для отобранных массивов данных.</param>
        /// <param name="endMass">Конечная масса для отобранных массивов данных.</param>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка рассчета сигнал/шум.</exception>
        public void AddScans(IList listX, IList listY, double startMass, double endMass)
        {
            // === Проверка входных данных. ===
            if (listX == null || listY == null)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScan_Mass_array_cannot_be_empty_);
            }

            // The lists pair up by index: listX[i] holds the masses for the intensities in
            // listY[i].
            if (listX.Count != listY.Count)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScan_Data_arrays_have_different_length_);
            }

            // The bool from AddScan is ignored, so a scan with no point in the range is skipped
            // silently. Count can then end up lower than listY.Count, and chromatogram indices
            // stop matching scan positions in listY. Scans added before a throwing one stay added.
            for (int i = 0; i < listY.Count; i++)
            {
                // интенсивности сигнала ионов.
                var arTic = (double[])listY[i];

                if (arTic == null || arTic.Length == 0)
                {
                    throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScans_Scan_array_is_empty_);
                }

                // Массивы масс.
                var arMass = (double[])listX[i];

                if (arMass == null || arMass.Length == 0)
                {
                    throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScans_Mass_array_is_empty_);
                }

                // Добавление массивов интенсивностей и масс в массив.
                AddScan(arMass, arTic, startMass, endMass);
            }
        }

        /// <summary>
        /// Расчет сигнал/шум из набора данных ионной интенсивности балок.
        /// </summary>
        /// <param name="startNoiseIndex">Индекс начальной точки сегмента, соответствующего массиву.</param>
        /// <param name="endNoiseIndex">Индекс конечной точки сегмента, соответствующего массиву.</param>
        /// <param name="sko">СКО вычисленный.</param>
        /// <param name="baseLine">Вычисленная базовая линия для точки оценки шума.</param>
        /// <returns>Сигнал/шум.</returns>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        public Double GetSignalNoise(uint startNoiseIndex, uint endNoiseIndex, out Double sko, out double baseLine)
        {
            try
            {
                // Both checks below need at least 30 points: 30 stored scans, and 30 points in the
                // noise segment counting both ends.
                sko = 0;
                baseLine = 0;

                // Проверка входных параметров.
                if (Count < 30)
                {
                    throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_GetSignalNoise_Not_less_than_30_scans_are_needed_);
                }

                // Количество точек участка шума.
                int noiseSegmentLength = Convert.ToInt32(endNoiseIndex - startNoiseIndex) + 1;

                // The length above counts both ends, so start 10 and end 49 give 40 points. If
                // start is above end, the uint difference wraps past int.MaxValue. Convert.ToInt32
                // then throws OverflowException, which the catch reports as
                // SignalNoiseCalculatorException.
                if (noiseSegmentLength < 30)
                {
                    throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_GetSignalNoise_StartNoiseIndex_must_be_more_than_30_points_larger_than_EndNoiseIndex_);
                }

                // Полный список значений интенсивностей малекулярных ионов в хроматограмме.
                Double[] xx = GetIonSignalArray();

                // endNoiseIndex must address a stored scan; with 100 scans the largest allowed
                // value is 99.
                if (xx.Length < endNoiseIndex + 1)
                {
                    throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_GetSignalNoise_EndNoiseIndex_too_large_);
                }

                // Выделить сегмент шума из списка ионных интенсивностей хроматограммы.
                Double[] chromArNoiseSegment = new double[noiseSegmentLength];
                // Noise indices count scans in the order they were added, one chromatogram point
                // per scan. The baseline only goes back through the out parameter. The ratio
                // divides MaxHeight, the largest scan sum over all stored scans rather than only
                // the segment, by the segment sigma.
                Array.Copy(xx, startNoiseIndex, chromArNoiseSegment, 0, noiseSegmentLength);

                // Вычисление базовой линии сегмента шума.
                baseLine = GetNoiseBaseLine(chromArNoiseSegment);
                
                // Расчет сигнал/шум
                return ProcessSignalNoise(chromArNoiseSegment, out sko);
            }
            catch (Exception exp)
            {
                // A SignalNoiseCalculatorException passes through unchanged, so its message
                // carries the class prefix once. Any other exception is wrapped with its message.
                if (exp is SignalNoiseCalculatorException)
                {
                    throw exp;
                }
                else
                {
                    throw new SignalNoiseCalculatorException(string.Format(Resources.SignalNoiseCalculator_GetSignalNoise_SNR_calculating_main_procedure_error__Error___0_, exp.Message));
                }
            }
        }

        /// <summary>
        /// Расчет сигнал/шум для выделенного множества данных бывшей хроматограммы.
        /// </summary>
        /// <param name="chromIonAr">Входной массив ионной интенсивности хроматограммы.</param>
        /// <param name="startNoiseIndex">Индекс начальной точки сегмента, соответствующего массиву.</param>
        /// <param name="endNoiseIndex">Индекс конечной точки сегмента, соответствующего массиву.</param>
        /// <param name="sko">Вычисленное СКО.</param>
        /// <param name="baseLine">Вычисленная базовая линия для точки оценки шума.</param>
        /// <returns>Сигнал/шум.</returns>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        public Double GetSignalNoise(double[] chromIonAr, int startNoiseIndex, int endNoiseIndex, out double sko, out double baseLine)
        {
            try
            {
                // This overload works on a chromatogram supplied by the caller and does not read
                // the stored scans. It does overwrite MaxHeight with the largest single point of
                // chromIonAr. Later calls that use MaxHeight see that value until a larger scan
                // sum is added or Init runs.
                sko = 0;
                baseLine = 0;
                
                if (startNoiseIndex < 0 || startNoiseIndex < 0)
                {
                    throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_GetSignalNoise_Noise_segment_indices_must_be_more_than_0_);
                }
                
                // Количество точек участка шума.
                int countItensityChrom = chromIonAr.Length;
                int len = Convert.ToInt32(endNoiseIndex - startNoiseIndex) + 1;

                // Here the indices are int, so an end below the start gives a length of zero or
                // less and fails this check instead of overflowing. Start 0 with end 29 is the
                // shortest accepted segment.
                if (len < 30)
                {
                    throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_GetSignalNoise_StartNoiseIndex_must_be_more_than_30_points_larger_than_EndNoiseIndex_);
                }

                if (countItensityChrom < endNoiseIndex + 1)
                {
                    throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_GetSignalNoise_EndNoiseIndex_too_large_);
                }
                
                double[] noiseAr = new double[len];
                Array.Copy(chromIonAr, startNoiseIndex, noiseAr, 0, len);

                // Предварительный расчет базовой линии для хим. шума.
                baseLine = GetNoiseBaseLine(noiseAr);
                 
                // Максимальная высота пика.
                _maxHeight = chromIonAr.Max();
                
                // Расчет сигнал/шум
                return ProcessSignalNoise(noiseAr, out sko);
            }
            catch (Exception exp)
            {
                if (exp is SignalNoiseCalculatorException)
                {
                    throw exp;
                }
                else
                {
                    throw new SignalNoiseCalculatorException(string.Format(Resources.SignalNoiseCalculator_GetSignalNoise_SNR_calculating_main_procedure_error__Error___0_, exp.Message));
                }
            }
        }

        /// <summary>
        /// Расчет сигнал/шум для выделенного множества данных бывшей хроматограммы.
        /// </summary>
        /// <param name="chromNoiseAr">Входной массив ионной интенсивности хроматограммы.</param>
        /// <param name="maxFullChromHeight">Максимальная высота пика в хроматограмме.</param>
        /// <param name="sko">Вычисленное СКО.</param>
        /// <returns>Сигнал/шум.</returns>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        public Double GetSignalNoiseFromArray(double[] chromNoiseAr, double maxFullChromHeight, out double sko)
        {
            // The peak height comes from the caller, and no stored state is read or changed.
            if (chromNoiseAr.Length < 30)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_GetSignalNoise_Not_less_than_30_scans_are_needed_);
            }

            return ProcessSignalNoise(chromNoiseAr, maxFullChromHeight, out sko);
        }

        #endregion

        #region Private Functions
        /// <summary>
        /// Рассчет сигнала/шума.
        /// </summary>
        /// <param name="chromNoiseAr">Участок шума на массиве данных ионных сумм.</param>
        /// <param name="sko">Вычисленное СКО.</param>
        /// <returns>Сигнал/шум.</returns>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        private Double ProcessSignalNoise(double[] chromNoiseAr, out Double sko)
        {
            // This path reads MaxHeight, so the result depends on what the last add or array
            // GetSignalNoise call left there. For example, MaxHeight 5000 with sigma 25 gives 200.
            if (chromNoiseAr.Length < 30)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_ProcessSignalNoise_It_needs_30_scans_minimum_);
            }

            // Вычисление СКО.
            try
            {
                sko = MSDNoiseCopyPaste.GetSigma(chromNoiseAr);
            }
            catch (Exception exp)
            {
                throw new SignalNoiseCalculatorException(string.Format(Resources.SignalNoiseCalculator_ProcessSignalNoise_RSD_caculating_error__Error___0_, exp.Message));
            }

            // double.Epsilon is the smallest positive double, so only a sigma of exactly zero
            // matches, and the result is NaN rather than an exception. A NaN sigma fails the
            // comparison and also yields NaN.
            if (Math.Abs(sko) < double.Epsilon)
            {
                return double.NaN;
            }

            // Calculate and return result.
            return MaxHeight / sko;
        }

        /// <summary>
        /// Рассчет сигнала/шума.
        /// </summary>
        /// <param name="chromNoiseAr">Участок шума на массиве данных ионных сумм.</param>
        /// <param name="maxFullChromHeight">Максимальная высота пика в хроматограмме.</param>
        /// <param name="sko">Вычисленное СКО.</param>
        /// <returns>Сигнал/шум.</returns>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        private Double ProcessSignalNoise(double[] chromNoiseAr, double maxFullChromHeight, out Double sko)
        {
            if (chromNoiseAr.Length < 30)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_GetSignalNoise_Not_less_than_30_scans_are_needed_);
            }

            try
            {
                sko = MSDNoiseCopyPaste.GetSigma(chromNoiseAr);
            }
            catch (Exception exp)
            {
                throw new SignalNoiseCalculatorException(string.Format(Resources.SignalNoiseCalculator_ProcessSignalNoise_RSD_caculating_error__Error___0_, exp.Message));
            }

            // Unlike the overload above, this one throws when sigma is zero, NaN or infinite, so
            // the division always gets a finite, nonzero divisor.
            if (Math.Abs(sko) < double.Epsilon || Double.IsNaN(sko) || Double.IsInfinity(sko))
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_ProcessSignalNoise_Cannot_calculate_SNR_because_RSD_is_absent_);
            }

            // Calculate and return result.
            return maxFullChromHeight / sko;
        }

        /// <summary>
        /// Поиск и запись максимальной высоты пика из сырых сканов.
        /// </summary>
        /// <param name="ar">Интенсивности ионов.</param>
        /// <returns>Истина - нашли новое максимальное значение и записали. Ложь - не нашли нового максимуама.</returns>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        private Boolean CheckMaxHeight(Double[] ar)
        {
            // Peak height is the largest scan sum, starting from 0, and a new scan must sum
            // strictly higher to replace it. Equal sums return false, and scans summing to zero or
            // less never raise it.
            if (ar == null || ar.Length == 0)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScanDiapazone_Array_is_empty_);
            }

            // Сумма интенсивностей ионов.
            Double TIC = GetSumSignal(ar);

            if (_maxHeight < TIC)
            {
                _maxHeight = TIC;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Получение интенсивности суммы ионного сигнала из всех списков.
        /// </summary>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        public Double[] GetIonSignalArray()
        {
            // This is the summed ion chromatogram: one point per stored scan, in insertion order.
            // For example, scans {1,2} and {3,4} give {3,7}. It is rebuilt on every call.
            Double[] chromAr = new Double[_listAr.Count];

            for (Int32 i = 0; i < _listAr.Count; i++)
            {
                Double[] ar = (Double[]) _listAr[i];

                if (ar == null || ar.Length == 0)
                {
                    throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_GetIonSignalArray_Receiving_ion_signal__array_is_empty_);
                }

                Double sum = GetSumSignal(ar);

                // Вписать в список масс/зарядов и в список с ионными интенсивностями.
                chromAr[i] = sum;
            }
            
            return chromAr;
        }
        
        /// <summary>
        /// Вычисление суммы отсортированных данных.
        /// </summary>
        /// <returns>Сумма.</returns>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        public Double GetLastSumDiapazoneSignal()
        {
            // An empty calculator yields NaN here rather than an exception.
            if (_listAr.Count == 0)
            {
                return Double.NaN;
            }

            Double[] ar = (Double[])_listAr[_listAr.Count-1];

            if (ar == null || ar.Length == 0)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScanDiapazone_Array_is_empty_);
            }

            return GetSumSignal(ar);
        }

        /// <summary>
        /// Расчет суммы отсчетов в сканировании.
        /// </summary>
        /// <param name="ar">Сканирование.</param>
        /// <returns>Сумма ионного сигнала.</returns>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        private static Double GetSumSignal(ICollection<Double> ar)
        {
            // ICollection<double> lets a double[] pass without conversion; the sum runs left to
            // right from 0.
            if (ar == null || ar.Count == 0)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScanDiapazone_Array_is_empty_);
            }

            return ar.Aggregate(0d, (current, x) => current + x);
        }

        /// <summary>
        /// Поиск базовой линии зашумленного сегмента.
        /// Хроматограмма сама по себе имеет только положительные значения.
        /// </summary>
        /// <param name="chromNoiseAr">Сегмент шума в ионной интенсивности хроматограммы.</param>
        /// <returns>Базовая линия сигнала сегмента шума.</returns>
        /// <exception cref="SignalNoiseCalculatorException">Ошибка вычисления сигнал/шум.</exception>
        public Double GetNoiseBaseLine(double[] chromNoiseAr)
        {
            // The baseline is the plain mean of the segment; for example, {2,4,6} gives 4.
            if (chromNoiseAr == null || chromNoiseAr.Length == 0)
            {
                throw new SignalNoiseCalculatorException(Resources.SignalNoiseCalculator_AddScanDiapazone_Array_is_empty_);
            }

            return chromNoiseAr.Average();
        }
        #endregion  
    }
}
