/*
 * Provides DiagnosticsPage as a lazily created singleton implementing IPanelPage. It reports a
 * fixed help key, exposes a settable ExternalControl and does nothing on Reset.
 */
using System.Windows;

namespace Welnovel.Panel.UI.Pages
{
    /// <summary>
    /// Interaction logic for DiagnosticsPage.xaml
    /// </summary>
    public partial class DiagnosticsPage : IPanelPage
    {
        private static DiagnosticsPage _instance;

        public DiagnosticsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page is created on the first read and reused afterwards.
        /// </summary>
        public static DiagnosticsPage Instance { get { return _instance ?? (_instance = new DiagnosticsPage()); } }

        public FrameworkElement ExternalControl { get; set; }

        public string CurrentHelpKey { get { return "DiagnosticsPage"; } }

        public void Reset()
        {
            // Do nothing
        }
    }
}
