/*
 * Code-behind for the blowing task's settings view, which shows one shared method-editor popup
 * beside whichever button was clicked. The popup's PlacementTarget ties the handlers together: a
 * click stores the button's grid, a second click on that button closes the popup, and the Closed
 * handler clears the target.
 */
namespace Welnovel.Panel.Scheduler.UI.UserControls.AloneTasks.Blowing
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    using Welnovel.Panel.Scheduler.Tasks.Blowing;
    using Welnovel.Panel.UI.Common.Helpers;

    /// <summary>
    /// Interaction logic for BlowingSettingsControl.xaml
    /// </summary>
    public partial class BlowingSettingsControl
    {
        #region Constructors

        public BlowingSettingsControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        private void InstrumentMethodEditorClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
            {
                return;
            }

            // Leaves the click unhandled so it keeps routing to parent elements.
            e.Handled = false;

            // The placement target records the grid of the button that opened the popup, so it is
            // also used as the open or closed toggle state.
            if (Equals(this.PopMethodEditor.PlacementTarget, button.GetVisualParent<Grid>()))
            {
                this.PopMethodEditor.IsOpen = false;
                this.PopMethodEditor.PlacementTarget = null;
            }
            else
            {
                // Clearing first makes the assignment count as a change even when the same object
                // is reassigned, so bindings inside the popup refresh.
                this.PopMethodEditor.DataContext = null;
                this.PopMethodEditor.DataContext = button.DataContext;

                this.PopMethodEditor.PlacementTarget = ((Button)sender).GetVisualParent<Grid>();
                this.PopMethodEditor.IsOpen = true;
            }
        }

        private BlowingTask Task
        {
            get
            {
                return this.DataContext as BlowingTask;
            }
        }

        private void InstrumentMethodClearClick(object sender, RoutedEventArgs e)
        {
            Task.Method = null;
        }

        private void MethodEditorClosed(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            if (popup == null)
            {
                return;
            }

            // Otherwise the next click on the same button would only close an already closed
            // popup.
            popup.PlacementTarget = null;
        }

        #endregion
    }
}
