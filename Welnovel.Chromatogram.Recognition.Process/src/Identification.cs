/*
 * Matches each channel's permanent peaks to detected peaks and moves the detected data onto the
 * matched permanent peaks. Run first detaches detected data from permanent peaks into new
 * non-permanent peaks, then computes calculated times and indices with CalcRetentionScales. It
 * then matches solvent peaks, then Reper peaks, then all remaining peaks. Each pass builds
 * candidates with FindVariants or an inline query, orders them with SortVariants and commits them
 * with ApplyVariants, which can require mass-spectrum confirmation through ConfirmByScan. All
 * passes change the shared Peak objects and channel peak lists in place, so each pass sees the
 * matches made by the ones before it.
 */
using Welnovel.A4MSD.Data;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Chromatogram.Recognition.Process.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Chromatogram.Recognition.Process
{
    static class Identification
    {
        /// <summary>
        /// Checks a candidate match against mass-spectrum data: after one common scaling, the
        /// intensities of toPeak's MSD identifications must agree with the areas of toPeak's
        /// support peaks plus fromPeak's own area. Returns true when there is nothing to check.
        /// Each identification that fails gets IsWrong, and that flag stays set until Run clears
        /// it.
        /// </summary>
        private static bool ConfirmByScan(Peak toPeak, Peak fromPeak, IMSData msData, object projectSettings, ILog log)
        {
            // Without MS data or project settings no check is possible, so the match is accepted.
            if (msData == null || projectSettings == null)
                return true;
            var msdIdentifications = toPeak.MsdIdentifications.Where(item => item.Mass > 0 && item.Intensity.Value > 0).ToArray();
            if (msdIdentifications.Length == 0 || fromPeak.Points == null)
                return true;
            // Two identifications sharing a mass would both be checked against the same support
            // peak, so such a list rejects the match and logs a warning.
            if (msdIdentifications.GroupBy(msdIdentification => msdIdentification.Mass).Any(g => g.Count() > 1))
            {
                log.Warn(String.Format(Properties.Resources.Msg_MassDuplicated, toPeak.Name), null);
                return false;
            }
            var supportPeaks = toPeak.GetSupportPeaks(msData, projectSettings).ToList();
            // fromPeak's area is added under the first identification's mass. FirstOrDefault below
            // takes the earliest entry, so a support peak with that same mass from GetSupportPeaks
            // is used ahead of this one.
            supportPeaks.Add(new SupportPeakInfo()
                                 {
                                     Area = fromPeak.Calculation.Area,
                                     Mass = msdIdentifications[0].Mass
                                 });
            // The ratio maps areas onto intensity units: largest intensity over largest area.
            // Example: intensities 100 and 50 with areas 2000 and 900 give 0.05, so area 900
            // predicts 45.
            var ratio = msdIdentifications.Max(item => item.Intensity.Value)
                      / supportPeaks.Max(p => p.Area);
            // A largest area of zero gives an infinite or NaN ratio, which rejects the match.
            if (!ratio.IsFinite())
                return false;
            foreach (var msdIdentification in msdIdentifications)
            {
                // The 1e-15 tolerance makes this practically exact equality; an identification
                // with no support peak of its mass fails.
                var supportPeakInfo = supportPeaks.FirstOrDefault(item => item.Mass.IsEqual(msdIdentification.Mass, 1e-15));
                if (supportPeakInfo == null)
                    msdIdentification.IsWrong = true;
                else
                {
                    var value = supportPeakInfo.Area * ratio;
                    DeltaValue tmp = msdIdentification.Intensity;
                    // Continuing the example, a predicted 45 passes for intensity 50 with delta
                    // 10, since the range is 40 to 60; a delta of 2 would fail it.
                    if (!value.IsInRange(tmp.Value - tmp.Delta, tmp.Value + tmp.Delta))
                        msdIdentification.IsWrong = true;
                }
            }
            return msdIdentifications.All(item => !item.IsWrong);
        }

        /// <summary>
        /// Moves the detected data (Points, Calculation and Calculation2) from fromPeak onto
        /// toPeak, leaves fromPeak without it, and removes fromPeak from every given channel.
        /// Returns toPeak so Run can chain the call onto a new Peak.
        /// </summary>
        private static Peak TransferFrom(this Peak toPeak, Peak fromPeak, Channel[] channels)
        {
            toPeak.Points = fromPeak.Points;
            fromPeak.Points = null;

            // toPeak's calculated time replaces the moved one whenever it is not NaN, and its
            // index is used only when the moved one is NaN, so the matched peak keeps the
            // retention values computed for it.
            if (double.IsNaN(fromPeak.Calculation.Index))
                fromPeak.Calculation.Index = toPeak.Calculation.Index;
            if (!double.IsNaN(toPeak.Calculation.Time))
                fromPeak.Calculation.Time = toPeak.Calculation.Time;

            toPeak.Calculation = fromPeak.Calculation;
            fromPeak.Calculation = null;

            toPeak.Calculation2 = fromPeak.Calculation2;
            fromPeak.Calculation2 = null;

            // Run passes null here when it only detaches data and keeps the source peak in its
            // channel.
            if (channels != null)
                foreach (var channel in channels)
                    channel.Peaks.Remove(fromPeak);

            return toPeak;
        }

        /// <summary>
        /// Yields each pairing of a permanent peak with a detected non-permanent peak of the same
        /// channel that lies inside the permanent peak's retention window. repersOnly selects Reper
        /// or non-Reper peaks. Confirmative peaks pass either way, even when already matched, so
        /// ApplyVariants can look up their candidates.
        /// </summary>
        private static IEnumerable<IdentificationVariant> FindVariants(Channel[] channels,
                                                                      RetentionType retentionType,
                                                                      bool repersOnly)
        {
            foreach (var channel in channels)
                foreach (var permanentPeak in channel.Peaks.Where(peak => peak.IsPermanent
                                                  && peak.Identification != PeakIdentification.Undetected))
                {
                    // Because == binds tighter than ^, and ^ tighter than ||, this reads
                    // (repersOnly ^ isReper) || hasPoints. A non-Confirmative peak is skipped when
                    // its Reper status does not fit the pass or when it already has points.
                    if (permanentPeak.Identification != PeakIdentification.Confirmative && (repersOnly ^ permanentPeak.Identification == PeakIdentification.Reper || permanentPeak.Points != null))
                        continue;
                    switch (retentionType)
                    {
                        // A permanent peak without a stored value for the chosen retention type
                        // cannot define a window.
                        case RetentionType.Time:
                            if (permanentPeak.Retention.Time.Value == null)
                                continue;
                            break;
                        case RetentionType.Index:
                            if (permanentPeak.Retention.Index.Value == null)
                                continue;
                            break;
                    }
                    foreach (var newPeak in channel.Peaks.Where(peak => !peak.IsPermanent && peak.Points != null))
                    {
                        double distance = 0, window = 0;
                        switch (retentionType)
                        {
                            case RetentionType.Time:
                                // Time windows are relative. Calculated time 10 with 2 percent
                                // gives a window of 0.2, so an apex at 10.15 (distance 0.15)
                                // qualifies and one at 10.2 does not.
                                distance = Math.Abs(permanentPeak.Calculation.Time - newPeak.Points.Top.Time);
                                window = permanentPeak.Calculation.Time * permanentPeak.Retention.Time.Percent / 100;
                                break;
                            case RetentionType.Index:
                                // Index windows are absolute: Percent is used directly as the
                                // allowed index difference.
                                distance = Math.Abs(permanentPeak.Calculation.Index - newPeak.Calculation.Index);
                                window = permanentPeak.Retention.Index.Percent;
                                break;
                        }
                        // NaN values, for example from a missing calculated time, never produce a
                        // candidate.
                        if (double.IsNaN(distance) || double.IsNaN(window) || distance >= window)
                            continue;
                        yield return new IdentificationVariant
                                         {
                                             PermanentPeak = permanentPeak,
                                             NewPeak = newPeak,
                                             Distance = distance,
                                             Window = window
                                         };
                    }
                }
        }

        /// <summary>
        /// Orders candidates so that ApplyVariants tries the preferred one first: the nearest by
        /// Distance, or the tallest or largest new peak. Ties are broken by the narrower window and
        /// then by the earlier apex time. Any other window setting yields null.
        /// </summary>
        private static IEnumerable<IdentificationVariant> SortVariants(this IEnumerable<IdentificationVariant> variants,
                                                                       IdentificationWindow identificationWindow)
        {
            switch (identificationWindow)
            {
                case IdentificationWindow.ExactRetention:
                    return variants.OrderBy(variant => variant.Distance)
                                   .ThenBy(variant => variant.Window)
                                   .ThenBy(variant => variant.NewPeak.Points.Top.Time);
                case IdentificationWindow.MaxHeight:
                    return variants.OrderByDescending(variant => variant.NewPeak.Calculation.Height)
                                   .ThenBy(variant => variant.Window)
                                   .ThenBy(variant => variant.NewPeak.Points.Top.Time);
                case IdentificationWindow.MaxArea:
                    return variants.OrderByDescending(variant => variant.NewPeak.Calculation.Area)
                                   .ThenBy(variant => variant.Window)
                                   .ThenBy(variant => variant.NewPeak.Points.Top.Time);
            }
            return null;
        }

        /// <summary>
        /// Commits candidates in order, moving each accepted new peak onto its permanent peak. A
        /// permanent peak whose name is shared by Confirmative peaks is matched only if every one
        /// of those is still unmatched, has a candidate and passes ConfirmByScan; those peaks are
        /// then matched first. If some of them are already matched, the peak goes straight to its
        /// own check.
        /// </summary>
        private static void ApplyVariants(this IEnumerable<IdentificationVariant> variants, Channel[] channels,
                                          IMSData msData, object projectSettings, ILog log)
        {
            // This object marks permanent peaks whose scan check failed. Their non-null Points
            // make later candidates skip them in this call, and the finally block resets them to
            // null.
            var identificationDoubtfulPoints = new PeakPoints();
            // Finds the first candidate of a peak, in sort order, whose new peak is still
            // unclaimed. variants is a deferred query, so each call re-runs it against the current
            // peaks. The foreach below walks the order that was buffered when it started.
            Func<Peak, IdentificationVariant> findVariant = (peak) => variants.FirstOrDefault(variant => variant.PermanentPeak == peak && variant.NewPeak.Points != null);
            try
            {
                foreach (var variant in variants)
                {
                    var permanentPeak = variant.PermanentPeak;
                    var newPeak = variant.NewPeak;
                    // Only permanent peaks that are not yet matched are handled, so the first
                    // candidate in sort order wins, and a peak matched earlier in this loop keeps
                    // its match; a candidate whose new peak was already taken is skipped.
                    if (permanentPeak.Identification != PeakIdentification.Confirmative && permanentPeak.Points == null && newPeak.Points != null)
                    {
                        // Confirmative peaks are gathered by name across all channels, not only
                        // the candidate's channel.
                        var confirmativePeaks = channels.SelectMany(channel => channel.Peaks, (channel, peak) => new { channel, peak })
                                           .Where(c => c.peak.Identification == PeakIdentification.Confirmative
                                                       && c.peak.Name == permanentPeak.Name)
                                           .Select(c => c.peak)
                                           .ToArray();
                        if (confirmativePeaks.Any())
                        {
                            if (confirmativePeaks.All(peak => peak.Points == null))
                            {
                                // If any of them lacks a usable candidate or fails the scan check,
                                // this candidate is dropped; later candidates of the same
                                // permanent peak are still tried.
                                if (confirmativePeaks.Any(confirmativePeak =>
                                    {
                                        var confirmativeVariant = findVariant(confirmativePeak);
                                        return confirmativeVariant == null || !ConfirmByScan(confirmativeVariant.PermanentPeak, confirmativeVariant.NewPeak, msData, projectSettings, log);
                                    }))
                                    continue;
                                foreach (var confirmativePeak in confirmativePeaks.Select(findVariant).ToArray())
                                    confirmativePeak.PermanentPeak.TransferFrom(confirmativePeak.NewPeak, channels);
                            }
                        }
                        // A failed check parks the peak on the marker instead of leaving it null,
                        // so no weaker candidate is tried for it in this call.
                        if (ConfirmByScan(permanentPeak, newPeak, msData, projectSettings, log))
                            permanentPeak.TransferFrom(newPeak, channels);
                        else
                            permanentPeak.Points = identificationDoubtfulPoints;
                    }
                }
            }
            finally
            {
                // This runs even when an exception occurs, so the marker object never remains on a
                // peak after this method.
                foreach (var peak in channels.SelectMany(channel => channel.Peaks))
                    if (peak.Points == identificationDoubtfulPoints)
                        peak.Points = null;
            }
        }

        /// <summary>
        /// Fits linear scales from a channel's Reper peaks and uses them to set each peak's
        /// calculated time, index and retention factor. The time scale maps stored retention times
        /// to observed apex times. The index scale maps the apex time, or log10 of apex time minus
        /// dead time, to stored indices. Returns only the time scale, or null when no Reper pair
        /// exists.
        /// </summary>
        private static LinearChange CalcRetentionScales(Peaks peaks, IdentificationIndex identificationIndex, double deadTime, bool useUndetectedRepers)
        {
            var p = peaks.Where(peak => peak.IsPermanent && peak.Identification == PeakIdentification.Reper).ToArray();
            var retentionTimeScaleManager = new LinearChange(
                p.Select(peak => new { peak, retTime = (double?)peak.Retention.Time.Value })
                    .Where(c => c.retTime.HasValue)
                    .Select(c => new { c, topTime = c.peak.Points == null ? (!useUndetectedRepers ? (double?) null : c.retTime) : c.peak.Points.Top.Time})
                    .Where(c => c.topTime.HasValue)
                    .Select(c => new KeyValuePair <double, double>(c.c.retTime.Value, c.topTime.Value))
            );
            if (!retentionTimeScaleManager.Any())
                retentionTimeScaleManager = null;
            var retentionIndexScaleManager = new LinearChange(
                p.Select(peak => new { peak, retIndex = (double?)peak.Retention.Index.Value })
                    .Where(c => c.retIndex.HasValue)
                    .Select(c => new { c, topTime = c.peak.Points == null ? (!useUndetectedRepers ? (double?)null : c.peak.Retention.Time.Value) : c.peak.Points.Top.Time})
                    .Where(c => c.topTime.HasValue)
                    .Select(c => new { c, time = identificationIndex == IdentificationIndex.Logarithmic
                                                 ? Math.Log10(c.topTime.Value - deadTime)
                                                 : c.topTime.Value })
                    .Select(c => new KeyValuePair <double, double>(c.time, c.c.c.retIndex.Value)));
            if (!retentionIndexScaleManager.Any())
                retentionIndexScaleManager = null;

            foreach (var peak in peaks)
            {
                var retentionTime = peak.Retention.Time.Value ?? double.NaN;
                // Reper peaks keep their stored time unmapped; a missing stored time gives NaN.
                peak.Calculation.Time = retentionTimeScaleManager == null || peak.Identification == PeakIdentification.Reper ? retentionTime : retentionTimeScaleManager.Time2Value(retentionTime);
                // A detected non-permanent peak with no stored time and a NaN calculated time
                // takes its apex time as its stored time.
                if (!peak.IsPermanent && peak.Points != null)
                    if(peak.Retention.Time.Value == null && double.IsNaN(peak.Calculation.Time))
                        peak.Retention.Time.Value = peak.Points.Top.Time;

                var retentionIndex = peak.Retention.Index.Value ?? double.NaN;
                // Only detected non-Reper peaks get their index from the scale; all other peaks
                // keep their stored index, or NaN.
                peak.Calculation.Index = retentionIndexScaleManager == null || peak.Points == null || peak.Identification == PeakIdentification.Reper ? retentionIndex : retentionIndexScaleManager.Time2Value(identificationIndex == IdentificationIndex.Logarithmic ? Math.Log10(peak.Points.Top.Time - deadTime) : peak.Points.Top.Time);
                if (!peak.IsPermanent && !double.IsNaN(peak.Calculation.Index))
                    if (peak.Retention.Index.Value == null)
                        peak.Retention.Index.Value = peak.Calculation.Index;
                // Example: calculated time 6 with dead time 2 gives a factor of 2.
                peak.Calculation.RetentionFactor = peak.Calculation.Time / deadTime - 1;
            }
            return retentionTimeScaleManager;
        }

        /// <summary>
        /// Clears earlier scan flags, runs the matching passes, and returns the time scale fitted
        /// for each channel after Reper matching. An entry is null for a channel with no usable
        /// Reper. checkCancel is called between passes.
        /// </summary>
        internal static LinearChange[] Run(Channel[] channels, IMSData msData, object projectSettings,
                                           ProcessIdentification settings, ILog log, Action checkCancel)
        {
            foreach (var channel in channels)
                foreach (var peak in channel.Peaks)
                    foreach (var msdIdentification in peak.MsdIdentifications)
                        msdIdentification.IsWrong = false;
            // Each permanent peak's detected data moves into a fresh non-permanent peak, so
            // matching starts over. ToArray is needed because the loop adds to the same list it
            // reads.
            foreach (var channel in channels)
                foreach (var peak in channel.Peaks.Where(peak => peak.IsPermanent && peak.Points != null).ToArray())
                    channel.Peaks.Add(new Peak().TransferFrom(peak, null));

            foreach (var channel in channels)
            {
                // All permanent peaks have just lost their points, so these scales come only from
                // undetected Repers, when allowed, and the returned scales are discarded.
                CalcRetentionScales(channel.Peaks, settings.Index, settings.DeadTime, settings.UseUndetectedRepers);
                checkCancel();
            }

            if (!String.IsNullOrEmpty(settings.Solvent))
            {
                // Solvent names are split on ';' and trimmed, and blank entries are dropped.
                var solvents = settings.Solvent.Split(';').Select(s => s.Trim()).Where(s => !String.IsNullOrWhiteSpace(s)).ToArray();
                // Solvent peaks are matched by time, preferring the tallest candidate; unlike
                // FindVariants, this query applies no Reper filter.
                channels.SelectMany(channel => channel.Peaks, (channel, permanentPeak) => new {channel, permanentPeak})
                        .Where(channel => channel.permanentPeak.IsPermanent
                                            && channel.permanentPeak.Identification != PeakIdentification.Undetected
                                            && channel.permanentPeak.Retention.Time.Value.HasValue
                                            && solvents.Contains(channel.permanentPeak.Name))
                        .Select(c => new { c, window = c.permanentPeak.Calculation.Time * c.permanentPeak.Retention.Time.Percent / 100 })
                        .SelectMany(c => c.c.channel.Peaks.Where(peak => !peak.IsPermanent && peak.Points != null), (channelPermanentPeak, newPeak) => new {channelPermanentPeak, newPeak})
                        .Select(c => new { c, distance = Math.Abs(c.channelPermanentPeak.c.permanentPeak.Calculation.Time - c.newPeak.Points.Top.Time) })
                        .Where(c => !double.IsNaN(c.distance) && !double.IsNaN(c.c.channelPermanentPeak.window) && c.distance < c.c.channelPermanentPeak.window)
                        .Select(c => new IdentificationVariant { PermanentPeak = c.c.channelPermanentPeak.c.permanentPeak, NewPeak = c.c.newPeak, Distance = c.distance, Window = c.c.channelPermanentPeak.window })
                        .SortVariants(IdentificationWindow.MaxHeight)
                        .ApplyVariants(channels, msData, projectSettings, log);
                checkCancel();
            }

            // Repers are matched before the scales are recomputed, so the second scale pass uses
            // their observed apex times.
            FindVariants(channels, RetentionType.Time, true).SortVariants(settings.Reper).ApplyVariants(channels, msData, projectSettings, log);
            checkCancel();
            var retentionScaleResults = new LinearChange[channels.Length];
            for (int i = 0; i < channels.Length; i++)
            {
                retentionScaleResults[i] = CalcRetentionScales(channels[i].Peaks, settings.Index, settings.DeadTime, settings.UseUndetectedRepers);
                checkCancel();
            }

            // Remaining peaks are matched by time first, then by index for those still unmatched.
            foreach (var retentionType in new[] { RetentionType.Time, RetentionType.Index })
            {
                FindVariants(channels, retentionType, false).SortVariants(settings.Usual).ApplyVariants(channels, msData, projectSettings, log);
                checkCancel();
            }
            // Reper peaks still without points after all passes are reported by name in a single
            // warning.
            var reperNames = channels.SelectMany(channel => channel.Peaks, (channel, peak) => new { channel, peak })
                           .Where(c => c.peak.Identification == PeakIdentification.Reper
                                       && c.peak.IsPermanent
                                       && c.peak.Points == null)
                           .Select(c => c.peak.Name)
                           .ToArray();
            if (reperNames.Length != 0)
                log.Warn(String.Format(Properties.Resources.Msg_ReperIsNotFound, String.Join(", ", reperNames)), null);
            return retentionScaleResults;
        }
    }
}
