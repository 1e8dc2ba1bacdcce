/*
 * A toolbar button control with Text and Image properties and a MenuItems list, which opens a
 * context menu from resources when clicked. The change callbacks for Text and Image do nothing.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Welnovel.Converter.Common.CommonControls
{
	/// <summary>
	///		Interaction logic for ToolBarDropDownButton.
	/// </summary>
	public partial class ToolBarDropDownButton : UserControl
	{
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof (string), typeof (ToolBarDropDownButton),
				new PropertyMetadata("", TextChanged));

		public static readonly DependencyProperty ImageProperty =
			DependencyProperty.Register("Image", typeof (BitmapImage), typeof (ToolBarDropDownButton),
				new PropertyMetadata(null, ImageChanged));

		private ObservableCollection<MenuItem> _menuItems;

		public ToolBarDropDownButton()
		{
			InitializeComponent();
		}

		public string Text
		{
			get { return (string) GetValue( TextProperty ); }
			set { SetValue( TextProperty, value ); }
		}

		private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		public BitmapImage Image
		{
			get { return (BitmapImage) GetValue( ImageProperty ); }
			set { SetValue( ImageProperty, value ); }
		}

		private static void ImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		public ObservableCollection<MenuItem> MenuItems
		{
			// Created on first read, so the list is never null.
			get { return _menuItems ?? (_menuItems = new ObservableCollection< MenuItem >()); }
		}

		private void ShowMenu(object sender, RoutedEventArgs e)
		{
			e.Handled = false; //needed if Button is in a visual tree and click event need to be redirected

			((Button) sender).Tag = true;
			// FindResource throws when the key is missing, so the null check only covers a
			// resource of another type.
			var menu = ((FrameworkElement) sender).FindResource( "menuChromatograms" ) as ContextMenu;
			if (menu == null)
				return;

			// A context menu is not part of the button's visual tree, so it is given this control
			// as its data context explicitly. It then opens positioned on the button.
			menu.DataContext = this;
			menu.PlacementTarget = sender as UIElement;
			menu.IsOpen = true;
		}
	}
}
