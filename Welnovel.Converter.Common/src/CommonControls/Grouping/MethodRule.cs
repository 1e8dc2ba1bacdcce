/*
 * Groups chromatograms whose IsMethod flag is set and shows them with the MethodsTemplate
 * resource. AdjustSelector shows only the file column of the ChromatogramsSelector, and
 * RevertAdjustments shows the date, number, analyst, sample and purpose columns again while
 * collapsing the file column.
 */
using System.Windows;
using Welnovel.Converter.CommonTypes;

namespace Welnovel.Converter.Common.CommonControls.Grouping
{
    internal class MethodRule : ISelectorAdjustingGroupingRule
    {
        public bool IsInGroup(ChromatogramBase chromatogram)
        {
            return chromatogram.IsMethod;
        }
        public DataTemplate Template
        {
            // Looked up by key in the shared TemplateControl, so the template must exist in that
            // control's resources under this exact key.
            get { return TemplateControl.Instance["MethodsTemplate"]; }
        }

        public void AdjustSelector(ChromatogramsSelector selector)
        {
            SetVisibility(selector, true);
        }

        public void RevertAdjustments(ChromatogramsSelector selector)
        {
            SetVisibility(selector, false);
        }

        /// <summary>
        /// With showFileOnly true, File is Visible and the other five columns Collapsed; with
        /// false, each of the six gets the opposite value.
        /// </summary>
        private void SetVisibility(ChromatogramsSelector selector, bool showFileOnly)
        {
            selector.SetValue(ChromatogramsSelector.ColumnFileVisibilityProperty, showFileOnly ? Visibility.Visible : Visibility.Collapsed);
            selector.SetValue(ChromatogramsSelector.ColumnDateVisibilityProperty, !showFileOnly ? Visibility.Visible : Visibility.Collapsed);
            selector.SetValue(ChromatogramsSelector.ColumnNumberVisibilityProperty, !showFileOnly ? Visibility.Visible : Visibility.Collapsed);
            selector.SetValue(ChromatogramsSelector.ColumnAnalystVisibilityProperty, !showFileOnly ? Visibility.Visible : Visibility.Collapsed);
            selector.SetValue(ChromatogramsSelector.ColumnSampleVisibilityProperty, !showFileOnly ? Visibility.Visible : Visibility.Collapsed);
            selector.SetValue(ChromatogramsSelector.ColumnPurposeVisibilityProperty, !showFileOnly ? Visibility.Visible : Visibility.Collapsed);
        }
    }
}
