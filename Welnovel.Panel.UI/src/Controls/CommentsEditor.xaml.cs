/*
 * Comment editor code-behind. Picking a comment tag from a drop-down puts that tag's text into the
 * text box in place of the current selection. The bound Comments string then receives the new
 * text.
 */
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.TaskManager;
using System.Linq;

namespace Welnovel.Panel.UI.Controls
{
    public partial class CommentsEditor
    {
        public string Comments
        {
            get { return (string) GetValue(CommentsProperty); }
            set { SetValue(CommentsProperty, value); }
        }

        public static readonly DependencyProperty CommentsProperty =
            DependencyProperty.Register("Comments", typeof (string), typeof (CommentsEditor), new PropertyMetadata(null));

        public CommentsEditor()
        {
            InitializeComponent();
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            if (combobox == null) return;
            // Only selections made while the list is open count. Clearing SelectedItem below
            // raises this event again, and that second call stops here because the list is already
            // closed.
            if (!combobox.IsDropDownOpen) return;
            string commentString = CommentTagHelper.ToCommentString(e.AddedItems.OfType<CommentTag>().FirstOrDefault());
            // Example: Text "abcd", SelectionStart 1, SelectionLength 2 and tag text "X" give
            // "aXd" with the caret at 2.
            int position = TbxComment.SelectionStart;
            TbxComment.Text = TbxComment.Text.Remove(TbxComment.SelectionStart, TbxComment.SelectionLength);
            TbxComment.Text = TbxComment.Text.Insert(position, commentString);
            TbxComment.SelectionStart = position + commentString.Length;
            combobox.IsDropDownOpen = false;
            combobox.SelectedItem = null;
            var expression = TbxComment.GetBindingExpression(TextBox.TextProperty);
            if (expression == null) return;

            // Pushes the programmatic text change into the bound source now rather than waiting
            // for the binding's own update trigger.
            expression.UpdateSource();
        }
    }
}
