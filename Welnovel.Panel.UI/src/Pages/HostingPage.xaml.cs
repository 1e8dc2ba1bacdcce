/*
 * Provides one shared HostingPage that exposes a string-keyed dictionary of framework elements
 * through a dependency property. It offers no external control and no help key, and Reset clears
 * its DataContext and drops the shared instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    public partial class HostingPage : IPanelPage
    {
        /// <summary>
        /// The default is null, so HostingControls stays null until a dictionary is assigned.
        /// </summary>
        public static readonly DependencyProperty HostingControlsProperty =
             DependencyProperty.Register("HostingControls", typeof(Dictionary<string, FrameworkElement>), typeof(HostingPage), new PropertyMetadata(null));
        private static HostingPage _instance;
        public Dictionary<string, FrameworkElement> HostingControls
        {
            get { return (Dictionary<string, FrameworkElement>)GetValue(HostingControlsProperty); }
            set { SetValue(HostingControlsProperty, value); }
        }

        public static HostingPage Instance { get { return _instance ?? (_instance = new HostingPage()); } }

        /// <summary>
        /// Private, so Instance is the only way to get a page.
        /// </summary>
        private HostingPage()
        {
            InitializeComponent();
        }

        public FrameworkElement ExternalControl
        {
            get { return null; }
        }

        public string CurrentHelpKey
        {
            get { return null; }
        }

        public void Reset()
        {
            PanelThreadHelper.BeginInvoke(new Action(() => { DataContext = null; }));
            _instance = null;
        }
    }
}
