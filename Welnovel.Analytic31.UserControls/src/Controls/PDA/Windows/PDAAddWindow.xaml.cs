using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.SpecialControls;
using System.ComponentModel;
using System.Windows;

namespace Welnovel.Analytic31.UserControls.Controls.PDA.Windows
{
	/// <summary>
	/// Окно настроек для добавления спектра
	/// </summary>
	public partial class PDAAddWindow : Window, INotifyPropertyChanged
	{

		#region Ctor

		/// <summary>
		/// Создание нового окна.
		/// </summary>
		public PDAAddWindow()
		{
			InitializeComponent();
			// The bounds are read from and written straight into the shared PDA settings, so
			// values entered here remain for the next time the window opens.
			_pdaSettings = Storage.PDASettings;
		}

		#endregion Ctor

		#region Свойства

		/// <summary>
		/// Имя библиотеки, к которой относится этот спектр
		/// </summary>
		public string LibraryName
		{
			get;
			set;
		}

		#region PeakName

		string _peakName;
		/// <summary>
		/// Имя пика
		/// </summary>
		public string PeakName
		{
			get
			{
				return _peakName;
			}
			set
			{
				_peakName = value;
				OnPropertyChanged("PeakName");
			}
		}

		#endregion PeakName

		#region Изменение длинны волны.

		/// <summary>
		/// Values of zero or below mean "no bound" and are shown as an empty field.
		/// </summary>
		double? toDoubleQ(double value)
		{
			if (value <= 0)
			{
				return null;
			}
			return value;
		}

		double fromDoubleQ(double? value)
		{
			if (!value.HasValue)
			{
				return -1;
			}
			return value.Value;
		}

		PDASettings _pdaSettings;

		/// <summary>
		/// Нижняя граница длинны волны.
		/// </summary>
		public double? MinWave
		{
			get
			{
				return toDoubleQ(_pdaSettings.MinWave);
			}
			set
			{
				_pdaSettings.MinWave = fromDoubleQ(value);
				OnPropertyChanged("MinWave");
			}
		}
		/// <summary>
		/// Верхняя граница длинны волны
		/// </summary>
		public double? MaxWave
		{
			get
			{
				return toDoubleQ(_pdaSettings.MaxWave);
			}
			set
			{
				_pdaSettings.MaxWave = fromDoubleQ(value);
				OnPropertyChanged("MaxWave");
			}
		}
		#endregion // Изменение длинны волны.

		#endregion Свойства

		void OnClick(Buttons button)
		{
			DialogResult = (button == Buttons.Ok);
			Close();
		}

		#region journaling

		/// <summary>
		/// Событие, уведомляющее об изменении свойств данного класса.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Вызывает событие PropertyChanged.
		/// </summary>
		/// <param name="propertyName">Имя свойства, значение которого изменилось.</param>
		[Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			var evt = PropertyChanged;
			if (evt != null)
			{
				evt(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
