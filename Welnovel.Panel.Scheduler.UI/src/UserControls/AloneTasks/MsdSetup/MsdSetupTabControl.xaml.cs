/*
 * Provides a tab for notification setup that is always visible and has no commands. Its test
 * button sends a test message over the communication channel in the clicked element's DataContext,
 * and that channel's settings supply the recipients and the text.
 */
namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.MsdSetup
{
    using System.Collections.Generic;
    using System.Windows;

    using Welnovel.Panel.Peripheral.Common.UI;
    using Welnovel.Panel.Scheduler.UI.Properties;
    using Welnovel.Panel.InterCom;

    /// <summary>
    /// Interaction logic for MsdSetupTabControl.xaml
    /// </summary>
    public partial class MsdSetupTabControl : ITabControl
    {
        #region Constructors

        public MsdSetupTabControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        public string TabName
        {
            get
            {
                // The tab caption comes from the localized resources.
                return Properties.Resources.MsdSetup_NotificationsSetup;
            }
        }

        public VisibilityType VisibilityType
        {
            get
            {
                return VisibilityType.Always;
            }
        }

        public IEnumerable<IPluginCommand> Commands
        {
            get
            {
                return new IPluginCommand[0];
            }
        }

        public bool IsChecked { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns silently when the sender, its channel or the test recipient is missing, so
        /// nothing is sent without a recipient.
        /// </summary>
        private void TestClick(object sender, RoutedEventArgs e)
        {
            var button = sender as FrameworkElement;
            if (button == null)
            {
                return;
            }

            var channel = button.DataContext as ICommunicationChannel;
            if (channel == null)
            {
                return;
            }

            var settings = channel.GetSettings();
            if (string.IsNullOrEmpty(settings.TestRecipient))
            {
                return;
            }

            // Recipients are split on semicolons and empty entries are dropped, so "a;;b;" sends
            // to "a" and "b".
            channel.SendMessage(settings.TestRecipient.Split(new[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries),
                                settings.TestMessage);
        }

        #endregion

        #region Explicit Interfaces

        /// <summary>
        /// The explicit implementation hands ITabControl the control's own WPF Visibility.
        /// </summary>
        Visibility ITabControl.Visibility
        {
            get
            {
                return this.Visibility;
            }
        }

        #endregion
    }
}
