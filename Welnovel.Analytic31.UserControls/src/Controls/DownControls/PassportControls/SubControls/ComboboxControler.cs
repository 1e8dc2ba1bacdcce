/*
 * Keeps a sorted list of the strings typed into a ComboBox and shows that list as the box's items.
 * Text changes and loss of focus call UpdateItems, which adds the current box text unless it is
 * empty, already listed or still being typed. ValuesToString and ValuesFromString turn the list
 * into one string and back, which is how ComboboxWithStoredValues reads and sets its stored
 * values.
 */
using Welnovel.A4MSD.UI.Classes;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls
{
	/// <summary>
	/// Выдает собранные значения переданной ему строке истории значений и сохранит их по завершению.
	/// </summary>
	public class ComboboxControler
	{
		private readonly ComboBox _comboBox;

		/// <summary>
		/// The combo box's ItemsSource is bound to this collection, so inserts and removals appear
		/// in the drop-down at once.
		/// </summary>
		public ObservableCollection<string> Items { get; private set; }

		#region Text

		private string _text;
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;

				// UpdateItems reads the combo box's own Text, not this field.
				UpdateItems(false);
			}
		}

		#endregion

		#region Name

		public string Name { get; set; }

		#endregion

		private void DisconnectEvents()
		{
			_comboBox.LostFocus -= ComboBoxLostFocus;
		}

		private void ConnectEvents()
		{
			// Removing first keeps the LostFocus handler from being attached twice.
			DisconnectEvents();

			_comboBox.LostFocus += ComboBoxLostFocus;
		}

		private void ValueChanged(object sender, EventArgs e)
		{
			UpdateItems(false);
		}

		public ComboboxControler(ComboBox comboBox)
		{
			_comboBox = comboBox;
			var textDescriptor = DependencyPropertyDescriptor.FromProperty(ComboBox.TextProperty, typeof(ComboBox));
			textDescriptor.AddValueChanged(_comboBox, ValueChanged);
			// WPF keeps that handler in a static table, which would hold the box and this controller
			// for good; it is taken off while the box is off screen and put back when it is shown.
			_comboBox.Unloaded += (sender, e) => textDescriptor.RemoveValueChanged(_comboBox, ValueChanged);
			_comboBox.Loaded += (sender, e) =>
			{
				// Removing before adding keeps only one copy of the handler if Loaded fires more
				// than once.
				textDescriptor.RemoveValueChanged(_comboBox, ValueChanged);
				textDescriptor.AddValueChanged(_comboBox, ValueChanged);
			};
			Items = new ObservableCollection<string>();
			ConnectEvents();
			AddBinding(_comboBox, ItemsControl.ItemsSourceProperty, this, "Items", BindingMode.OneWay, UpdateSourceTrigger.PropertyChanged);
		}

		~ComboboxControler()
		{
			DisconnectEvents();
		}

		public string BindingPath { get; set; }

		/// <summary>
		/// Shared helper that binds a dependency property to a path on any source object.
		/// </summary>
		public static void AddBinding(DependencyObject dependencyObject, DependencyProperty dependencyProperty, object source,
									  string path, BindingMode bindingMode = BindingMode.Default, UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default)
		{
			Binding bind = new Binding { Source = source, Path = new PropertyPath(path), Mode = bindingMode, UpdateSourceTrigger = updateSourceTrigger };
			BindingOperations.SetBinding(dependencyObject, dependencyProperty, bind);
		}

		private void ComboBoxLostFocus(object sender, RoutedEventArgs e)
		{
			UpdateItems(false);
		}

		/// <summary>
		/// Inserts in ordinal order, in front of the first item that sorts after value. With
		/// ["a","c"] and "b", "a" sorts before so index becomes 1, "c" sorts after so the loop
		/// stops, and the result is ["a","b","c"]. An equal item does not stop the loop, so the
		/// value goes after existing equal items. The method does no duplicate check itself.
		/// </summary>
		private void AddToItems(string value)
		{
			int index = 0;
			foreach (var item in Items)
			{
				if (string.CompareOrdinal(item, value) > 0)
				{
					break;
				}

				++index;
			}

			if (index < Items.Count)
			{
				Items.Insert(index, value);
			}
			else
			{
				Items.Add(value);
			}
		}

		public void UpdateItems(bool force = false)
		{
			{
				// Если фокус есть на TextBox комбобокса то ничего не делать.
				TextBox child = VisualHelper.FindVisualChild<TextBox>(_comboBox);
				// Unless force is set, text that is still being typed is not added, because each
				// keystroke would otherwise store a partial word.
				if (child != null && !force)
				{
					if (child.IsFocused || _comboBox.IsKeyboardFocused)
					{
						return;
					}
				}
			}

			string text = _comboBox.Text;
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			// Exact, case-sensitive match; a value that differs only in case is added as a new
			// item.
			if (Items.Any(a => a == text))
			{
				return;
			}

			AddToItems(text);
		}

		public string ValuesToString()
		{
			return Utils.ValuesToString(Items);
		}

		public void Clear()
		{
			Items.Clear();
		}

		public void ValuesFromString(string values)
		{
			var items = values.StringToValues();
			// The old list is replaced, not merged, and each value is inserted in sorted order, so
			// the list ends up sorted whatever the order in the string.
			Clear();
			foreach (var value in items)
			{
				AddToItems(value);
			}
		}
	}
}
