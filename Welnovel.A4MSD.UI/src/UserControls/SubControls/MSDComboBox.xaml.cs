/*
 * A user control that wraps the inner ComboBox named cmbBox and exposes two dependency properties,
 * Items and SelectedValue. Setting Items makes the control select the first item whose Value
 * equals the current SelectedValue. SelectedValue binds two-way by default, so a binding writes
 * user changes back to its source without setting Mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Welnovel.A4MSD.UI.Classes.ViewModel;

namespace Welnovel.A4MSD.UI.UserControls.SubControls
{
    /// <summary>
    /// Interaction logic for MSDComboBox.xaml
    /// </summary>
    [ContentProperty("Values")]
    public partial class MSDComboBox : UserControl
    {
        public MSDComboBox()
        {
            InitializeComponent();
            DataContextChanged += MSDComboBox_DataContextChanged;
        }

        private void MSDComboBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }


        /// <summary>
        /// Only a change of Items runs a callback. SelectedValue has no change callback, so setting
        /// it alone never moves the inner selection.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register(
                "Items",
                typeof (MSDComboBoxValue[]),
                typeof (MSDComboBox),
                new UIPropertyMetadata(null, ItemsChanged));

        /// <summary>
        /// The work is queued on the dispatcher rather than done inline, so it runs after the
        /// current property change finishes. The search stops at the first match. If nothing
        /// matches, or the new value is null or not an array, cmbBox keeps its current index. For
        /// example, with item values 3, 5 and 7 and SelectedValue 5, SelectedIndex becomes 1.
        /// </summary>
        private static void ItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mCmb = (MSDComboBox) d;

            mCmb.Dispatcher.BeginInvoke(
                new System.Action(() =>
                    {
                        var values = e.NewValue as MSDComboBoxValue[];
                        if (values != null)
                        {
                            for (int i = 0; i < values.Length; i++)
                            {
                                var vv = values[i];
                                if (vv.Value == mCmb.SelectedValue)
                                {
                                    mCmb.cmbBox.SelectedIndex = i;
                                    return;
                                }
                            }
                        }
                    }));
        }

        /// <summary>
        /// The default of -1 is what the control holds until a binding or caller supplies a value.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = 
            DependencyProperty.Register(
                "SelectedValue", 
                typeof (int), 
                typeof (MSDComboBox), 
                new FrameworkPropertyMetadata(
                    -1, 
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public MSDComboBoxValue[] Items
        {
            get { return (MSDComboBoxValue[]) GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public int SelectedValue
        {
            get { return (int) GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }
    }
}
