/*
 * Edits a ValveParams list. Its handlers append a new ValveParam or drop the last one, and they
 * refuse to go below one row.
 */
using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Panel.SimplePM3.UI.ExternalEdits.LC
{
    /// <summary>
    /// Interaction logic for ValveControl.xaml
    /// </summary>
    public partial class ValveControl : UserControl
    {
        public static readonly DependencyProperty ValveParamsProperty = DependencyProperty.Register("ValveParams", typeof(ValveParams), typeof(ValveControl), 
			new PropertyMetadata(null));

        public ValveControl()
        {
            InitializeComponent();
        }

        public ValveParams ValveParams
        {
            get { return (ValveParams)GetValue(ValveParamsProperty); }
            set { SetValue(ValveParamsProperty, value); }
        }

        private void AddParam(object sender, System.EventArgs e)
        {
            // The new row starts with Time 0, the default ValvePosition and a null Format.
            ValveParams.Add(new ValveParam());
        }

        private void DeleteParam(object sender, System.EventArgs e)
        {
            if (ValveParams.Count < 2)
            {
                return;
            }

            ValveParams.RemoveAt(ValveParams.Count - 1);
        }
    }
}
