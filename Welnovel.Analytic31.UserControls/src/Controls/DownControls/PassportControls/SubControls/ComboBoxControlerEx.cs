/*
 * Connects a ComboBox to a ValuesCollection. The box shows the collection's Items through a
 * one-way binding. While the box has keyboard focus the collection's IsEdit is true. Each text
 * change and each loss of focus passes the box text to AddToItems without force. Dispose removes
 * the focus handlers and the text subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls
{
	public class ComboBoxControlerEx : IDisposable
	{
		private readonly ComboBox _comboBox;
		private readonly ValuesCollection _valuesCollection;

		public ComboBoxControlerEx(ComboBox cmb, ValuesCollection collection)
		{
			_comboBox = cmb;
			_valuesCollection = collection;

			// One way only: the box never writes its item list back into the collection.
			BindingOperations.SetBinding(cmb, ItemsControl.ItemsSourceProperty,
										 new Binding("Items")
										 {
											 Source = collection,
											 Mode = BindingMode.OneWay,
											 UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
										 });

			// The same call with false in Dispose removes this subscription.
			GuiUtils.Subscribe(ComboBox.TextProperty, typeof(ComboBox), _comboBox, ValueChanged, true);

			ConnectEvents();
		}

		private void ValueChanged(object sender, EventArgs e)
		{
			UpdateItems(false);
		}


		private void DisconnectEvents()
		{
			_comboBox.LostKeyboardFocus -= ComboBoxLostKeyboardFocus;
			_comboBox.GotKeyboardFocus -= ComboBoxGotKeyboardFocus;
		}

		private void ComboBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// IsEdit is cleared before the text is pushed, so the collection already sees the box
			// as not being edited when AddToItems runs.
			_valuesCollection.IsEdit = false;
			UpdateItems(false);
		}

		private void ComboBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			_valuesCollection.IsEdit = true;
		}

		public void UpdateItems(bool force = false)
		{
			_valuesCollection.AddToItems(_comboBox.Text, force);
		}

		private void ConnectEvents()
		{
			// Removing first means a second call cannot attach each handler twice.
			DisconnectEvents();

			_comboBox.LostKeyboardFocus += ComboBoxLostKeyboardFocus;
			_comboBox.GotKeyboardFocus += ComboBoxGotKeyboardFocus;
		}

		public void Dispose()
		{
			DisconnectEvents();

			GuiUtils.Subscribe(ComboBox.TextProperty, typeof(ComboBox), _comboBox, ValueChanged, false);
		}
	}
}
