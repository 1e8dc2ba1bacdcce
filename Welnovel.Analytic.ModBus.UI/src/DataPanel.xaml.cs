/*
 * Hosts a chromatogram's wrapper tree through the ChromatogramWrapper property. A mouse press on a
 * property's TextBlock becomes a SelectionChanged event that carries that PropertyWrapper. The
 * owner assigns the wrapper and subscribes to the event; the panel itself only reports which
 * property was picked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers;

namespace Welnovel.Analytic.ModBus.UI.UserControls
{
    /// <summary>
    /// DataPanel.xaml 的交互逻辑
    /// </summary>
    public partial class DataPanel : UserControl
    {
        public static readonly DependencyProperty ChromatogramWrapperProperty = DependencyProperty.Register(
            "ChromatogramWrapper", typeof (ClassWrapper), typeof (DataPanel), new PropertyMetadata(default(ClassWrapper)));

        public ClassWrapper ChromatogramWrapper
        {
            get { return (ClassWrapper) GetValue(ChromatogramWrapperProperty); }
            set { SetValue(ChromatogramWrapperProperty, value); }
        }


        public DataPanel()
        {
            InitializeComponent();
        }


        /// <summary>
        /// A press is ignored, and no event is raised, unless it comes from a TextBlock whose
        /// DataContext is a PropertyWrapper.
        /// </summary>
        private void Property_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var txt = sender as TextBlock;
            if (txt == null)
            {
                return;
            }

            var pw = txt.DataContext as PropertyWrapper;
            if (pw == null)
            {
                return;
            }

            RaiseSelectionChanged(pw);
        }


        public event Action<DataPanel, PropertyWrapper> SelectionChanged;

        protected virtual void RaiseSelectionChanged(PropertyWrapper wrapper)
        {
            // Copying the handler to a local first means a handler removed between the null check
            // and the call cannot cause a NullReferenceException.
            var handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, wrapper);
            }
        }
    }
}
