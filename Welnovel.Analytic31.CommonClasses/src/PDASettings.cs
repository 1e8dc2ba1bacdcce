/*
 * Holds a minimum and maximum wave value, both starting at -1.0, and each setter passes its
 * property name to OnPropertyChanged.
 */
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.CommonClasses
{
    public class PDASettings : BasePropertyChanged
    {
        private double _minWave = -1.0;
        private double _maxWave = -1.0;

        public PDASettings(UniversalStorage storage)
        {
            // Each instance registers itself with the given storage under the global settings
            // prefix when constructed; a null storage throws here.
            storage.RegisterObject(this, Prefixs.GlobalSettings);
        }

        public double MinWave
        {
            get { return _minWave; }
            set
            {
                _minWave = value;
                OnPropertyChanged("MinWave");
            }
        }

        public double MaxWave
        {
            get { return _maxWave; }
            set
            {
                _maxWave = value;
                OnPropertyChanged("MaxWave");
            }
        }
    }
}
