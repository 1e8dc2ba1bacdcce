using System.Windows;
using System.Windows.Controls;
using Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.ExtrasEditor;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic31.UserControls.SpecialControls
{
    /// <summary>
    /// Settings editor of a process whose plugin brings no editor of its own: the process description
    /// and one editor for each of its settings (extras), each bound to the extra's value.
    /// </summary>
    public class DefaultProcessUI : UserControl
    {
        private readonly StackPanel _panel = new StackPanel();

        public DefaultProcessUI()
        {
            Content = new ScrollViewer { Content = _panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        private Extras _extras;
        public Extras Extras
        {
            get { return _extras; }
            set
            {
                _extras = value;
                Fill();
            }
        }

        private string _originalProcessDescription;
        public string OriginalProcessDescription
        {
            get { return _originalProcessDescription; }
            set
            {
                _originalProcessDescription = value;
                Fill();
            }
        }

        public IPluginInitSettings Plugin { get; set; }

        private void Fill()
        {
            _panel.Children.Clear();
            if (!string.IsNullOrEmpty(OriginalProcessDescription))
                _panel.Children.Add(new TextBlock { Text = OriginalProcessDescription, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 5) });
            if (Extras == null)
                return;
            foreach (var extra in Extras)
                _panel.Children.Add(new ExtraEditor { Caption = extra.Name, Extra = extra });
        }
    }

    /// <summary>
    /// Expander of a group of extensions in the extension selector.
    /// </summary>
    public class ExpanderEx : Expander
    {
        /// <summary>
        /// Called once the group's buttons are in its panel: the group is shown only while it holds a
        /// visible button.
        /// </summary>
        public void ReloadButtons()
        {
            var panel = Content as Panel;
            var anyVisible = false;
            if (panel != null)
                foreach (UIElement child in panel.Children)
                    anyVisible |= child.Visibility == Visibility.Visible;
            Visibility = anyVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
