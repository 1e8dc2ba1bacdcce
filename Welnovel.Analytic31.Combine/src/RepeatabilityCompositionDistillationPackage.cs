/*
 * Builds one RepeatabilityPackage per chromatogram. It then groups the packages whose sorted
 * channel-name lists are equal into channel compositions, and writes each composition's id back
 * onto its packages so later steps can average chromatograms per composition. The Tedlar package
 * volume is averaged across all packages. DgVolume and DcMass start at zero and are set by
 * callers. GetDensityFromPassports averages the valid passport densities of the packages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Analytic31.Combine.Properties;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.Combine.Calculations
{
    public class RepeatabilityCompositionDistillationPackage
    {
        public RepeatabilityCompositionDistillationPackage(string normalizationChannelId, IEnumerable<Chromatogram.Model.Chromatogram> chromatograms, bool ignoreSimDist = false, string channelsForHydrocarbonComposition = "", bool isSulfurComposition = false)
        {
            NormalizationChannelId = normalizationChannelId;
            // ToList runs Create once per chromatogram, so Packages and the grouping loop below
            // share the same instances and the composition ids written below are visible through
            // Packages.
            var packageList = chromatograms.Select(chr => RepeatabilityPackage.Create(normalizationChannelId,
                chr,
                ignoreSimDist,
                channelsForHydrocarbonComposition,
                isSulfurComposition)).ToList();
            Packages = packageList.AsReadOnly();

            var channelCompositions = new List<RepeatabilityChannelComposition>();
            foreach (var package in packageList)
            {
                // Sorting makes the key independent of channel order. For example, channels B then
                // A, and A then B, both give "A, B".
                var curChannels = string.Join(", ", package.Channels.Select(ch => ch.Channel.Name).OrderBy(n => n));
                var channelComposition = channelCompositions.FirstOrDefault(c => c.Channels == curChannels);

                if (channelComposition == null)
                {
                    // The first package with a given channel set starts a new composition, seeded
                    // with its own uid.
                    var newChannelComposition = new RepeatabilityChannelComposition(curChannels, package.Uid);
                    channelCompositions.Add(newChannelComposition);
                    package.ChannelCompositionId = newChannelComposition.Id;
                }
                else
                {
                    // Later packages with the same channel set join the existing composition, so
                    // its uid list keeps the packages' order.
                    channelComposition.ChromatogramUids.Add(package.Uid);
                    package.ChannelCompositionId = channelComposition.Id;
                }
            }

            ChannelCompositions = channelCompositions.AsReadOnly();
            // Average of the per-package TedlarPackageVolume values, computed by the shared
            // helper.
            TedlarPackageVolume = CombineHelper.AverageBySettings(Packages,
                true,
                p => p.TedlarPackageVolume,
                0);
            DgVolume = 0;
            DcMass = 0;
        }

        public string PackageId { get; set; }

        public string NormalizationChannelId { get; }

        public ReadOnlyCollection<RepeatabilityPackage> Packages { get; }

        public ReadOnlyCollection<RepeatabilityChannelComposition> ChannelCompositions { get; }

        public double TedlarPackageVolume { get; }

        public double DgVolume { get; set; }

        public double DcMass { get; set; }

        /// <summary>
        /// A density that is NaN or not positive counts as missing and adds a message with that
        /// chromatogram's number; isDg chooses the message text. The result is the mean of the
        /// valid densities. For example, 0.8, NaN and 0.9 give 0.85. If none are valid, it throws
        /// only when withInform is set and at least one message exists; otherwise it returns NaN.
        /// </summary>
        public double GetDensityFromPassports(bool withInform, bool isDg)
        {
            var densityList = new List<double>();
            var errorMessages = new List<string>();
            foreach (var package in Packages)
            {
                if (double.IsNaN(package.Density) || package.Density <= 0)
                {
                    errorMessages.Add(string.Format(isDg ? Resources.DistillationErrorDgDensityNotSpecified : Resources.DistillationErrorDcDensityNotSpecified,
                        package.ChromatogramNumber));
                }
                else
                {
                    densityList.Add(package.Density);
                }
            }

            // With no packages at all, both lists are empty, so NaN is returned without throwing.
            if (densityList.Count() < 1 && errorMessages.Count() > 0 && withInform)
            {
                throw new DistillationSetException(errorMessages);
            }

            return densityList.Count() >= 1 ? densityList.Average() : Double.NaN;
        }

        public class RepeatabilityPackage : DistillationPackage
        {
            /// <summary>
            /// Flags the chromatogram as having a normalization detector when any process id
            /// contains "Fractions.Id". It keeps only channels that are integrable and pass
            /// IsValidChannel. It wraps each kept channel in a DistillationChannel and reads
            /// volume, mass and density from the chromatogram passport.
            /// </summary>
            public static RepeatabilityPackage Create(string normalizationChannelId,
                Chromatogram.Model.Chromatogram chromatogram,
                bool ignoreSimDist = false,
                string channelsNameForHydrocarbonComposition = "",
                bool isSulfurComposition = false)
            {
                var isExistNormDetector = chromatogram.Processes.Any(
                    p => p.Id.Contains("Fractions.Id")
                );

                var channels = chromatogram.Channels.Where(chn =>
                {
                    string errMessage;
                    return chn.IsIntegrable && DistillationCommonFunctions.IsValidChannel(chn, out errMessage);
                }).ToList();


                var chromatogramNumber = chromatogram.Number;
                var distillationChannels = new List<DistillationChannel>();
                foreach (var chn in channels)
                {
                    // The normalization and hydrocarbon-composition flags are substring tests on
                    // the given strings. A sulfur composition never marks a channel as
                    // hydrocarbon. SimDist is skipped when the caller asks for it or when a
                    // normalization detector exists.
                    var curDistChannel = new DistillationChannel(
                        chn,
                        chromatogramNumber,
                        normalizationChannelId.Contains(chn.Name),
                        ignoreSimDist || isExistNormDetector,
                        !isSulfurComposition && channelsNameForHydrocarbonComposition.Contains(chn.Name)
                    );

                    distillationChannels.Add(curDistChannel);
                }

                // Package id lists normalization channels first, then the rest ordered by
                // IdentityFunction, all joined with " / ".
                var packageId = string.Join(" / ", distillationChannels
                    .OrderByDescending(ch => ch.IsNormalization)
                    .ThenBy(DistillationCommonFunctions.IdentityFunction)
                    .Select(chn => chn.Channel.Name));

                var tedlarPackageVolume = DistillationCommonFunctions.GetVolumeFromPassport(chromatogram);
                var dcMass = DistillationCommonFunctions.GetWeightFromPassport(chromatogram);
                var density = DistillationCommonFunctions.GetDensityFromPassport(chromatogram);
                var package = new RepeatabilityPackage(packageId, normalizationChannelId, distillationChannels)
                {
                    ChromatogramNumber = chromatogram.Number,
                    ChromatogramVolume = chromatogram.Sample.Volume.Value,
                    IsExistNormDetector = isExistNormDetector,
                    TedlarPackageVolume = tedlarPackageVolume,
                    DcMass = dcMass,
                    Density = density,
                    ChannelsNameForHydrocarbonComposition = channelsNameForHydrocarbonComposition,
                    IsSulfurComposition = isSulfurComposition
                };

                return package;
            }

            /// <summary>
            /// Private, so Create is the only way to build a package.
            /// </summary>
            private RepeatabilityPackage(string packageId,
                string normalizationChannelId,
                IEnumerable<DistillationChannel> channels = null) : base(packageId, normalizationChannelId, channels)
            {
            }


            public int ChromatogramNumber { get; private set; }
            public double ChromatogramVolume { get; private set; }
            public double TedlarPackageVolume { get; private set; }
            public double DcMass { get; private set; }
            public double Density { get; private set; }
            public bool IsExistNormDetector { get; private set; }
        }

        /// <summary>
        /// Id is "#" plus a new GUID, so every composition gets a distinct id even when channel
        /// strings repeat. Channels holds the comma-joined sorted names used as the grouping key.
        /// </summary>
        public class RepeatabilityChannelComposition
        {
            public RepeatabilityChannelComposition(string channels, string chromatogramUid)
            {
                Id = "#" + Guid.NewGuid();
                Channels = channels;
                ChromatogramUids = new List<string> {chromatogramUid};
            }

            public string Id { get; }

            public string Channels { get; }

            /// <summary>
            /// Mutable: the outer constructor appends the uid of each later package with the same
            /// channel set.
            /// </summary>
            public List<string> ChromatogramUids { get; }
        }
    }
}
