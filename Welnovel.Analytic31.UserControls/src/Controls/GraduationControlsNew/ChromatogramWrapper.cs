/*
 * Wraps a chromatogram for display in a list. It builds the text "#number date", with " (level)"
 * added when the graduation level is above zero. It also gives a sample name and volume line, and
 * lets callers raise a refresh of the text after the level changes.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControlsNew
{
    /// <summary>
    /// Враппер для элементов ListBox
    /// </summary>
    public class ChromatogramWrapper : BasePropertyChanged
    {
        private readonly Welnovel.Chromatogram.Model.Chromatogram _chromatogram;

        public ChromatogramWrapper(Welnovel.Chromatogram.Model.Chromatogram chromatogram)
        {
            _chromatogram = chromatogram;
        }

        public Welnovel.Chromatogram.Model.Chromatogram Chromatogram
        {
            get
            {
                return _chromatogram;
            }
        }

        public override string ToString()
        {
            Welnovel.Chromatogram.Model.Chromatogram chrom = _chromatogram;
            // A wrapper around null shows "-".
            if (chrom == null)
			{
				return "-";
			}
				
            string defPart = ChromText(chrom);
						
            int grad = chrom.GraduationLevelNumber;
            // Level 0 adds nothing; for example, chromatogram 3 at level 2 ends with " (2)".
            string addPart = grad > 0 ? string.Format(" ({0})", grad) : string.Empty;
						
            return defPart + addPart;
        }

        public string ChromText(Welnovel.Chromatogram.Model.Chromatogram chrom)
        {
            // The date is formatted as day.month.year hours:minutes using the current culture's
            // separators.
            return string.Format("#{0} {1:dd.MM.yyyy HH:mm}", chrom.Number, chrom.AnalyseDate);
        }

		public string TextPresentation
		{
			get
			{
                return ToString();
			}
		}

        public string AddInfo
        {
            get
            {
                Chromatogram.Model.Chromatogram c = Chromatogram;
                // The volume comes first in parentheses and the quoted sample name after it, with
                // a leading space so it can follow other text.
                return string.Format(" ({1}) \"{0}\"", c.Sample.Name,
                    DigitFormat.DefaultFormat.ToString(c.Sample.Volume.Value, c.Sample.Volume.Delta));
            }
        }

        /// <summary>
        /// Call this after the graduation level changes, since TextPresentation is computed on read
        /// and raises nothing by itself.
        /// </summary>
        public void OnTextPresentationChanged()
        {
            OnPropertyChanged("TextPresentation");
        }

        public bool IsStart { get; set; }
    }
}
