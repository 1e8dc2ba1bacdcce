using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Analytic31.CommonClasses.UI
{
    /// <summary>
    /// Данные, относящиеся к настройкам отображения спектра MS в графическом окне СИОН-СИН.
    /// Параметры значений у оси X не поддерживаются.
    /// </summary>
    public class SynchroGraphSettings : SpectrSettings
    {
        private Color _librarySpectrLineColor = Colors.Red;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public SynchroGraphSettings()
        {
            // These assignments run after the base field initializers and override the base
            // defaults, for example the black line color instead of magenta.
            SpectrLineColor = Colors.Black;
            AxisType = SpectrAxis.Percent;
            SpectrLabels = SpectrLabels.Always;
        }

        /// <summary>
        /// Цвет линий спектра библиотеки.
        /// </summary>
        public Color LibrarySpectrLineColor
        {
            get { return _librarySpectrLineColor; }
            set
            {
                _librarySpectrLineColor = value;
                // Raises a change for SpectrLineColor, not for LibrarySpectrLineColor, so a
                // binding to LibrarySpectrLineColor is not told of the change.
                OnPropertyChanged("SpectrLineColor");
            }
        }

        [Localizable(false)]
        public override void Register(UniversalStorage storage, string prefix)
        {
            base.Register(storage, prefix);
            // Registered after the base keys under the same prefix; the key is a literal string,
            // so it does not follow a rename of the property.
            storage.Register(prefix + "LibrarySpectrLineColor", () => LibrarySpectrLineColor.ToInt(), a => LibrarySpectrLineColor = ((int) a).ToColor());
        }

    }
}
