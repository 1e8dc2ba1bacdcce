/*
 * Shared instance that exposes the active account's permissions as bool properties for binding.
 * Each permission is checked through AccountManager unless EnableAll overrides them all. The
 * instance listens weakly to AccountManager property changes, and on each change it updates
 * whether users may be copied and refreshes the change-user command text. It then raises
 * UserChanged on the GUI thread when the active account differs, and raises PropertyChanged with
 * an empty name so every property is re-read. It also supplies the Ctrl+L change-user command,
 * stamps chromatogram user names, and answers graph edit requests by permission.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Welnovel.Account;
using Welnovel.Analytic31.ViewModel.Analytic3;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.CommonClasses.UI;
using Welnovel.Analytic31.UserControls.Classes;
using Welnovel.Chromatogram.Model;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.Analytic31.ViewModel.Classes
{
    public class UserRights : BasePropertyChanged, IUserRights, IWeakEventListener
    {
        /// <summary>
        /// Created on first read of Instance; the lazy creation is not locked.
        /// </summary>
        private static UserRights _instance;
        /// <summary>
        /// Все разрешения включены, игнорируя загруженные
        /// </summary>
        private bool _enableAll;
        private Welnovel.Account.Account _account;

        public static UserRights Instance => _instance ?? ( _instance = new UserRights() );

        private UserRights()
        {
            // Copying users is allowed only while no accounts exist.
            Logic.SetAllowCopyUser( !HaveAccounts );

            // Removing before adding keeps a single registration. The empty property name
            // subscribes to changes of every AccountManager property.
            PropertyChangedEventManager.RemoveListener( AccountManager.Instance, this, string.Empty );
            PropertyChangedEventManager.AddListener( AccountManager.Instance, this, string.Empty );

            ChangeUser = Analytic31Command.CreateCommand( ChangeUserExecute,
                                                          a => true,
                                                          "UsersBrush",
                                                          "DisabledUsersBrush",
                                                          Properties.Resources.UserRights_Сменить_пользователя,
                                                          Analytic31CommandType.UserDependable ).SetKeyGesture( new KeyGesture( Key.L, ModifierKeys.Control ) );

            // Returns null when calculation changes are allowed and the denial text otherwise; the
            // permission is read on each call.
            ProcessesUtilsGui.CanChangeProcessDelegate = () => ChangeCalc ? null : ChangeCalcDenied;

            // Must run after ChangeUser is created, because it sets that command's text.
            SetupChangeUserCommand();
        }

        public void SetActiveUserName( Welnovel.Chromatogram.Model.Chromatogram chromatogram )
        {
            try
            {
                var account = AccountManager.Instance.Active;
                // With no active account the chromatogram's User is left unchanged; any exception
                // is logged and not rethrown.
                if ( account == null )
                {
                    return;
                }
                chromatogram.User = account.Name;
            }
            catch ( Exception exception )
            {
                StaticLog.Log( exception );
            }
        }

        // CurrentUser

        public IAnalytic31Command ChangeUser { get; private set; }

        private void ChangeUserExecute( object obj )
        {
            AccountManager.Instance.Login();
        }

        private void SetupChangeUserCommand()
        {
            var account = AccountManager.Instance.Active;
            if ( account == null )
            {
                // With no active account the command text is emptied.
                ChangeUser.SetText( string.Empty, true );
                return;
            }

            ChangeUser.SetText( account.Name );
        }


        private bool Check( Permissions permissions )
        {
            // When EnableAll is on, AccountManager is not consulted at all.
            return _enableAll || AccountManager.Instance.CheckPermissions( permissions );
        }

        // Права

        /// <summary>
        /// Все разрешения включены, игнорируя загруженные
        /// </summary>
        public bool EnableAll
        {
            get { return _enableAll; }
            set
            {
                _enableAll = value;

                // An empty name notifies every property, since all the permission properties
                // depend on this flag.
                OnPropertyChanged( string.Empty );
            }
        }

        public bool EditMethod => Check( Permissions.EditMethod );
        /// <summary>
        /// Denial texts are static fields read from resources when the class is initialized.
        /// </summary>
        public static string EditMethodDenied = Properties.Resources.UserRights_EditMethodDenied_Редактирование_метода_запрещено;

        public bool ChangeCalc => Check( Permissions.Calculation );
        public static string ChangeCalcDenied = Properties.Resources.UserRights_ChangeCalcDenied_Изменение_настроек_расчёта_запрещено_администратором;

        public bool ChangeReportSettings => Check( Permissions.PrintReport );
        public static string ChangeReportSettingsDenied = Properties.Resources.UserRights_ChangeReportSettingsDenied_Редактирование_настроек_отчёта_запрещено;

        public bool EditPeakPoints => Check( Permissions.EditPeakPoints );
        public bool NotEditPeakPoints => !EditPeakPoints;

        public bool EditComponentTable => Check( Permissions.EditComponentTable );
        public bool NotEditComponentTable => !EditComponentTable;

        public bool EditGrad => Check( Permissions.EditGrad );

        /// <summary>
        /// True only when both gradient editing and component table editing are denied.
        /// </summary>
        public bool NotConcentrationEdit => !EditGrad && !EditComponentTable;

        public bool EditMidle => Check( Permissions.EditMidle );

        public bool EditChannel => Check( Permissions.EditChannel );

        public bool EditSettings => Check( Permissions.EditSettings );

        public bool GroupProcessing => Check( Permissions.GroupProcessing );

        public bool GroupDelete => Check( Permissions.GroupDelete );

        public bool IsAdmin => Check( Permissions.IsAdministrator );

        /// <summary>
        /// Read from GLPSettings, not from the account's permissions, so EnableAll has no effect on
        /// it.
        /// </summary>
        public bool IsGLPActive => GLPSettings.Settings.IsGLPActive;

        public bool ChangePurpose => Check( Permissions.ChangePurpose );

        public bool ChangeSampleName => Check( Permissions.ChangeSampleName );

        public bool ChangeVolume => Check( Permissions.ChangeVolume );

        public bool ChangeUserFields => Check( Permissions.ChangeUserFields );

        public bool ManageUserFields => Check( Permissions.ManageUserFields );

        public bool HaveAccounts => AccountManager.Instance.Accounts.Any();

        public bool NotHaveAccounts => !HaveAccounts;

        /// <summary>
        /// Событие изменения пользователя. Возвращается в основной поток.
        /// </summary>
        public event Action UserChanged;

        private void OnUserChanged()
        {
            var user = AccountManager.Instance.Active;
            // UserChanged fires only when the active account differs from the last one seen.
            // Repeated notifications for the same user are ignored, and so is a first notification
            // with no active account.
            if (_account == user)
            {
                return;
            }
            _account = user;
            var handler = UserChanged;
            // ReSharper disable once UseNullPropagation
            if (handler != null)
            {
                // Runs the handlers on the GUI thread, matching the event's note that it returns
                // to the main thread.
                handler.InvokeInGui();
            }
        }

        public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
        {
            // Copy permission and command text are refreshed before the user-change event and the
            // property refresh, so handlers see the new state.
            Logic.SetAllowCopyUser( !HaveAccounts );
            SetupChangeUserCommand();

            OnUserChanged();

            OnPropertyChanged( string.Empty );
            // Returning true tells the weak event manager that the event was handled.
            return true;
        }

        public void ShowLoginWindowIfNeeded()
        {
            // The login prompt is queued only when accounts exist but nobody is logged in;
            // BeginInvoke runs it later on the GUI thread.
            if ( AccountManager.Instance.Accounts.Any() && AccountManager.Instance.Active == null )
            {
                GuiUtils.BeginInvoke(() => ChangeUser.Execute( null ) );
            }
        }

        public bool CanGraphEdit( string arg )
        {
            // Allowed cases break out and return true. A denied case shows an auto-closing warning
            // with its own text and returns false; e.g. Peak.Split without EditPeakPoints shows
            // SplitPeakDenied. An unknown string shows a regular warning and also returns false.
            switch ( arg )
            {
            case "Peak.Create":
                if ( EditPeakPoints )
                {
                    break;
                }
                GuiUtils.ShowAutoCloseWarningMessageBox( CreationPeakDenied );
                return false;

            case "Peak.Split":
                if ( EditPeakPoints )
                {
                    break;
                }
                GuiUtils.ShowAutoCloseWarningMessageBox( SplitPeakDenied );
                return false;

            case "Peak.Delete":
                if ( EditPeakPoints )
                {
                    break;
                }
                GuiUtils.ShowAutoCloseWarningMessageBox( DeletePeakDenied );
                return false;

            case "PeakPoint.Move":
                if ( EditPeakPoints )
                {
                    break;
                }
                GuiUtils.ShowAutoCloseWarningMessageBox( EditPeakPointsDenied );
                return false;

            case "Channel.StartTime":
                if ( EditChannel )
                {
                    break;
                }
                GuiUtils.ShowAutoCloseWarningMessageBox( EditChannelDenied );
                return false;

            default:
                GuiUtils.ShowWarningMessageBox( string.Format( Properties.Resources.UserRights_CanGraphEdit_Неопознанное_сообщение_от_графика____0__, arg ) );
                return false;
            }
            return true;
        }

        public static string EditPeakPointsDenied = Properties.Resources.UserRights_EditPeakPointsDenied_Редактирование_точек_пика_запрещено;
        public static string CreationPeakDenied = Properties.Resources.UserRights_CreationPeakDenied_Создание_пика_запрещено;
        public static string SplitPeakDenied = Properties.Resources.UserRights_SplitPeakDenied_Разделение_пика_запрещено_администратором;
        public static string DeletePeakDenied = Properties.Resources.UserRights_DeletePeakDenied_Удаление_пика_заперещено;

        public static string EditChannelDenied = Properties.Resources.UserRights_EditChannelDenied_Редактирование_канала_запрещено;
    }
}
