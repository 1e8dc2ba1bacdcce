/*
 * A lazily shared page for loading a configuration, with help key "LoadConfig". Its external
 * control is taken from ConfigPage.Instance.
 */
using System;
using System.Windows;
using Welnovel.Panel.Common.Primitives.Helpers;

namespace Welnovel.Panel.UI.Pages
{
    public partial class LoadConfigPage : IPanelPage
    {
        private static LoadConfigPage _instance;

        public LoadConfigPage()
        {
            InitializeComponent();
        }

        public static LoadConfigPage Instance { get { return _instance ?? (_instance = new LoadConfigPage()); } }

        public FrameworkElement ExternalControl
        {
            // Delegates on every read instead of caching the control.
            get { return ConfigPage.Instance.ExternalControl; }
        }

        public string CurrentHelpKey
        {
            get { return "LoadConfig"; }
        }

        public void Reset()
        {
            PanelThreadHelper.BeginInvoke(new Action(() => { DataContext = null; }));
            _instance = null;
        }
    }
}
