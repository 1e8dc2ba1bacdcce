/*
 * Keeps one peak's graduation-level concentrations bindable by index, and copies edits of the
 * active level into the peak's current concentration. The indexer reads and writes the peak's
 * GraduationLevels array, and the getter hooks a change handler to each item it returns. When a
 * Value or Delta change comes from the item whose level equals the controller's
 * GraduationLevelNumber, the handler mirrors it into the peak's Concentration. It holds the
 * controller's BlockPropertyChange for the length of that copy.
 */
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using JetBrains.Annotations;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.UserControls.Controls.GraduationControls.SubControls
{
    /// <summary>
    /// Враппер для градуировочных уровней
    /// </summary>
    public class GradLevelWrapper : BasePropertyChanged
    {
        #region поле _controller

        private readonly GraduationLevelController _controller;

        #endregion

        public GradLevelWrapper([NotNull] GraduationLevelController controller,
                                [NotNull] ExternalItemWrapper<Peak> peak)
        {
            WrapedItem = peak;
            _controller = controller;
        }

		public ExternalItemWrapper<Peak> WrapedItem { get; private set; }

        /// <summary>
        /// Index is zero-based, but levels are numbered from one; index 0 is level 1.
        /// </summary>
        public PeakConcentration this[int index]
        {
            get
            {
                PeakConcentration[] concentrations =
                    WrapedItem.ExternalItem.GraduationLevels;
					
                if (index < concentrations.Length)
                {
                    PeakConcentration peakConcentration = concentrations[index];
                    // Tag stores the one-based level so the change handler can compare it with the
                    // controller's GraduationLevelNumber; for example, index 2 is tagged 3.
                    peakConcentration.Tag = index + 1;
                    // Hooks the handler each time the item is read, so it also covers items that
                    // were put in through the setter.
                    Subscribe(peakConcentration);
                    return peakConcentration;
                }
					
                // An index past the array end gets a new detached item with NaN value and delta;
                // edits to it never reach the peak.
                return new PeakConcentration
                           {Value = double.NaN, Delta = double.NaN};
            }
            set
            {
                PeakConcentration[] concentrations =
                    WrapedItem.ExternalItem.GraduationLevels;
					
                if (index < concentrations.Length)
                {
                    // An out-of-range index is ignored, but the change below is still raised.
                    concentrations[index] = value;
                }
					
                // "Item[]" is the name WPF bindings listen for on indexer changes, so every
                // indexed binding rereads.
                OnPropertyChanged("Item[]");
            }
        }

        private void Subscribe(PeakConcentration peakConcentration)
        {
            // Removing before adding keeps at most one subscription from this wrapper, even though
            // the getter runs on every read.
            peakConcentration.PropertyChanged -= PeakConcentrationPropertyChanged;
            peakConcentration.PropertyChanged += PeakConcentrationPropertyChanged;
        }

        private void PeakConcentrationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The block is released in finally, so it is cleared even when the copy throws and the
            // exception is only logged.
            _controller.BlockPropertyChange(true);
            try
            {
                var concentration = (PeakConcentration)sender;
                if ((int)concentration.Tag == _controller.GraduationLevelNumber)
                {
                    if (e.PropertyName == "Value")
                    {
                        WrapedItem.ExternalItem.Concentration.Value = concentration.Value;
                    }
                    else if (e.PropertyName == "Delta")
                    {
                        WrapedItem.ExternalItem.Concentration.Delta = concentration.Delta;
                    }
                }
            }
            catch (System.Exception ex)
            {
                StaticLog.Log(ex, false);
            }
            finally
            {
                _controller.BlockPropertyChange(false);
            }
        }
    }
}
