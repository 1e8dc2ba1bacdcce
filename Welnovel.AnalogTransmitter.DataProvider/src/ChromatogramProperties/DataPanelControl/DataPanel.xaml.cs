/*
 * Code-behind for a panel that holds a ClassWrapper as a dependency property, which the markup can
 * bind to. Mouse-down on a TextBlock whose DataContext is a PropertyWrapper is turned into the
 * panel's SelectionChanged event, which carries the panel and that wrapper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.DataPanelControl
{
    public partial class DataPanel
    {
        /// <summary>
        /// Registered with a null default and no change callback, so setting it only stores the
        /// value.
        /// </summary>
        public static readonly DependencyProperty ChromatogramWrapperProperty = DependencyProperty.Register(
      "ChromatogramWrapper", typeof (ClassWrapper), typeof (DataPanel), new PropertyMetadata(default(ClassWrapper)));

        public DataPanel()
        {
            InitializeComponent();
        }

        public ClassWrapper ChromatogramWrapper
        {
            get { return (ClassWrapper) GetValue(ChromatogramWrapperProperty); }
            set { SetValue(ChromatogramWrapperProperty, value); }
        }

        /// <summary>
        /// Clicks on anything other than a TextBlock bound to a PropertyWrapper are ignored. This
        /// includes item wrappers of sequences, which are not PropertyWrappers.
        /// </summary>
        private void Property_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            if (tb == null) return;
            var wrapper = tb.DataContext as PropertyWrapper;
            if (wrapper == null) return;
            RaiseSelectionChanged(wrapper);
        }

        public event Action<DataPanel,PropertyWrapper> SelectionChanged;

        protected virtual void RaiseSelectionChanged(PropertyWrapper wrapper)
        {
            // The delegate is copied first so a handler removed between the check and the call
            // does not cause a null invocation.
            var handler = SelectionChanged;
            if (handler != null) handler(this,wrapper);
        }
    }
}
