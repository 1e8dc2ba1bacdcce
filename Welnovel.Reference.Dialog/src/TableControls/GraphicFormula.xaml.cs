/*
 * Lets the user paste a brush, given as XAML text on the clipboard, and shows it as the background
 * of imageGrid.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Welnovel.Reference.Dialog.TableControls
{
    /// <summary>
    /// Interaction logic for GraphicFormula.xaml
    /// </summary>
    public partial class GraphicFormula : UserControl
    {
        public GraphicFormula()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Encodes the clipboard text with Encoding.Default and loads it as XAML. Content that
        /// parses but is not a Brush yields null, which clears the background. Any exception shows
        /// an error message instead.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string formula = Clipboard.GetText();

                var stream = new MemoryStream(Encoding.Default.GetBytes(formula))
                    {
                        Position = 0
                    };
                
                Brush brush = XamlReader.Load(stream) as Brush;
                imageGrid.Background = brush;
            }
            catch
            {
                MessageBox.Show(Properties.Resources.GraphicFormula_BufferContainsWrongData);
            }
        }
    }
}
