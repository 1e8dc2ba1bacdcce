/*
 * Grid of configuration parameters filtered by category. The three flags IsExpert, IsCooling and
 * IsIgnition pick which categories are shown. When all three are false, only Settings parameters
 * pass. SelectedItem passes through the inner DataGrid's selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;


namespace Welnovel.Panel.UI.Controls
{
    public partial class ConfigGrid
    {
        public ConfigGrid()
        {
            InitializeComponent();
        }

        public object SelectedItem
        {
            get { return DataGrid.SelectedItem; }
        }

        public static DependencyProperty IsExpertProperty =
            DependencyProperty.Register("IsExpert", typeof(Boolean), typeof(ConfigGrid),
            new FrameworkPropertyMetadata(false));

        public bool IsExpert
        {
            get { return (Boolean)GetValue(IsExpertProperty); }
            set { SetValue(IsExpertProperty, value); }
        }

        public static DependencyProperty IsCoolingProperty =
            DependencyProperty.Register("IsCooling", typeof(Boolean), typeof(ConfigGrid),
            new FrameworkPropertyMetadata(false));

        public bool IsCooling
        {
            get { return (Boolean)GetValue(IsCoolingProperty); }
            set { SetValue(IsCoolingProperty, value); }
        }


        public static DependencyProperty IsIgnitionProperty =
            DependencyProperty.Register("IsIgnition", typeof(Boolean), typeof(ConfigGrid),
            new FrameworkPropertyMetadata(false));

        public bool IsIgnition
        {
            get { return (Boolean)GetValue(IsIgnitionProperty); }
            set { SetValue(IsIgnitionProperty, value); }
        }

        /// <summary>
        /// Accepts only a Param with a non-null Tag. It passes if any raised flag matches one of
        /// its category bits. With no flag raised, it passes only if it carries Settings.
        /// </summary>
        private bool Filter(object obj)
        {
            var param = obj as Param;
            if (param == null || param.Tag == null) return false;
            if ((IsExpert && param.Info.Category.HasFlag(ParamCategory.Expert)) ||
                (IsCooling && param.Info.Category.HasFlag(ParamCategory.Cooling)) ||
                (IsIgnition && param.Info.Category.HasFlag(ParamCategory.Ignition)))
                return true;

            // Example: IsExpert true, category Settings|Cooling. No Expert bit and IsCooling
            // false, so the check above fails, and IsExpert being true fails this line, so the
            // item is hidden.
            return !IsExpert && !IsCooling && !IsIgnition &&
                   param.Info.Category.HasFlag(ParamCategory.Settings);
        }
    }
}
