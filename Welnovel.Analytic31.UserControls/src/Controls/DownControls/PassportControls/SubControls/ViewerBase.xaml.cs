/*
 * Shows a list of strings and lets the user copy them to the clipboard, one per line, through a
 * context menu built on right-click. The CopyToClipboard command is enabled only while Items is
 * non-null and non-empty. Any exception during copying is logged rather than rethrown. Setting
 * Items raises PropertyChanged so bound views refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls
{
    public partial class ViewerBase : INotifyPropertyChanged
    {
        private List<string> _items;

        public ViewerBase()
        {
            InitializeComponent();
            // The can-execute delegate reads _items on each query, so assigning a new or empty
            // list changes whether the command is enabled.
            CopyToClipboard = Analytic31Command.CreateCommand(a => CopyToClipboardExecuted(), a=>_items != null && _items.Any(),Properties.Resources.ViewerBase_ViewerBase_Скопировать_в_буфер_обмена);
        }

        public List<string> Items
        {
            get { return _items; }
            set 
            { 
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public IAnalytic31Command CopyToClipboard { get; set; }
        private void CopyToClipboardExecuted()
        {
            try
            {
                var items = Items;
                if (items == null)
                {
                    return;
                }
                var builder = new StringBuilder();
                // AppendLine ends every item with a line break, so ["a","b"] becomes "a", newline,
                // "b", newline, including a trailing line break.
                foreach (string item in items)
                {
                    builder.AppendLine(item);
                }
                GuiUtils.ClipboardSafeSetText(builder.ToString());
            }
            catch (System.Exception ex)
            {
                StaticLog.Log(ex, false);
            }

        }

        private void Border_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            // Only a right-button release on a Border proceeds; anything else falls through to
            // normal handling.
            if (e.ChangedButton != MouseButton.Right || border == null)
            {
                return;
            }
            // Marking the event handled stops further routing of this mouse-up.
            e.Handled = true;
            // A new menu is created and opened on every right-click, then stored as the border's
            // ContextMenu.
            var menu = UserControlClasses.CreateContextMenu(null, CopyToClipboard);
            menu.IsOpen = true;
            border.ContextMenu = menu;
        }
    }
}
