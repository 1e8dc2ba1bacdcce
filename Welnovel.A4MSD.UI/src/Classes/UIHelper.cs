/*
 * Shared UI helpers: tables that pair integer codes with localized captions, a converter that
 * turns a code into its caption, and extension methods for scan lists, mass strings and
 * collections. Mass text is split into numbers that go through Validation.MakeInRange with bounds
 * 1 and 1200 and are deduplicated, and scan lists are cut or padded to a given length.
 * FocusSelectedItem and GetCell bring a DataGrid's selected row into view and move keyboard focus
 * to one of its cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.Model.Classes.Modes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.UI.Classes.ViewModel;
using Welnovel.A4MSD.UI.Properties;
using Welnovel.Controls.Common;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Welnovel.A4MSD.UI.Classes
{
    public class MSDComboBoxValueToString : IValueConverter
    {
        private static MSDComboBoxValueToString _instance = null;

        public static MSDComboBoxValueToString Instance
        {
            get 
            { 
                // Created on first access and reused afterwards.
                if (_instance == null)
                    _instance = new MSDComboBoxValueToString();
                return _instance;
            }
        }

        #region IValueConverter Member

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The converter parameter must be the list of code/caption entries; a missing value or
            // parameter yields the text "Error".
            if (value == DependencyProperty.UnsetValue || value == null || parameter == null)
                return "Error";
            try
            {
                // A value that is not a boxed int, a parameter that is not an
                // IList<MSDComboBoxValue>, or a code absent from the list throws, and the
                // exception text itself is then returned for display.
                int curValue = (int)value;
                return ((IList<MSDComboBoxValue>)parameter).First(a => a.Value == curValue).Text;
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: captions are never converted back to codes.
            throw new System.NotSupportedException();
        }


        #endregion
    }

    public static class UIHelper
    {
        static UIHelper()
        {
            // The arguments alternate code and caption; codes need not be contiguous, e.g. gas
            // reagent uses 0, 1, 2, 4 and mode uses 1 and 3.
            CalibrationGasTypeValues = MSDComboBoxValue.Create(
                1, Resources.CalibrationGasType_BigFlow,
                2, Resources.CalibrationGasType_SmallFlow,
                3, Resources.CalibrationGasType_Off);

            RegistrationTypeValues = MSDComboBoxValue.Create(
                1, Resources.RegistrationType_Profile,
                2, Resources.RegistrationType_Centroid);
            
            IonizationTypeValues = MSDComboBoxValue.Create(
                1, Resources.IonizationType_EI,
                2, Resources.IonizationType_CI);

            GasReagentTypeValues = MSDComboBoxValue.Create(
                0, Resources.GasReagentType_Not,
                1, Resources.GasReagentType_Methan,
                2, Resources.GasReagentType_IsoButan,
                4, Resources.GasReagentType_CO2);

            GasReagentInletValues = MSDComboBoxValue.Create(
                1, Resources.GasReagentInlet_A,
                2, Resources.GasReagentInlet_B);

            ModeTypeValues = MSDComboBoxValue.Create(
                1, Resources.ModeType_Classic,
                3, Resources.ModeType_TSimChina);

            ScanTypeValues = MSDComboBoxValue.Create(
                1, Resources.ScanType_Sim,
                2, Resources.ScanType_Range);

            PolarityTypeValues = MSDComboBoxValue.Create(
                1, Resources.PolarityType_Positive,
                2, Resources.PolarityType_Negative);

            AnalysisLengthTypeValues = MSDComboBoxValue.Create(
                1, Resources.AnalysisLengthType_Chrom,
                2, Resources.AnalysisLengthType_DirectInput,
                3, Resources.AnalysisLengthType_Custom);
        }

        public static MSDComboBoxValueToString MsdComboBoxValueToString
        {
            get { return MSDComboBoxValueToString.Instance; }
        }

        public static readonly MSDComboBoxValue[] AnalysisLengthTypeValues;
        public static readonly MSDComboBoxValue[] CalibrationGasTypeValues;
        public static readonly MSDComboBoxValue[] RegistrationTypeValues;
        public static readonly MSDComboBoxValue[] IonizationTypeValues;
        public static readonly MSDComboBoxValue[] GasReagentTypeValues;
        public static readonly MSDComboBoxValue[] GasReagentInletValues;
        public static readonly MSDComboBoxValue[] ModeTypeValues;
        public static readonly MSDComboBoxValue[] ScanTypeValues;
        public static readonly MSDComboBoxValue[] PolarityTypeValues;


        /// <summary>
        /// Cuts the sequence to newSize, or pads it with new scans copying the last scan's Mass,
        /// MassOrSimWidth and ScanLength; e.g. 2 scans to size 4 gives the 2 originals plus 2
        /// copies of the second. Kept scans are the same objects, and an empty input with newSize
        /// of 0 or more throws from Last().
        /// </summary>
        public static ElementaryScan[] MakeSize(this IEnumerable<ElementaryScan> en, int newSize)
        {
			var lst = en.ToList();
            if(lst.Count > newSize)
            {
                return lst.Take(newSize).ToArray();
            }

            var lastScan = lst.Last();
            while(lst.Count < newSize)
            {
                lst.Add(new ElementaryScan
                {
                    Mass = lastScan.Mass,
                    MassOrSimWidth = lastScan.MassOrSimWidth,
                    ScanLength = lastScan.ScanLength
                });
            }
            return lst.ToArray();
        }

        public static double[] GetRangeMasses(this string value)
        {
            if(string.IsNullOrEmpty(value))
                return new double[] {};

            return GetDoubleValues(value.Split('-'), 1, 1200, true);
        }

        /// <summary>
        /// SIM text is split on spaces and semicolons, so "100;200 300" gives three parts; empty
        /// parts from doubled separators are dropped if they parse to NaN.
        /// </summary>
        public static double[] GetSimMasses(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return new double[] { };

            return GetDoubleValues(value.Split(' ', ';'), 1, 1200, true);
        }


        public static double[] GetDoubleValues(this IEnumerable<string> vals, double min, double max = double.PositiveInfinity, bool distinct = true)
        {
            // Distinct runs after MakeInRange, so it compares the adjusted values, not the raw
            // text.
            var values = vals.Select(a => a.ToDouble(double.NaN)).Where(a => !double.IsNaN(a)).Select(a => Model.Utils.Validation.MakeInRange(a, min, max));
            if(distinct)
                values = values.Distinct();

            return values.ToArray();
        }

        public static string GetSimString<T>(this IEnumerable<T> scans, Func<T, double> selector, int max = int.MaxValue)
        {
            // Written with the invariant culture, so '.' is the decimal separator whatever the
            // current culture; max limits how many items are written.
            return string.Join(" ", scans.Take(max).Select(a => selector(a).ToString(CultureInfo.InvariantCulture)));
        }

        public static string GetRangeString(this IEnumerable<ElementaryScan> scans)
        {
            // Only the first scan is used, shown as "Mass - MassOrSimWidth"; an empty sequence
            // throws.
            var es = scans.First();
            return string.Format(CultureInfo.InvariantCulture, "{0} - {1}", es.Mass, es.MassOrSimWidth);
        }

        public static int IndexOf<T>(this IEnumerable<T> collection, T item, int defIndex = -1)
        {
            // Matches by reference identity, not Equals, so an equal but distinct object is not
            // found.
            return IndexOf(collection, item, colItem => ReferenceEquals(colItem, item), defIndex);
        }

        /// <summary>
        /// Returns the zero-based position of the first item the predicate accepts, or defIndex
        /// when none does.
        /// </summary>
        public static int IndexOf<TCol, TItem>(this IEnumerable<TCol> collection, TItem item, Func<TCol, bool> isSearched, int defIndex = -1)
        {
            int i = 0;
            foreach (var colItem in collection)
            {
                if (isSearched(colItem))
                    return i;
                i++;
            }
            return defIndex;
        }

        public static IEnumerable<ElementaryScan> Clone(IEnumerable<ElementaryScan> scans)
        {
            // Lazy: each enumeration of the result makes fresh copies.
            return scans.Select(Clone);
        }

        /// <summary>
        /// Copies Mass, MassOrSimWidth and ScanLength into a new ElementaryScan.
        /// </summary>
        public static ElementaryScan Clone(ElementaryScan scan)
        {
            return new ElementaryScan
            {
                Mass = scan.Mass,
                MassOrSimWidth = scan.MassOrSimWidth,
                ScanLength = scan.ScanLength
            };
        }

        /// <summary>
        /// Lazily yields the source items followed by the given items; the source is not modified.
        /// </summary>
        public static IEnumerable<T> AddToCollection<T>(this IEnumerable<T> collection, params T[] items)
        {
            foreach (var t in collection)
                yield return t;
            foreach (var t in items)
                yield return t;
        }

        public static IEnumerable<T> RemoveFromCollection<T>(this IEnumerable<T> collection, params T[] items)
        {
            // Lazily skips every occurrence of the given items, compared by reference.
            return collection.Where(colItem => !items.Any(a => ReferenceEquals(a, colItem)));
        }

        public static T Select<T>(this T[] ar, int indexToSelect)
        {
            // When InArrayRange rejects the index, the last element is returned, or default(T) for
            // an empty array.
            return indexToSelect.InArrayRange(ar.Length) ? ar[indexToSelect] : ar.LastOrDefault();
        }

        public static void FocusSelectedItem(DataGrid dGrid, int displayIndex)
        {
            DataGrid dataGrid = dGrid;
            dataGrid.SelectionUnit = DataGridSelectionUnit.FullRow;
            
            var selIndex = dataGrid.Items.IndexOf(dataGrid.SelectedItem);
            // No selected item in the grid (index -1) means nothing to focus.
            if (selIndex < 0)
                return;

            dataGrid.ScrollIntoView(dataGrid.SelectedItem);
            // Forcing layout after scrolling gives the grid a chance to generate the row container
            // that ContainerFromIndex looks up.
            dataGrid.UpdateLayout();
            // The row container may be null if not generated yet; the cell is then null too, and
            // nothing is focused.
            var row = dataGrid.ItemContainerGenerator.ContainerFromIndex(selIndex) as DataGridRow;
            var cel = GetCell(dataGrid, row, displayIndex);

            if (cel != null)
                cel.Focus();
        }

        private static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                var presenter = VisualHelper.FindVisualChild<DataGridCellsPresenter>(rowContainer);
                // The cell is looked up by index among the row's cell containers; if it has not
                // been generated, the grid scrolls that column into view and tries once more,
                // which can still yield null.
                var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null)
                {
                    dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            return null;
        }
    }
}
