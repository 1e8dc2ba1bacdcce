/*
 * Code-behind for a view that edits a list of scans held by a TSimChinaViewModel. Buttons add,
 * remove or reset scans, or generate scans from a saved search-result file. Generation runs
 * through ButtonGenerateFromFileClick, which shows a file dialog, loads the result, asks for
 * window width and ion count, and validates them. It then stores both values, tries NIST setup and
 * calls BuildMethod. BuildMethod makes one scan per triangle that has a candidate. Its name and
 * masses come from the local library through a NIST CAS-number lookup when possible, and otherwise
 * from the triangle's own strongest masses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.SearchResult;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.A4MSD.UI.Classes;
using Welnovel.A4MSD.UI.Classes.ViewModel.Modes;
using Welnovel.A4MSD.UI.Properties;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.FileDataAcces;
using Welnovel.Analytic31.NIST;
using Welnovel.Controls.Common;
using Welnovel.MSD.ComponentsLib;

namespace Welnovel.A4MSD.UI.UserControls.SubView
{
    /// <summary>
    /// Interaction logic for TSimChinaView.xaml
    /// </summary>
    public partial class TSimChinaView
    {
        /// <summary>
        /// The file name is joined to Paths.References by CustomLibFileName to form the library
        /// path.
        /// </summary>
        private const string libFileName = "SimLibrary.bin";
        private string _customLibFileName;
        /// <summary>
        /// Filled once by the Library getter. An empty library that came from a failed load is
        /// cached too, so the file is not read again by this instance.
        /// </summary>
        private Library _library;

        public TSimChinaView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty TSimChinaViewModelProperty =
            DependencyProperty.Register("TSimChinaViewModel", typeof (TSimChinaViewModel), typeof (TSimChinaView),
                                        new PropertyMetadata(null));

        public TSimChinaViewModel TSimChinaViewModel
        {
            get { return (TSimChinaViewModel) GetValue(TSimChinaViewModelProperty); }
            set { SetValue(TSimChinaViewModelProperty, value); }
        }

        public static readonly DependencyProperty ConfigProperty =
            DependencyProperty.Register("Config", typeof (MSConfig), typeof (TSimChinaView), new PropertyMetadata(null));

        public MSConfig Config
        {
            get { return (MSConfig) GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }

        private void AddScan(object sender, RoutedEventArgs e)
        {
            TSimChinaViewModel.AddScan();
        }

        private void RemoveScan(object sender, RoutedEventArgs e)
        {
            DeleteItems();
        }

        private void Default(object sender, RoutedEventArgs e)
        {
            TSimChinaViewModel.Default();
        }

        private void OnDelete(TSimGrid obj)
        {
            DeleteItems();
        }

        private void DeleteItems()
        {
            // The selection is copied into an array before RemoveScans runs, so removing rows does
            // not change the collection being passed. Every selected row must be a
            // TSimChinaScanViewModel, or the cast throws.
            TSimChinaViewModel.RemoveScans(tSimGrid.SelectedItems.Cast<TSimChinaScanViewModel>().ToArray());
        }

        private T Convert<T>(string value, T defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            if (typeof (T) == typeof (double) || typeof (T) == typeof (int))
            {
                return (T) System.Convert.ChangeType(value.ToDouble(), typeof(T));
            }
            throw new NotSupportedException();
        }

        private void ButtonGenerateFromFileClick(object sender, RoutedEventArgs e)
        {
            if (TSimChinaViewModel == null)
            {
                return;
            }
            var config = TSimChinaViewModel.Config;
            // The dialog is a delegate on the config. Without one, generation is silently skipped.
            if (config.ShowProjectDialog == null)
            {
                return;
            }
            string fileName = config.ShowProjectDialog();

            // An empty file name is treated as a cancelled dialog.
            if (!string.IsNullOrEmpty(fileName))
            {
                MSDSearchResult result = FileDataUtils.LoadMSDSearchResult(fileName);
                if (result == null || !result.Triangles.Any())
                {
                    config.ShowMessage("Нет результатов поиска");
                    return;
                }
                // These keys hold the last accepted width and ion count. The defaults of 0.5 and 3
                // apply when nothing has been stored yet.
                double width = Convert(config.LoadValue("FBI_Mulder"), 0.5);
                int count = Convert(config.LoadValue("FBI_Scully"), 3);

                // ShowParams returns the edited values in the order they were passed, width then
                // count. A null return means the user cancelled.
                double[] userValue = config.ShowParams(new double[] {width, count});
                if (userValue == null)
                {
                    config.ShowMessage(Properties.Resources.TSimChinaView_ButtonGenerateFromFileClick_Создание_режима_прервано);
                    return;
                }
                width = (double)userValue[0];
                // Casting to int truncates toward zero. For example, 3.9 becomes 3 and 0.7 becomes
                // 0, which the count check below rejects.
                count = (int)(double)userValue[1];

                if (width <= 0)
                {
                    config.ShowMessage(string.Format(Properties.Resources.TSimChinaView_ButtonGenerateFromFileClick_Плохая_ширина_окна__0_, width));
                    return;
                }

                if (count < 1)
                {
                    config.ShowMessage(string.Format(Properties.Resources.TSimChinaView_ButtonGenerateFromFileClick_Плохое_количество_ионов__0_, count));
                    return;
                }

                // Values are saved only after they pass validation. They are written in invariant
                // culture so the stored text does not depend on the user's locale.
                config.StoreValue("FBI_Mulder", width.ToString(CultureInfo.InvariantCulture));
                config.StoreValue("FBI_Scully", count.ToString(CultureInfo.InvariantCulture));

                // A failed setup only shows a warning and generation continues. Per triangle, any
                // exception or null from the NIST lookup sends GetComponentInfo to the triangle's
                // own masses.
                if (!Nist.Instance.SetupSearch())
                {
                    config.ShowMessage(Properties.Resources.TSimChinaView_ButtonGenerateFromFileClick_Нист_не_настроен__Поиск_в_библиотеке_выполняться_не_будет_);
                }
                BuildMethod(result, TSimChinaViewModel, width, count);
            }
        }

        /// <summary>
        /// Triangles without a Candidate are skipped, so the list can be shorter than ts.Count or
        /// empty. Retention time is rounded to three decimals, so 12.34567 becomes 12.346.
        /// ApplyNewScans receives the complete list in triangle order.
        /// </summary>
        private void BuildMethod(MSDSearchResult result, TSimChinaViewModel simChina, double windowWidth, int countIons)
        {
            var ts = result.Triangles;
            var scans = new List<TSimChinaScan>(ts.Count);
            foreach (var triangle in ts.Where(a => a.Candidate != null))
            {
                var info = GetComponentInfo(triangle, countIons);
                if (info == null)
                {
                    continue;
                }
                var scan = new TSimChinaScan
                    {
                        Name = info.Name,
                        RetentionTime = Math.Round(triangle.ReperTime, 3),
                        WindowWidth = windowWidth,
                        Masses = info.Masses
                    };
                scans.Add(scan);
            }

            simChina.ApplyNewScans(scans);
        }

        public string CustomLibFileName
        {
            get
            {
                return _customLibFileName ??
                       (_customLibFileName = Path.Combine(Paths.References, libFileName));
            }
        }

        public Library Library
        {
            get { return _library ?? (_library = LoadLibrary()); }
        }

        /// <summary>
        /// A missing file or any exception while loading yields an empty library. With an empty
        /// library, GetComponentInfoEx returns null at once and every scan falls back to the
        /// triangle's masses.
        /// </summary>
        private Library LoadLibrary()
        {
            var newLib = new Library
            {
                Components = new LibComponent[0]
            };

            try
            {
                if (!File.Exists(CustomLibFileName))
                {
                    return newLib;
                }
                return LibUtils.LoadFromFile(CustomLibFileName);
            }
            catch (Exception)
            {
                return newLib;
            }
        }

        internal class ComponentInfo
        {
            public string Name { get; set; }

            public double[] Masses { get; set; }

            public ComponentInfo(string name, double[] masses)
            {
                Name = name;
                Masses = masses;
            }
        }

        /// <summary>
        /// Returns null, never throws, when the library is empty, NIST has no info for the
        /// candidate, no component has the same CAS number, or anything fails. On a match it takes
        /// the first count ions in the library's own order.
        /// </summary>
        private ComponentInfo GetComponentInfoEx(Triangle triangle, int count)
        {
            try
            {
                if (!Library.Components.Any())
                {
                    return null;
                }

                var info = Nist.Instance.GetAdvancedInfo(triangle.Candidate);
                if (info == null)
                {
                    return null;
                }

                var lc = Library.Components.FirstOrDefault(a => a.CasNo == info.CasNo);
                if (lc == null)
                {
                    return null;
                }
                return new ComponentInfo(lc.Name, lc.Ions.Take(count).ToArray());
            }
            catch (Exception)
            {
                return null;
            }
        }

        private ComponentInfo GetComponentInfo(Triangle triangle, int count)
        {
            var info = GetComponentInfoEx(triangle, count);
            if (info != null)
            {
                return info;
            }

            // Masses and abundances are paired only up to the shorter array. Pairs are ranked by
            // mass times abundance, and the top count masses are kept. For example, masses 43, 57
            // and 71 with abundances 100, 80 and 10 give weights 4300, 4560 and 710. With count 2
            // the result is 57, 43.
            int length = Math.Min(triangle.Masses.Length, triangle.Abound.Length);
            var masses = new List<MassesData>();

            for (int i = 0; i < length; i++)
            {
                masses.Add(new MassesData(triangle.Masses[i], triangle.Abound[i]));
            }

            return new ComponentInfo(triangle.Candidate.Name.Name, masses.OrderByDescending(a => a.Weight).Take(count).Select(a => (double)a.Mass).ToArray());
        }
    }

    /// <summary>
    /// Holds a mass, its abundance, and their product as the ranking weight used by
    /// GetComponentInfo.
    /// </summary>
    internal class MassesData
    {
        public uint Mass { get; set;}

        public uint Abound { get; set; }
        
        public uint Weight { get; set; }

        public MassesData(uint mass, uint abound)
        {
            Mass = mass;
            Abound = abound;
            Weight = mass * abound;
        }
    }
}
