/*
 * On first load, builds one check box for each supplied ExtensionInfo, sorted by name, and binds
 * each box's checked state to that item's IsVisible. A separate view-type value is read and
 * written through delegates that the owner passes in via SetupExtensionViewType, which must run
 * before ExtensionViewType is used.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.Analytic31.UserControls.SetupControls
{
    /// <summary>
    /// Interaction logic for ExtensionSetup.xaml
    /// </summary>
    public partial class ExtensionSetup : UserControl
    {
        private System.Func<SpecialControls.ExtensionViewType> _getter;
        private System.Action<SpecialControls.ExtensionViewType> _setter;

        public IEnumerable<ExtensionInfo> ExtensionInfos { get; set; }

        /// <summary>
        /// Returns the same instance so the call can be chained onto construction.
        /// </summary>
        public ExtensionSetup SetupExtensionViewType(System.Func<SpecialControls.ExtensionViewType> getter, System.Action<SpecialControls.ExtensionViewType> setter)
        {
            _getter = getter;
            _setter = setter;

            return this;
        }

        public SpecialControls.ExtensionViewType ExtensionViewType
        {
            // Throws a NullReferenceException if SetupExtensionViewType has not yet supplied the
            // delegates.
            get { return _getter(); }
            set { _setter(value); }
        }

        public ExtensionSetup()
        {
            InitializeComponent();

            Loaded += ExtensionSetupLoaded;
        }

        void ExtensionSetupLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means the list is built only once per instance. Later loads,
            // such as re-adding the control to the tree, keep the existing boxes, and changes to
            // ExtensionInfos after that are not reflected.
            Loaded -= ExtensionSetupLoaded;

            stcPanel.Children.Clear();
            // ExtensionInfos must be set by now, because a null sequence makes OrderBy throw. For
            // example, items named B and A yield boxes in the order A, then B.
            IEnumerable<ExtensionInfo> lst = ExtensionInfos.OrderBy(a => a.Name);

            foreach(var ext in lst)
            {
                CheckBox chbx = new CheckBox { Content = ext.Name };

                // IsChecked binds two-way by default, so ticking a box writes the new state back
                // to the item's IsVisible.
                Binding vBinding = new Binding("IsVisible") { Source = ext };
                chbx.SetBinding(CheckBox.IsCheckedProperty, vBinding);

                stcPanel.Children.Add(chbx);
            }
        }
    }
}
