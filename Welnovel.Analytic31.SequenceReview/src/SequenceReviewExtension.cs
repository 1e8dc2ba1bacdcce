/*
 * Runs the sequence review calculation. Calculate picks a set of chromatogram packages and passes
 * them to GetComponents. The set is the chromatograms loaded for the selected groups or, when
 * IsShowSequenceDetail is set, every chromatogram file listed in the plan at
 * Settings.LastReviewedSequence. GetComponents merges the permanent peaks of integrable channels
 * by name into components sorted by retention time, attaches one detail per occurrence and
 * computes each component's area RSD. The outcome is stored as Result (components plus packages)
 * and as ReportResult (components only); Settings is created once in the constructor and read on
 * every run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using Welnovel.Analytic31.Calculation;
using Welnovel.Analytic31.Calculation.Classes;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.DataProcess;
using Welnovel.Analytic31.SequenceReview.Properties;
using Welnovel.Analytic31.SequenceReview.SettingsEdit;
using Welnovel.Chromatogram.Manager;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Model.Helpers;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.SequenceReview
{
    public class SequenceReviewExtension : DefaultCalculation, IExtendedExtension
    {
        public SequenceReviewExtension()
        {
            Settings = new SequenceReviewSettings();

            // Registers this assembly's resource manager with Enums, the same helper
            // SequenceReviewSettings uses to turn enum values into strings.
            Enums.AddResourceManager(Resources.ResourceManager);
        }

        public SequenceReviewSettings Settings { get; private set; }

        public const string SequenceReviewExtensionId = "Welnovel.Analytic31.SequenceReview";

        public override string Id { get { return SequenceReviewExtensionId; } }

        public override string Name
        {
            get
            {
                return Resources.SequenceReviewExtension_Name_Обзор_планов;
            }
        }

        public override string Icon { get { return Resources.ExtensionIcon; } }

        public override BaseSettings GetSettings()
        {
            return Settings;
        }

        public override void Calculate(CalculationObject param)
        {
            // Cleared first so that, if loading throws, ReportResult does not still hold the
            // previous run's components.
            ReportResult = null;

            LoadDataForSequence();
            LoadedResult result = LoadChromatograms(param, Settings.GroupsInfo, LoadOptions.Full);

            // With IsShowSequenceDetail set, the plan file's chromatograms, reloaded with MSD
            // data, take the place of the group chromatograms in result; otherwise
            // result.PackagesEx is used as is.
            List<ChromatogramPackageEx> packagesEx = Settings.IsShowSequenceDetail
                                                         ? LoadDataForSequence()
                                                         : result.PackagesEx;

            //Объединенные хроматограммы по последовательности
            ObservableCollection<Component> components = GetComponents(packagesEx);

            // Result carries both lists, while ReportResult gets the same components collection
            // instance alone.
            Result = new SequenceReviewResult { Components = components, PackagesEx = packagesEx };

            ReportResult = components;
        }

        /// <summary>
        /// Loads every chromatogram file named by the events of the plan at LastReviewedSequence,
        /// in event order. A missing path gives an empty list; a file that fails to load is left
        /// out and the later ones are still loaded.
        /// </summary>
        private List<ChromatogramPackageEx> LoadDataForSequence()
        {
            string path = Settings.LastReviewedSequence;
            var packagesEx = new List<ChromatogramPackageEx>();

            // File.Exists is also false for a null or empty path, so an unset LastReviewedSequence
            // yields an empty list.
            if (!File.Exists(path))
            {
                return packagesEx;
            }

            try
            {
                // If the plan cannot be read, the outer catch returns the empty list; if
                // enumeration fails part way, the packages loaded so far are returned.
                Plan plan = Serializer.DeserializeFromXml<Plan>(path);

                // Flattens the chromatogram file names of all events, keeping event order and each
                // event's own list order.
                foreach (string fileName in plan.Events.SelectMany(e => e.Chromatograms))
                {
                    try
                    {
                        // Only the main chromatogram, channel properties, peaks and samples are
                        // read; these cover the channels, peaks and sample that GetComponents
                        // uses.
                        ChromatogramPackage package = ChromatogramPackageSerializer
                            .Deserialize(
                                fileName,
                                ChromatogramPackageDepth.MainChromatogram | ChromatogramPackageDepth.ChanneslProperties |
                                ChromatogramPackageDepth.Peaks | ChromatogramPackageDepth.Samples);

                        // The provider string both selects the store and names the MSD data to
                        // load; it is kept as ProviderString, which GetComponents puts into
                        // ComponentDetail.File.
                        string providerString = package.Chromatogram.Provider;
                        var ecmData = Common.CreateStore(providerString).DataProvider.LoadMSDData(providerString);

                        var packageEx = new ChromatogramPackageEx(providerString, package, ecmData);

                        packagesEx.Add(packageEx);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            return packagesEx;
        }

        //Объединие хроматограмм по последовательности.
        private static ObservableCollection<Component> GetComponents(List<ChromatogramPackageEx> packagesEx)
        {
            // First pass: one Component per distinct name of a permanent peak on an integrable
            // channel, with Detector, Group and Time from the first such peak met in package,
            // channel and peak order.
            var componentsTemp = new List<Component>();

            foreach (ChromatogramPackageEx packageEx in packagesEx)
            {
                IEnumerable<Channel> channels = packageEx.Package.Chromatogram.Channels.Where(c => c.IsIntegrable);

                foreach (Channel channel in channels)
                {
                    IEnumerable<Peak> intPeaks = channel.Peaks.Where(p => p.IsPermanent);

                    foreach (Peak peak in intPeaks)
                    {
                        // Matched by name alone, so equal names on different channels share one
                        // component.
                        if (componentsTemp.FirstOrDefault(c => c.Name == peak.Name) == null)
                        {
                            // Uses the peak's top point when Points exists, else its retention
                            // time, which becomes 0 when it has no value.
                            double time = peak.Points != null ? peak.Points.Top.Time : peak.Retention.Time.Value.GetValueOrDefault();

                            var component = new Component
                                {
                                    Name = peak.Name,
                                    Detector = channel.Name,
                                    Group = peak.Group,
                                    Time = time,
                                    ComponentDetails = new ObservableCollection<ComponentDetail>()
                                };
                            componentsTemp.Add(component);
                        }
                    }
                }
            }

            // OrderBy is stable, so components with equal times keep their first-seen order.
            var components = new ObservableCollection<Component>(componentsTemp.OrderBy(c => c.Time));

            // Second pass: every qualifying peak, including the one that created its component,
            // becomes a ComponentDetail with the chromatogram's number, date, sample and level and
            // the peak's calculated figures.
            foreach (ChromatogramPackageEx packageEx in packagesEx)
            {
                int number = packageEx.Package.Chromatogram.Number;
                DateTime date = packageEx.Package.Chromatogram.AnalyseDate;
                IEnumerable<Channel> channels = packageEx.Package.Chromatogram.Channels.Where(c => c.IsIntegrable);

                foreach (Channel channel in channels)
                {
                    IEnumerable<Peak> intPeaks = channel.Peaks.Where(p => p.IsPermanent);

                    foreach (Peak peak in intPeaks)
                    {
                        double time = peak.Points != null ? peak.Points.Top.Time : peak.Retention.Time.Value.GetValueOrDefault();

                        var componentDetail = new ComponentDetail
                            {
                                Chromatogram = packageEx.Package.Chromatogram,
                                ChromatogramType = packageEx.Package.Chromatogram.Purpose,
                                Number = number,
                                Date = date,
                                Peak = peak,
                                File = packageEx.ProviderString,
                                SampleName = packageEx.Package.Chromatogram.Sample.Name,
                                Level = packageEx.Package.Chromatogram.GraduationLevelNumber.ToString(),
                                PeakName = peak.Name,
                                RetTime = time,
                                Height = peak.Calculation.Height,
                                Area = peak.Calculation.Area,
                                Function = (string)PluginHelper.Convert(peak.CalibrationFunc),
                                Concentration = peak.Calculation.Concentration.Value,
                                Unit = peak.Concentration.Unit,
                                Asymmetry = peak.Calculation.Asymmetry,
                                Width = peak.Calculation.Width,
                                SignalNoise = peak.Calculation.SignalNoise,
                                FormulaResults = peak.FormulaResult,
                                Channel = channel,
                                MsdData = (Welnovel.A4MSD.Data.IMSData)packageEx.MSDData
                            };

                        // Both passes apply the same filters to the same packages, so every peak
                        // here finds the component made for its name.
                        Component component = components.FirstOrDefault(c => c.Name == peak.Name);

                        if (component != null)
                        {
                            component.ComponentDetails.Add(componentDetail);
                        }
                    }
                }
            }

            // RSD in percent is 100 * sample standard deviation / mean of the positive areas.
            // Example: areas 10, 12 and 14 give mean 12 and squared deviations 4 + 0 + 4 = 8, so 8
            // / (3 - 1) = 4, sqrt 2 and Rsd = 100 * 2 / 12 ≈ 16.7.
            foreach (var component in components)
            {
                try
                {
                    List<ComponentDetail> componentDetails =
                        component.ComponentDetails.Where(c => c.Area > 0).ToList();
                    // Average throws on an empty list, and the catch then leaves Rsd at 0 for a
                    // component with no positive areas.
                    double sredn = componentDetails.Average(c => c.Area);
                    double sumSqr = 0;
                    foreach (ComponentDetail componentDetail in componentDetails)
                    {
                        sumSqr += Math.Pow(componentDetail.Area - sredn, 2);
                    }
                    // Divides by Count - 1; with a single positive area this is 0/0 in double
                    // arithmetic, so Rsd becomes NaN rather than throwing.
                    component.Rsd = 100 * Math.Sqrt(sumSqr / (componentDetails.Count - 1)) / sredn;
                }
                catch
                {
                }
            }
            return components;
        }

        /// <summary>
        /// An Icon object from resources, unlike Icon, which returns the ExtensionIcon resource
        /// string.
        /// </summary>
        public System.Drawing.Icon IconForDesctop
        {
            get { return Resources.Welnovel_Analytic31_SequenceReview; }
        }
    }
}
