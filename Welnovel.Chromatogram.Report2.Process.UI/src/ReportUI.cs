/*
 * Builds the report editor control for the plugin host and keeps the report's section settings
 * saved and its preview re-rendered after each change. GetUserControl loads the data, settings and
 * sections into static fields and resets the sections to defaults when old versions are found. It
 * then hooks change events through Subscribe and through the control's own events. Every change
 * handler ends in SaveSettings, which writes the sections back into the settings and queues a
 * background render into the shared browser. The fields are static, so the latest GetUserControl
 * call decides what later saves and renders use.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Report2.Properties;
using Welnovel.Chromatogram.Report2.Sections;
using Welnovel.ReportHelper;
using FR = Welnovel.Chromatogram.Report2.Process.Report;

namespace Welnovel.Chromatogram.Report2.Process.UI
{
    public class ReportUI : IEditPlugin, IPluginMetadata
    {
        /// <summary>
        /// A single browser is shared by every control this class creates, and Render navigates it
        /// after each render.
        /// </summary>
        private static readonly System.Windows.Forms.WebBrowser Browser = new System.Windows.Forms.WebBrowser {ScriptErrorsSuppressed = true};
        private static ReportSettings _settings;
        private static ObservableCollection<SettingsSection> _sections;
        private static PluginData _data;
        /// <summary>
        /// Guards Render so renders queued from different pool threads never run at the same time.
        /// </summary>
        private static readonly object RenderLock = new object();

        public string Id
        {
            get { return "Rennodex.Chromatogram.Report2.Id"; }
        }

        public object GetUserControl(PluginData data, Extras settings)
        {
            _data = data;
            _settings = new ReportSettings(Id, data, settings);
            _sections = ReportSettings.LoadFromString(_settings.SectionsString);

            // A non-empty result means the stored sections are outdated. They are then replaced by
            // InitSections defaults and saved at once, and the formatted message goes to the
            // control.
            string oldVersionsReport = ReportSettings.CheckOldVersions(_sections);
            if (!string.IsNullOrEmpty(oldVersionsReport))
            {
                oldVersionsReport = string.Format(Resources.ChangedReportVersion, oldVersionsReport);
                _sections = ReportSettings.InitSections();

                SaveSettings();
            }

            // True when every chromatogram in the package has the Average purpose, which includes
            // an empty package, or when the current chromatogram's Number is 0.
            ReportExt.IsCallFromAverages = data.Package.Chromatograms.All(c => c.Purpose == ChromatogramPurpose.Average) || data.Package.Chromatogram.Number == 0;

            Subscribe();
            var uc = new ReportUC(_data, _settings, _sections, Browser, oldVersionsReport);
            // A whole new collection from the control is subscribed before it is saved, so later
            // edits inside it also trigger saves.
            uc.SectionsChanged += sections =>
                                      {
                                          _sections = sections;
                                          Subscribe();
                                          SaveSettings();
                                      };
            uc.DataChanged += (pluginData) =>
                                  {
                                      _data = pluginData;
                                      SaveSettings();
                                  };
            return uc;
        }

        /// <summary>
        /// Removing each handler before adding it means repeated calls leave one subscription per
        /// object. Sections with null Parameters only get their own PropertyChanged hooked.
        /// </summary>
        private void Subscribe()
        {
            _sections.CollectionChanged -= SectionsOnCollectionChanged;
            _sections.CollectionChanged += SectionsOnCollectionChanged;

            foreach (var section in _sections)
            {
                section.PropertyChanged -= SectionOnPropertyChanged;
                section.PropertyChanged += SectionOnPropertyChanged;
                if (section.Parameters != null)
                {
                    section.Parameters.CollectionChanged -= ParametersOnCollectionChanged;
                    section.Parameters.CollectionChanged += ParametersOnCollectionChanged;
                    foreach (var parameter in section.Parameters)
                    {
                        parameter.PropertyChanged -= ParameterOnPropertyChanged;
                        parameter.PropertyChanged += ParameterOnPropertyChanged;
                    }
                }
            }
        }

        private void SectionsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // The new section's own PropertyChanged is hooked here; Subscribe then hooks its
                // Parameters collection and parameters.
                foreach (SettingsSection item in e.NewItems)
                {
                    item.PropertyChanged -= SectionOnPropertyChanged;
                    item.PropertyChanged += SectionOnPropertyChanged;
                }
                Subscribe();
            }
            // Runs for every collection change, including removals and moves, not only additions.
            SaveSettings();
        }

        private void SectionOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            SaveSettings();
        }

        private void ParametersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SaveSettings();
        }

        private void ParameterOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            SaveSettings();
        }

        public void SaveSettings()
        {
            _settings.SectionsString = ReportSettings.SaveReportSettingsToString(_sections);

            // Rendering runs on a pool thread so the editor stays responsive; each save queues its
            // own render, and these run one at a time.
            ThreadPool.QueueUserWorkItem(w =>
            {
                Language.SetupThreadCulture();
                // Render reads the static fields when it runs, not when it was queued. A render
                // therefore shows the sections and data current at that moment, even if several
                // saves queued it.
                lock (RenderLock) Render();
            });
        }

        private static void Render()
        {
            try
            {
                FR.IsPreview = true;
                FR.Render(_data, null, _sections);
                Browser.Navigate(new Uri(FR.ReportPreviewFile));
            }
            catch (Exception e)
            {
                try
                {
                    // The exception text is handed to ReportEngine.ErrorReport, and the browser is
                    // pointed at the preview file again. If that also throws, only the second
                    // error is shown in a message box.
                    ReportEngine.ErrorReport(e.Message + "\n" + e.StackTrace);
                    Browser.Navigate(new Uri(FR.ReportPreviewFile));
                }
                catch (Exception e2)
                {
                    System.Windows.MessageBox.Show(e2.Message, "Error!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
            }
        }
    }
}
