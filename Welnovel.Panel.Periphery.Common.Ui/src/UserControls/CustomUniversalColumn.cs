/*
 * Configures a universal data grid column from a single column-type value. Assigning ColumnType
 * stores the value and, for most types, sets the column's binding to a path under SampleInfo,
 * takes its header from the localized resources and, for several types, collapses the column. The
 * Analyst type combines the row's analyst with the logged-in user name from the
 * AccountsFlagsHelper singleton through a converter, and binds the column's read-only state to
 * that user name. A later assignment replaces binding and header but does not undo an earlier
 * collapsed visibility or read-only binding.
 */
using Welnovel.Panel.Periphery.Common.Ui.Helpers;
using Welnovel.Panel.Periphery.Common.Ui.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Welnovel.Panel.Periphery.Common.Ui.UserControls
{
    /// <summary>
    /// Extension for Universal column with new type of property
    /// </summary>
    public class CustomUniversalColumn : Controls.Common.DataGridUniversalColumn, IPassportColumn
    {
        private ColumnType _columnType;
        /// <summary>
        /// Type of column
        /// </summary>
        public ColumnType ColumnType
        {
            get { return _columnType; }
            set
            {
                // The value is stored before the switch, so it is kept even when the default
                // branch throws.
                _columnType = value;
                switch (value)
                {
                    case ColumnType.AnalysisTime:
                        Binding = new Binding("SampleInfo.AnalysisTime");
                        Header = Resources.CustomUniversalColumn_AnalysisTime;
                        return;
                    case ColumnType.Analyst:
                        // Order in the multi-binding matters to the converter: the row's analyst
                        // comes first, the logged user name second.
                        var multiBind = new MultiBinding() { Converter = new AnalystConverter() };
                        multiBind.Bindings.Add(new Binding("SampleInfo.Analyst"));
                        // Sorting uses the raw analyst path, since a multi-binding offers no
                        // single path to sort by.
                        SortMemberPath = "SampleInfo.Analyst";
                        // This binding has an explicit source, so every row reads the same user
                        // name from the shared helper rather than from its own data.
                        multiBind.Bindings.Add(new Binding("LoggedUserName")
                        {
                            Source =
                            AccountsFlagsHelper
                            .Instance
                        });
                        Binding = multiBind;
                        // Read-only state follows the logged user name through its own converter,
                        // independent of any row.
                        System.Windows.Data.BindingOperations.SetBinding(this, IsReadOnlyProperty, new Binding("LoggedUserName") { Source = AccountsFlagsHelper.Instance, Converter = new AnalystIsReadOnlyConverter() });
                        Header = Resources.CustomUniversalColumn_Analyst;
                        return;
                    case ColumnType.SampleName:
                        Binding = new Binding("SampleInfo.SampleName");
                        Header = Resources.CustomUniversalColumn_SampleName;
                        return;
                    case ColumnType.SampleVolume:
                        Binding = new Binding("SampleInfo.SampleVolume");
                        Header = Resources.CustomUniversalColumn_Volume;
                        return;
                    case ColumnType.SampleDilution:
                        Binding = new Binding("SampleInfo.SampleDilution");
                        Header = Resources.CustomUniversalColumn_Dilution;
                        // These sample details start hidden.
                        Visibility = Visibility.Collapsed;
                        return;
                    case ColumnType.SamplingDate:
                        Binding = new Binding("SampleInfo.SamplingDate");
                        Header = Resources.CustomUniversalColumn_SamplingDate;
                        Visibility = Visibility.Collapsed;
                        return;
                    case ColumnType.SamplingPlace:
                        Binding = new Binding("SampleInfo.SamplingPlace");
                        Header = Resources.CustomUniversalColumn_SamplingPlace;
                        Visibility = Visibility.Collapsed;
                        return;
                    case ColumnType.Comments:
                        Binding = new Binding("SampleInfo.Comments");
                        Header = Resources.CustomUniversalColumn_Comments;
                        Visibility = Visibility.Collapsed;
                        return;
                    case ColumnType.WriteAnalysis:
                        Binding = new Binding("SampleInfo.WriteAnalysis");
                        Header = Resources.CustomUniversalColumn_WriteToSchedulerSession;
                        Visibility = Visibility.Collapsed;
                        return;
                    case ColumnType.CalibrationLevel:
                        Binding = new Binding("SampleInfo.CalibrationLevel");
                        Header = Resources.CustomUniversalColumn_CalibrationLevel;
                        Visibility = Visibility.Collapsed;
                        return;
                    default:
                        // Reached for any value outside the enum's named cases, such as an integer
                        // cast to ColumnType.
                        throw new ArgumentOutOfRangeException("value", value, null);
                    // These types are accepted but leave binding, header and visibility as they
                    // were.
                    case ColumnType.Mode:
                    case ColumnType.Method:
                    case ColumnType.InstrumentMethod:
                    case ColumnType.Purpose:
                    case ColumnType.Channels:
                    case ColumnType.Project:
                        return;
                }
            }
        }
    }
}
