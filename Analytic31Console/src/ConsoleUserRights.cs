using System.ComponentModel;
using System.Linq;
using Welnovel.Account;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.GLPLibrary;

namespace Analytic31Console
{
    /// <summary>
    /// Права пользователя консольного аналитика (Common.UserRights, их читают пользовательские процессы): режим GLP
    /// из настроек GLP или ключа командной строки, разрешения - по активной учётной записи, как в Analytic 3.1.
    /// </summary>
    internal class ConsoleUserRights : IUserRights
    {
        /// <summary>
        /// Handlers are discarded and no change is ever raised. Each right is read afresh from the
        /// account manager on access.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

        private static bool Check(Permissions permissions) => AccountManager.Instance.CheckPermissions(permissions);

        /// <summary>
        /// Always false, so every right goes through the active account's permissions.
        /// </summary>
        public bool EnableAll => false;
        public bool EditMethod => Check(Permissions.EditMethod);
        public bool ChangeCalc => Check(Permissions.Calculation);
        public bool ChangeReportSettings => Check(Permissions.PrintReport);
        public bool EditPeakPoints => Check(Permissions.EditPeakPoints);
        public bool EditComponentTable => Check(Permissions.EditComponentTable);
        public bool EditGrad => Check(Permissions.EditGrad);
        public bool EditMidle => Check(Permissions.EditMidle);
        public bool EditChannel => Check(Permissions.EditChannel);
        public bool EditSettings => Check(Permissions.EditSettings);
        public bool GroupProcessing => Check(Permissions.GroupProcessing);
        public bool GroupDelete => Check(Permissions.GroupDelete);
        public bool IsAdmin => Check(Permissions.IsAdministrator);
        /// <summary>
        /// GLP is on if either the command-line switch or the GLP settings enable it.
        /// </summary>
        public bool IsGLPActive => CommandLine.GLP || GLPCommon.Settings.IsGLPActive;
        public bool ChangePurpose => Check(Permissions.ChangePurpose);
        public bool ChangeSampleName => Check(Permissions.ChangeSampleName);
        public bool ChangeVolume => Check(Permissions.ChangeVolume);
        public bool ChangeUserFields => Check(Permissions.ChangeUserFields);
        public bool ManageUserFields => Check(Permissions.ManageUserFields);
        /// <summary>
        /// False when no accounts exist. NotHaveAccounts is its exact negation.
        /// </summary>
        public bool HaveAccounts => AccountManager.Instance.Accounts.Any();
        public bool NotHaveAccounts => !HaveAccounts;
    }
}
