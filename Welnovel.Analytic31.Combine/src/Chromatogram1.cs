/*
 * Holds one chromatogram's data for the input form: number, peak components, analysis date and
 * time, user, comment, sample details, a chromatogram count and the sum of unindexed peaks. It has
 * no logic; every member is a settable property.
 */
using System;
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class Chromatogram1
    {
        public string Number1 { get; set; }

        public List<PeakComponent2> Peaks1 { get; set; }

        public string Date { get; set; }
        public string Time { get; set; }
        public string MainNumber { get; set; }
        public DateTime FullDate { get; set; }
        public string User { get; set; }
        public string Comment { get; set; }

        public string SampleName { get; set; }
        public string SamplingDate { get; set; }
        public string SamplingPlace { get; set; }
        public int ChromCount { get; set; }

        /// <summary>
        /// Сумма непроиндексированных пиков,
        /// которые были проиндексированы средней концентрацией
        /// </summary>
        public double UnknownCompsSum { get; set; }
    }
}
