/*
 * Shows process messages in a window whose Messages property reads and writes straight through to
 * the embedded processMessages control, so the window itself keeps no list. Clicking any button in
 * the group closes the window, and it also closes itself when handling an action leaves the list
 * empty.
 */
namespace Welnovel.Analytic31.UserControls.Windows
{
    using static Welnovel.Analytic31.UserControls.Classes.UserControlClasses;
    using Chromatogram.Model;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using SpecialControls;
    using CommonClasses.UI;
    using Welnovel.Analytic31.CommonClasses;

    public partial class ProcessMessageWindow
    {
        public IList<Message> Messages
        {
            get
            {
                return processMessages.Messages;
            }
            set
            {
                processMessages.Messages = value;
            }
        }

        public ProcessMessageWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The clicked button is not inspected, so every button closes the window.
        /// </summary>
        private void ButtonGroup_Click(Buttons button)
        {
            Close();
        }

        /// <summary>
        /// Closes once the last message has been handled, so the window never stays open empty.
        /// </summary>
        private void OnActionExecute()
        {
            if (!Messages.Any())
            {
                Close();
            }
        }
    }
}
