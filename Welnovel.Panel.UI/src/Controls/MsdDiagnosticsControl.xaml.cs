/*
 * A hosted WPF panel that shows a list of DiagnosticsItem rows under a header, with an
 * IsProcessing flag for binding. Callers fill the Items collection. Interrupting cancels the
 * shared QueueExecutor and marks the last row Canceled if it is still Starting. OkClick and Close
 * both go through RaiseExited, which fires the Exited event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.UI.Common;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Helpers;

namespace Welnovel.Panel.UI.Controls
{
    public partial class MsdDiagnosticsControl : UserControl, IHostedContent, IDisposable
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string),
            typeof(MsdDiagnosticsControl), new PropertyMetadata(null));

        public static readonly DependencyProperty IsProcessingProperty = DependencyProperty.Register("IsProcessing",
            typeof(bool), typeof(MsdDiagnosticsControl), new PropertyMetadata(false));

        /// <summary>
        /// Created once and exposed read-only, so bindings to Items track the same collection for
        /// the control's whole lifetime.
        /// </summary>
        private readonly ObservableCollection<DiagnosticsItem> _items = new ObservableCollection<DiagnosticsItem>();

        public string Header
        {
            get
            {
                return (string)this.GetValue(HeaderProperty);
            }
            set
            {
                this.SetValue(HeaderProperty, value);
            }
        }

        public bool IsProcessing
        {
            get
            {
                return (bool)this.GetValue(IsProcessingProperty);
            }
            set
            {
                this.SetValue(IsProcessingProperty, value);
            }
        }

        public ObservableCollection<DiagnosticsItem> Items
        {
            get
            {
                return this._items;
            }
        }

        public MsdDiagnosticsControl()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
        }

        public event Action Exited;

        /// <summary>
        /// Only the last row is changed; earlier rows keep their phase, and with an empty list only
        /// the cancel call happens.
        /// </summary>
        private void InteruptClick(object sender, RoutedEventArgs e)
        {
            QueueExecutor.Instance.Cancel();
            DiagnosticsItem item = Items.LastOrDefault();
            if (item != null && item.Phase == QueueItemPhase.Starting)
            {
                item.Phase = QueueItemPhase.Canceled;
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            RaiseExited();
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so a concurrent unsubscribe
        /// cannot null it between the check and the call.
        /// </summary>
        protected virtual void RaiseExited()
        {
            Action exited = Exited;
            if (exited != null)
            {
                exited();
            }
        }

        public void Close()
        {
            RaiseExited();
        }
    }
}
