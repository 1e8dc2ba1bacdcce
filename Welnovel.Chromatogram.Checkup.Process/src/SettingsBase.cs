/*
 * Base for settings objects that keep their values in two Extras collections: one passed in for
 * the process and the one owned by the chromatogram. Init reads every public readable property
 * through reflection, so each getter's side effects run once, such as GetExtra writing a default;
 * a derived constructor calls it after assigning the fields its getters use.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.Checkup.Process
{
    public abstract class SettingsBase : INotifyPropertyChanged
    {
        protected readonly Extras ProcessExtras;
        protected readonly Extras ChromatogramExtras;
        
        /// <summary>
        /// Возникает при изменении какого либо свойства.
        /// </summary>
        public abstract event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Excluded from property grids and from XmlSerializer output.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public Model.Chromatogram Chromatogram { get; private set; }

        protected SettingsBase(Extras processExtras, Model.Chromatogram chromatogram)
        {
            Chromatogram = chromatogram;
            ProcessExtras = processExtras;
            // chromatogram must be non-null; its Extras holds the per-chromatogram values.
            ChromatogramExtras = chromatogram.Extras;
        }

        protected void Init()
        {
            // Reading is enough: each getter's GetValue call fills the name, group and default
            // into its extras entry.
            foreach (var property in GetType().GetProperties())
            {
                if (property.CanRead)
                {
                    property.GetValue(this, null);
                }
            }
        }
    }
}
