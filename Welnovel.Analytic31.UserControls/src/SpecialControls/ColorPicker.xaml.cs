/*
 * A colour picker whose Color dependency property binds two-way by default. A change to Color
 * rebuilds a SolidColorBrush exposed as Brush through PropertyChanged. The palette shown in the
 * popup comes from Colors, which starts as the DefColors set. Colours can also be picked through a
 * Windows Forms ColorDialog, and the result is written back through Color, so it follows the same
 * change path.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.SpecialControls
{
    /// <summary>
    /// Логика взаимодействия для ColorPicker.xaml
    /// </summary>
    public partial class ColorPicker : INotifyPropertyChanged
    {
        #region Props

        private Color[] _colors = DefColors.Colors;
        private Brush _brush;

        #endregion

        #region Constructors

        /// <summary>Выбор цвета
        /// </summary>
        public ColorPicker()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// BindsTwoWayByDefault means a plain {Binding} on Color receives picked colours without
        /// Mode=TwoWay.
        /// </summary>
        [Localizable(false)]
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(
                "Color",
                typeof(Color),
                typeof(ColorPicker),
                new FrameworkPropertyMetadata(
                    new Color(), 
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    ColorChanged));

        /// <summary>
        /// The static callback only forwards to the instance, because dependency property callbacks
        /// cannot be instance methods.
        /// </summary>
        private static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorPicker) d).OnColorChanged();
        }

        public Color Color
        {
            get
            {
                return (Color) GetValue(ColorProperty);
            }
            set
            {
                SetValue(ColorProperty, value);
            }
        }

        public Color[] Colors
        {
            get
            {
                return _colors;
            }
            set
            {
                _colors = value;
                OnPropertyChanged("Colors");
            }
        }

        /// <summary>
        /// Brush is set only from the Color change callback, so it stays null until Color first
        /// differs from its default value.
        /// </summary>
        public Brush Brush
        {
            get
            {
                return _brush;
            }
            private set
            {
                _brush = value;
                OnPropertyChanged("Brush");
            }
        }

        private void OnColorChanged()
        {
            Brush = new SolidColorBrush(Color);
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler eventHandler = PropertyChanged;

            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            // The WPF colour's four channels are copied into a System.Drawing.Color so that the
            // dialog opens on the current selection.
            var dialog = new System.Windows.Forms.ColorDialog {Color = System.Drawing.Color.FromArgb(Color.A, Color.R, Color.G, Color.B)};
            var d = dialog;
            if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Assigning Color, rather than Brush, raises the dependency property change, so
                // the Brush is rebuilt and any two-way binding is updated.
                this.Color = new Color {A = d.Color.A, R = d.Color.R, G = d.Color.G, B = d.Color.B};
            }
        }

        private void btnMenu_Click(object sender, RoutedEventArgs e)
        {
            pop.IsOpen = true;
            // With StaysOpen set to false, the popup closes when the user clicks outside it.
            pop.StaysOpen = false;
        }
    }
}
