using System.Collections.Generic;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Chromatogram.Model.Helpers;

namespace Welnovel.Analytic31.ViewModel
{
    /// <summary>
    /// The one marker shown on the main graph: the view sets the control once the graph exists and
    /// then hands every new marker position on to it.
    /// </summary>
    public class GraphMarkers
    {
        public static readonly GraphMarkers Instance = new GraphMarkers();

        private IEnumerable<INumberAdapter> _marker;

        public IMarkerBase MarkerControl { get; set; }

        public IEnumerable<INumberAdapter> Marker
        {
            get { return _marker; }
            set
            {
                _marker = value;
                var control = MarkerControl;
                if (control != null)
                    control.Marker = value;
            }
        }
    }

    /// <summary>
    /// Marks a control as set up by the view (the chromatogram selectors and project viewers it builds).
    /// </summary>
    public static class MyExtension
    {
        public static readonly DependencyProperty IsSetupedProperty =
            DependencyProperty.RegisterAttached("IsSetuped", typeof(bool), typeof(MyExtension), new PropertyMetadata(false));

        public static void SetIsSetuped(this DependencyObject element, bool value)
        {
            element.SetValue(IsSetupedProperty, value);
        }
    }

    /// <summary>
    /// Commands any part of the view may run without a reference to it.
    /// </summary>
    public static class UniversalCommands
    {
        /// <summary>Shows the text passed as the parameter in a message that stays until it is closed.</summary>
        public static readonly IAnalytic31Command ShowStickyMessage =
            Analytic31Command.CreateCommand(text => GuiUtils.InvokeInGui(() => GuiUtils.ShowWarningMessageBox(text as string)));
    }

    /// <summary>
    /// Texts shown to the user: the resources already carry the language chosen at start.
    /// </summary>
    public static class I18N
    {
        public static string S(string text)
        {
            return text;
        }
    }
}
