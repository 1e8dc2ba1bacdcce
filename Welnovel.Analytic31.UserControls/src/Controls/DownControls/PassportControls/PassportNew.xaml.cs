using System;
using System.Windows;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls;

namespace Welnovel.Analytic31.UserControls.Controls.DownControls.PassportControls
{
	/// <summary>
	/// Логика взаимодействия для PassportNew.xaml
	/// </summary>
	public partial class PassportNew : IDisposable
	{
		/// <summary>
		/// Passes straight through to the inner panel, which holds the actual value.
		/// </summary>
		public ProjectSettings ProjectSettings
		{
			get { return passportBase.ProjectSettings;}
			set { passportBase.ProjectSettings = value;}
		}

		public Visibility ButtonSetupVisibility { get; set; }

		public Visibility ButtonPassportAsInPrevVisibility { get; set; }

		public object View { get; set; }

		public PassportNew()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Обновить все списки контролов источниками используемыми из истории значений.
		/// </summary>
		public void UpdateComboboxWithStoredValues()
		{
			passportBase.UpdateComboboxWithStoredValues();
		}

		/// <summary>
		/// Заполнить контролы паспортными данными для последней выбранной с BackGroundData хроматограммы
		/// в списке последних или найденных.
		/// Заполнить контролы кэшированными паспортными данными при редактировании разницы.
		/// </summary>
		public void Update()
		{
			passportBase.Update();
		}

		/// <summary>
		/// Обновить последнюю выбранную в списке хроматограмму и значения отображаемые
		/// в контролах используя выбранную дату сравнения и базовую дату.
		/// </summary>
		public void UpdateValues()
		{
			passportBase.UpdateValues();
		}

		/// <summary>
		/// Owners must call this so the inner panel can release its own resources.
		/// </summary>
		public void Dispose()
		{
			passportBase.Dispose();
		}

		private void Button_SetupClick(object sender, RoutedEventArgs e)
		{
			// If the command is not registered the click does nothing.
			IAnalytic31Command command = Analytic31Commands.GetCommand(Analytic31CommandType.ShowSetupWindow);
			if (command == null)
			{
				return;
			}

			// The settings id tells the setup window which page to open.
			command.Execute(SettingsIds.Passport);
		}

		private void Button_Close(object sender, RoutedEventArgs e)
		{
			OnCloseAction();
		}

		public event Action CloseAction;
		private void OnCloseAction()
		{
			// Copied to a local so a handler removed between the null check and the call cannot
			// cause a null call.
			Action handler = CloseAction;
			if (handler != null)
			{
				handler();
			}
		}
	}
}
