/*
 * Dialog that ends with one of two outcomes for its SingleProcessViewModel. The normal button
 * group turns report processing off and returns true only for Ok. The report button turns it on
 * and always returns true. Storage registration is handed to the view model.
 */
using System.ComponentModel;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Controls.SingleProcessWindowControls;
using Welnovel.Analytic31.UserControls.SpecialControls;

namespace Welnovel.Analytic31.UserControls.Windows
{
    /// <summary>
    /// Логика взаимодействия для SingleProcessWindow.xaml
    /// </summary>
    public partial class SingleProcessWindow : IRegisterable, INotifyPropertyChanged
	{
		private SingleProcessViewModel _singleProcessViewModel;

		public SingleProcessWindow()
		{
			InitializeComponent();
		}

		private void ButtonGroupClick(Buttons button)
		{
			// Report processing is switched off even when the dialog is cancelled.
			_singleProcessViewModel.EnableReportProcess(false);

			DialogResult = button == Buttons.Ok;
			Close();
		}

		private void ButtonReportClick(object sender, RoutedEventArgs e)
		{
			_singleProcessViewModel.EnableReportProcess(true);

			// The report path always counts as accepted.
			DialogResult = true;
			Close();
		}

		public SingleProcessViewModel SingleProcessViewModel
		{
			get { return _singleProcessViewModel; }
			set
			{
				_singleProcessViewModel = value;
				OnPropertyChanged("SingleProcessViewModel");
			}
		}

		#region Implementation of IRegisterable

		public void Register(UniversalStorage storage, string id)
		{
			// SingleProcessViewModel must be assigned before Register is called, or this
			// dereferences null.
			SingleProcessViewModel.Register(storage, id);
		}

		#endregion

		public event PropertyChangedEventHandler PropertyChanged;

        [Localizable(false)]
		protected void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
