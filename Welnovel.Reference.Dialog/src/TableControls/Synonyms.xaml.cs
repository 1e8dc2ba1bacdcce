using System.Windows;
using System.Windows.Controls;

namespace Welnovel.Reference.Dialog.TableControls
{
    /// <summary>
    /// Interaction logic for Synonyms.xaml
    /// </summary>
    public partial class Synonyms : UserControl
    {
        /// <summary>
        /// All behavior lives in the markup.
        /// </summary>
        public Synonyms()
        {
            InitializeComponent();
        }
    }
}
