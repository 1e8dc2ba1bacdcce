/*
 * Plain data holders: ImageDetail pairs one ComponentDetail with a peak image, a spectrum image
 * and one image per ion, and ChromatogramInfo describes a chromatogram by number, analysis date,
 * purpose, sample name, level and channels.
 */
using System;
using System.Collections.Generic;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.SequenceReview
{
    public class ImageDetail
    {
        public System.Windows.Media.ImageSource PeakImage { get; set; }
        public System.Windows.Media.ImageSource SpectrImage { get; set; }
        public System.Windows.Media.ImageSource[] IonImages { get; set; }
        public ComponentDetail Component { get; set; }
    }

    public class ChromatogramInfo
    {
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public ChromatogramPurpose ChromatogramType { get; set; }
        public string SampleName { get; set; }
        public string Level { get; set; }
        public List<Channel> Channels { get; set; }
    }
}
