/*
 * A button with a drop-down context menu. Children declared in markup collect in MenuItems. On the
 * first Loaded they are moved into btn's ContextMenu. Checking the toggle opens the menu below btn
 * and unchecking closes it. Closing the menu unchecks the toggle again. Clicking btn raises Click,
 * and each MenuItem raises MenuItemLoaded the first time it loads. Text and Command are plain
 * fields that raise PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace Welnovel.Controls.Common.UserControls
{
    [ContentProperty("MenuItems")]
    public partial class SplitButton : INotifyPropertyChanged
    {
        /// <summary>
        /// The arrow defaults to 5 high and 7 wide.
        /// </summary>
        public static readonly DependencyProperty ArrowHeightProperty =
            DependencyProperty.Register("ArrowHeight", typeof(double), typeof(SplitButton), new PropertyMetadata(5d));

        public static readonly DependencyProperty ArrowWidthProperty =
            DependencyProperty.Register("ArrowWidth", typeof(double), typeof(SplitButton), new PropertyMetadata(7d));

        private string _text;
        private ICommand _command;

        public SplitButton()
        {
            InitializeComponent();
            // The list must exist before markup content is added, because the ContentProperty
            // attribute sends child elements into MenuItems.
            MenuItems = new List<object>();
            Loaded += SplitButton_Loaded;
        }

        void SplitButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the transfer happen only once. Items added to MenuItems after
            // the first load are not copied into the menu.
            Loaded -= SplitButton_Loaded;
            var cntxtMenu = btn.ContextMenu;
            foreach (var mi in MenuItems) 
            { 
                cntxtMenu.Items.Add(mi);
                // Entries that are not a MenuItem are still added to the menu, but get no loaded
                // hook.
                SetupMenuItem(mi as MenuItem);
            }
        }
        
        private void SetupMenuItem(MenuItem mItem) {
            if (mItem == null) {
                return;
            }
            mItem.Loaded += mItem_Loaded;
        }

        void mItem_Loaded(object sender, RoutedEventArgs e)
        {
            ((MenuItem) sender).Loaded -= mItem_Loaded;
            var handler = MenuItemLoaded;
            
            if (handler != null)
                handler(sender, e);
        }

        public List<object> MenuItems { get; set; }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public ICommand Command
        {
            get { return _command; }
            set
            {
                _command = value;
                OnPropertyChanged("Command");
            }
        }

        public double ArrowHeight
        {
            get { return (double)GetValue(ArrowHeightProperty); }
            set { SetValue(ArrowHeightProperty,value);}
        }

        public double ArrowWidth
        {
            get { return (double)GetValue(ArrowWidthProperty); }
            set { SetValue(ArrowWidthProperty, value); }
        }

        public event RoutedEventHandler MenuItemLoaded;
        public event Action<object> Click;
        
        /// <summary>
        /// Any state other than true, including null, disables and closes the menu. The menu is
        /// enabled only while it is open.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as ToggleButton;
            if (toggleButton == null)
                return;
            var cntxtMenu = btn.ContextMenu;
            if(toggleButton.IsChecked==true)
            {
                cntxtMenu.IsEnabled = true;
                cntxtMenu.PlacementTarget = btn;
                cntxtMenu.Placement = PlacementMode.Bottom;
                cntxtMenu.IsOpen = true;
            }
            else
            {
                cntxtMenu.IsEnabled = false;
                cntxtMenu.IsOpen = false;
            }
        }

        private void contextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Keeps the toggle in sync when the menu closes without the toggle being clicked, so
            // the next click checks it again and reopens the menu.
            tglBtn.IsChecked = false;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // The handler is copied to a local before the null check. Subscribers receive the
            // SplitButton itself rather than the routed event args. Command is not executed here.
            var handler = Click;
            if (handler != null)
                handler(this);
        }
    }
    /// <summary>
    /// Attached Width and Height values, defaulting to 0.0, that can be set on any UIElement.
    /// Nothing in this class reads them.
    /// </summary>
    public static class SplitButtonAttr
    {
        public static readonly DependencyProperty WidthProperty =
               DependencyProperty.RegisterAttached("Width", typeof(double), typeof(SplitButtonAttr), new PropertyMetadata(0.0));
        public static void SetWidth(UIElement element, Double value)
        {
            element.SetValue(WidthProperty, value);
        }
        public static Double GetWidth(UIElement element)
        {
            return (Double)element.GetValue(WidthProperty);
        }

        public static readonly DependencyProperty HeightProperty =
               DependencyProperty.RegisterAttached("Height", typeof(double), typeof(SplitButtonAttr), new PropertyMetadata(0.0));
        public static void SetHeight(UIElement element, Double value)
        {
            element.SetValue(HeightProperty, value);
        }
        public static Double GetHeight(UIElement element)
        {
            return (Double)element.GetValue(HeightProperty);
        }

    }
}
