/*
 * Builds the protocol model with empty collections, one DFPC and one detector, and binds both the
 * protocol page and the window to that one instance.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace Validation
{
    /// <summary>Shows the validation protocol of this computer as a fixed (XPS) document.</summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // This follows InitializeComponent, so the DocViewer and ProtocolPage fields are
            // already set from the XAML.
            var package = new FixedDocumentPackage
            {
                FlowAccuracys = new ObservableCollection<FlowAccuracy>(),
                Leakages = new ObservableCollection<LeakCheck>(),
                FlowCorrections = new ObservableCollection<FlowCorrection>(),
                DetectorNoiseDriftLimits = new ObservableCollection<DetectorNoiseDriftLimit>(),
                DocViewer = DocViewer
            };
            package.NumberDfpc = 1;
            package.NumDetector = 1;
            ProtocolPage.DataContext = package;
            DataContext = package;
        }
    }
}
