/*
 * A WPF user control whose look comes from its paired XAML, loaded by InitializeComponent. It
 * exposes two brushes, an editor object and a description text as dependency properties so markup
 * can bind or style them, and keeps no state beyond those four values.
 */
#region

using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Chromatogram.Filtration.Process.UI.Properties;

#endregion

namespace Welnovel.Chromatogram.Filtration.Process.UI
{
    [DesignTimeVisible(false)]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "Reviewed. Suppression is OK here.")]
    public partial class FilterControl : UserControl
    {
        /// <summary>
        /// Both brush properties default to null, so they supply nothing until a brush is set or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty BeforeBrushProperty = DependencyProperty.Register(
            "BeforeBrush", typeof (Brush), typeof (FilterControl), new PropertyMetadata(null));

        public static readonly DependencyProperty AfterBrushProperty = DependencyProperty.Register(
            "AfterBrush", typeof (Brush), typeof (FilterControl), new PropertyMetadata(null));

        /// <summary>
        /// Typed as object so any content, such as a nested control or plain text, can be supplied;
        /// until then its value is the placeholder string.
        /// </summary>
        public static readonly DependencyProperty EditorProperty = DependencyProperty.Register(
            "Editor", typeof (object), typeof (FilterControl), new FrameworkPropertyMetadata("Editor..."));

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
            "Description", typeof (string), typeof (FilterControl), new PropertyMetadata("Description..."));

        public FilterControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF bindings and styles call SetValue directly and skip these wrappers, so logic added
        /// to them would not run in those cases.
        /// </summary>
        public Brush BeforeBrush
        {
            get { return (Brush) GetValue(BeforeBrushProperty); }
            set { SetValue(BeforeBrushProperty, value); }
        }

        public Brush AfterBrush
        {
            get { return (Brush) GetValue(AfterBrushProperty); }
            set { SetValue(AfterBrushProperty, value); }
        }

        public object Editor
        {
            get { return GetValue(EditorProperty); }
            set { SetValue(EditorProperty, value); }
        }

        public string Description
        {
            get { return (string) GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
    }
}
