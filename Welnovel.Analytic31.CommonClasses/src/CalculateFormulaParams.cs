using System;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Класс, описывающий параметры для записи в файл и вычисления результата
    /// </summary>
    public class CalculateFormulaParams
    {
        /// <summary>
        /// Коллекция формул в хроматограмме для записи в файл
        /// </summary>
        public string[] ChromatogramFormulas { get; set; }

        /// <summary>
        /// Выполняет останавливающую проверку возможности выполнения
        /// </summary>
        public Action CheckCancel { get; set; }

        /// <summary>
        /// Событие вызываемое при пересчете одного хроматограммы полинома (параметр - уникальный номер каналла)
        /// </summary>
        public Func<int,bool> CalcChromatogram { get; set; }

        /// <summary>
        /// Событие вызываемое при пересчете результатов пика (параметр - уникальный номер каналла)
        /// </summary>
        public Func<int, bool> CalcPeak { get; set; }

        /// <summary>
        /// Only stored here; nothing in this class reads it.
        /// </summary>
        public bool IsZeroNullFormula { get; set; }

        /// <summary>
        /// Простое выполнение проверки отмены
        /// </summary>
        public void SafeCheckCancel()
        {
            // Copies the delegate to a local so that a concurrent reset to null between the check
            // and the call cannot cause a NullReferenceException.
            var temp = CheckCancel;
            if (temp != null) temp();
        }

        /// <summary>
        /// Получение строки формулы для хроматограммы
        /// </summary>
        /// <param name="i">Уникальный номер каналла</param>
        public string GetFormula(int i)
        {
            var f = ChromatogramFormulas;
            // Null is returned both when no formulas are set and when the channel number is past
            // the end of the array.
            if (f == null) return null;
            // A negative channel number is not guarded and would throw IndexOutOfRangeException.
            if (i < f.Length)
            {
                return f[i];
            }
            return null;
        }

        /// <param name="i">Уникальный номер каналла</param>
        public bool IsCalcChromatogram(int i)
        {
            var temp = CalcChromatogram;
            // With no callback set, every channel is recalculated.
            return temp == null || temp(i);
        }

        public bool IsCalcPeak(int i)
        {
            var temp = CalcPeak;
            // With no callback set, every peak is recalculated.
            return temp == null || temp(i);
        }
    }
}
