/*
 * Read-only permission flags for a user. They cover editing of methods, calculations, report
 * settings, peaks, components, graduation, channels and settings, along with group processing and
 * deletion, admin and GLP status, sample purpose, name, volume and user fields, and accounts.
 * INotifyPropertyChanged lets listeners learn when a flag changes.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public interface IUserRights : INotifyPropertyChanged
    {
        bool EnableAll { get; }
        bool EditMethod { get; }
        bool ChangeCalc { get; }
        bool ChangeReportSettings { get; }
        bool EditPeakPoints { get; }
        bool EditComponentTable { get; }
        bool EditGrad { get; }
        bool EditMidle { get; }
        bool EditChannel { get; }
        bool EditSettings { get; }
        bool GroupProcessing { get; }
        bool GroupDelete { get; }
        bool IsAdmin { get; }
        bool IsGLPActive { get; }
        bool ChangePurpose { get; }
        bool ChangeSampleName { get; }
        bool ChangeVolume { get; }
        bool ChangeUserFields { get; }
        bool ManageUserFields { get; }
        bool HaveAccounts { get; }
        bool NotHaveAccounts { get; }
    }
}
