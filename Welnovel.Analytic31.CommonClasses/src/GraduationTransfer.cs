/*
 * Carries calibration chromatograms from one chromatogram package to another in two steps. Collect
 * gathers them under the source chromatogram's id and switches the mode to Transfer. A later
 * Transfer call hands them to a package whose main chromatogram has that id. The list is kept in
 * instance state between the two calls and is used up by the first Transfer call; only
 * ResetTravelMode sets the mode back to Default.
 */
using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.CommonClasses
{
    public class GraduationTransfer
    {
        private string _id;
        private List<Chromatogram.Model.Chromatogram> _chromatograms;

        public void Collect(string id, ChromatogramPackage package)
        {
            // On a null package or empty id the earlier collection, id and mode are left as they
            // were.
            if (package == null || string.IsNullOrEmpty(id))
            {
                return;
            }
            _chromatograms = new List<Chromatogram.Model.Chromatogram>();
            // The package's own chromatogram is added in its cleaned form, while the calibration
            // chromatograms from its collection are added as they are.
            if (package.Chromatogram.Purpose == ChromatogramPurpose.Calibration)
            {
                _chromatograms.Add(Clean(package.Chromatogram));
            }
            foreach (var chromatogram in package.Chromatograms)
            {
                if (chromatogram.Purpose == ChromatogramPurpose.Calibration)
                {
                    _chromatograms.Add(chromatogram);
                }
            }
            _id = id;
            GraduationTravelMode = GraduationTravelMode.Transfer;
        }

        public GraduationTravelMode GraduationTravelMode { get; private set; }

        public void ResetTravelMode()
        {
            GraduationTravelMode = GraduationTravelMode.Default;
        }

        public static Chromatogram.Model.Chromatogram Clean(Chromatogram.Model.Chromatogram chromatogram)
        {
            // The channel and peak edits below are applied to the DeepClone result, which is what
            // is returned.
            chromatogram = chromatogram.DeepClone();
            var channelClones = new Channels();
            foreach (var channel in chromatogram.Channels)
            {
                if (!channel.IsIntegrable)
                {
                    continue;
                }
                channel.Samples = null;
                channelClones.Add(channel);
            }
            chromatogram.Channels = channelClones;
            foreach (var channel in chromatogram.Channels)
            {
                var peaks = channel.Peaks;
                // ToList takes the unnamed peaks first, so peaks is not changed while it is still
                // being enumerated.
                foreach (var peak in peaks.Where(a => string.IsNullOrEmpty(a.Name)).ToList())
                {
                    peaks.Remove(peak);
                }
            }
            return chromatogram;
        }


        public void Transfer(ChromatogramPackage chromatogramPackage)
        {
            if (_chromatograms == null)
            {
                return;
            }
            var chromatoramList = _chromatograms;
            // The list is dropped before the package checks, so a null package or an id mismatch
            // still uses up the collection.
            _chromatograms = null;
            if (chromatogramPackage == null)
            {
                return;
            }
            var id = chromatogramPackage.Chromatogram.Id;
            if (_id != id)
            {
                return;
            }
            foreach (var chromatogram in chromatoramList)
            {
                chromatogramPackage.AddToCollection(chromatogram, false);
            }
        }
    }
}
