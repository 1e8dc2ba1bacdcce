/*
 * Dialog window around the graduationLevels control. The window hands itself to the control as
 * host, maps Ok to a true result, and passes disposal on to the control.
 */
using System;
using System.Windows.Controls;
using Welnovel.Analytic31.UserControls.Controls.GraduationControls.SubControls;
using Welnovel.Analytic31.UserControls.SpecialControls;

namespace Welnovel.Analytic31.UserControls.Windows
{
    public partial class GraduationLevelWindow : IDisposable
    {
        public GraduationLevelWindow()
        {
            InitializeComponent();

            // Gives the control a reference to this window.
            graduationLevels.HostWindow = this;
        }

        private void ButtonGroup_Click(Buttons button)
        {
            DialogResult = button == Buttons.Ok;
            Close();
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Disposal is passed to the hosted control only.
            graduationLevels.Dispose();
        }

        #endregion
    }
}
