/*
 * Hosted editor for a set of editable items with a title. OK sets Confirm to true and Cancel sets
 * it to false. Both then raise Exited so the host can close the editor and read Confirm. Dispose
 * also raises Exited.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.UI.Common;


namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Логика взаимодействия для EditorControl.xaml
    /// </summary>
    public partial class EditorControl : IHostedContent
    {
        public static readonly DependencyProperty EditableItemsProperty =
            DependencyProperty.Register("EditableItems", typeof(IEnumerable<IEditableItem>), typeof(EditorControl), new PropertyMetadata(null));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(EditorControl), new PropertyMetadata(null));

        public IEnumerable<IEditableItem> EditableItems
        {
            get { return (IEnumerable<IEditableItem>)GetValue(EditableItemsProperty); }
            set { SetValue(EditableItemsProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        
        /// <summary>
        /// False until a button is pressed. Dispose leaves it unchanged, so closing without a
        /// button press reads as not confirmed.
        /// </summary>
        public bool Confirm { get; private set; }


        public EditorControl()
        {
            InitializeComponent();
        }

        #region IHostedContent Members

        public event Action Exited;

        private void RaiseExited()
        {
            var handler = Exited;
            if (handler == null) return;

            handler();
        }

        #endregion

        private void ButtonOkClick(object sender, RoutedEventArgs e)
        {
            Confirm = true;
            RaiseExited();
        }

        public void Dispose()
        {
            // An editor closed with OK or Cancel and then disposed raises Exited twice. Handlers
            // see both calls.
            RaiseExited();
        }

        private void ButtonCancelClick(object sender, RoutedEventArgs e)
        {
            Confirm = false;
            RaiseExited();
        }
    }
}
