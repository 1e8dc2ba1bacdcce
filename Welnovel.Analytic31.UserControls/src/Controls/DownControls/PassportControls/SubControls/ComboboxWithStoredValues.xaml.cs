/*
 * Combo box control that remembers the values entered into it through a ComboboxControler created
 * on its inner cmb. Values reads and replaces that list as one string, and UpdateItems adds the
 * current text even while the box has focus. Text is a dependency property that binds two-way by
 * default. ShowButton raises PropertyChanged so bindings to it refresh.
 */
using System.ComponentModel;
using System.Windows;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls.SubControls
{
	/// <summary>
	/// Логика взаимодействия для ComboboxWithStoredValues.xaml
	/// </summary>
	public partial class ComboboxWithStoredValues : INotifyPropertyChanged
	{
		private readonly ComboboxControler _contoller;

		public ComboboxWithStoredValues()
		{
			InitializeComponent();
			// The controller needs cmb, which exists only after InitializeComponent.
			_contoller = new ComboboxControler(cmb);
		}

		public string BindigPath
		{
			get { return _contoller.BindingPath; }
			// Stored on the controller, which only keeps it for callers to read.
			set { _contoller.BindingPath = value; }
		}

		#region Text

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public static readonly DependencyProperty TextProperty =
			   DependencyProperty.Register("Text", typeof(string), typeof(ComboboxWithStoredValues),
										   new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		#endregion

		public void UpdateItems()
		{
			// Force skips the controller's focus check, so the current text is stored even while
			// the user is typing.
			_contoller.UpdateItems(true);
		}

		public string Values
		{
			get
			{
				return _contoller.ValuesToString();
			}
			set
			{
				// Replaces the whole list rather than adding to it.
				_contoller.ValuesFromString(value);
			}
		}

		#region ShowButton

		private bool _showButton = true;
		public bool ShowButton
		{
			get
			{
				return _showButton;
			}
			set
			{
				_showButton = value;
				OnPropertyChanged("ShowButton");
			}
		}
		#endregion

		// Property changed
		public event PropertyChangedEventHandler PropertyChanged;

		[Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
