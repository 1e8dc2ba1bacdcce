using System;
using System.Linq;
using System.ComponentModel;

using Welnovel.Account.Properties;
using Welnovel.Account.Helpers;

namespace Welnovel.Account
{
    /// <summary>
    ///	 Activities of user for monitoring
    /// </summary>
    public enum AccountActivity
    {
        /// <summary>
        ///	 User with role was successfully login
        /// </summary>
        Login,

        /// <summary>
        ///	 User with role was access denide 
        /// </summary>
        LoginFailed,

        /// <summary>
        ///	 User signed out
        /// </summary>
        Logout,

        /// <summary>
        ///	 Changes were saved
        /// </summary>
        Saved,

        /// <summary>
        ///	 Wrong password entered (the same activity as LoginFailed)
        /// </summary>
        IncorrectLogin = LoginFailed,

        /// <summary>
        ///	 List of users changed (the same activity as Saved)
        /// </summary>
        Changed = Saved
    };

    /// <summary>
    ///	 Permissions for user to access to functions of applications
    /// </summary>
    [Flags, TypeConverter(typeof(ResourceEnumConverter))]
    public enum Permissions : long
    {
        /// <summary>
        ///	 Allow user to edit and run method
        /// </summary> 
        ChangeMethod = 0x01,

        /// <summary>
        ///	 Allow user to edit and run calculation
        /// </summary>
        ChangeCalculation = 0x02,

        /// <summary>
        ///	  Allow user to edit and start report
        /// </summary>
        ChangeReport = 0x4,

        /// <summary>
        ///	 Allow user to edit results by hands
        /// </summary>
        CorrectPeaks = 0x8,

        /// <summary>
        ///	 Allow user to edit results by hands
        /// </summary>
        CorrectComponents = 0x10,

        /// <summary>
        ///	 Allow user to edit calibration results by hands
        /// </summary>
        CorrectCalibration = 0x20,

        /// <summary>
        ///	 allow user to edit averages results by hands
        /// </summary>
        CorrectAverages = 0x40,

        /// <summary>
        ///	 Allow user to edit channels in main window
        /// </summary>
        EditChannels = 0x80,

        /// <summary>
        ///	 Allow user to change globals
        /// </summary>
        ChangeGlobals = 0x100,

        /// <summary>
        ///	 Allow user to provide processing of entire group
        /// </summary>
        ProcessGroups = 0x200,

        /// <summary>
        ///	 Allow user to delete chromatograms from data file
        /// </summary>
        DeleteChromatograms = 0x400,
        
        /// <summary>
        ///	 Allow user to edit system configuration
        /// </summary>
        EditConfiguration = 0x800,

        /// <summary>
        ///	 Allow user to edit (change) regime on chart
        /// </summary>
        EditRegime = 0x1000,
        
        /// <summary>
        ///	 Allow user to edit (change) plan from plan files
        /// </summary>
        EditPlan = 0x2000,

        /// <summary>
        ///	 Allow user to manage other users (edit,delete,add)
        /// </summary>
        ManageUsers = 0x4000,

        /// <summary>
        ///	 Allow user to edit chromatogram's purpose
        /// </summary>
        EditChromatogramPurpose = 0x8000,
       
        /// <summary>
        ///	 Allow user to edit sample name
        /// </summary>
        EditSampleName = 0x10000,
        
        /// <summary>
        /// Allow user to edit sample volume
        /// </summary>
        EditSampleVolume = 0x20000,

        /// <summary>
        ///	 Allow user to edit user fields
        /// </summary>
        EditUserFields = 0x40000,

        /// <summary>
        ///	 Allow user to configurate user fields
        /// </summary>
        ManageUserFields = 0x80000,

        /// <summary>
        ///	 Allow user to administrate accounts
        /// </summary>
        Administrator = 0x100000L,

        /// <summary>
        ///	 Allow user to set passwords
        /// </summary>
        SetPassword = 0x200000L,

        /// <summary>
        ///	 Allow user to open personnel settings
        /// </summary>
        OpenPersonnelSettings = 0x400000L,

        /// <summary>
        ///	 Allow user to access management page
        /// </summary>
        AccessToManagement = 0x800000L,

        /// <summary>
        ///	 Allow user to view audit trail
        /// </summary>
        Audit = 0x1000000L,

        /// <summary>
        ///	 Allow user to apply GLP settings
        /// </summary>
        ApplyGLP = 0x2000000L,

        /// <summary>
        ///	 Allow user to use engineering profile
        /// </summary>
        EngineeringProfile = 0x4000000L,

        /// <summary>
        ///	 Allow user to tune mass spectrometer
        /// </summary>
        TuneMass = 0x8000000L,

        /// <summary>
        ///	 Allow user to use recent worklists
        /// </summary>
        RecentWorklists = 0x10000000L,

        /// <summary>
        ///	 Allow user to change instrument configuration
        /// </summary>
        Configuration = 0x20000000L,

        /// <summary>
        ///	 Allow user to edit method
        /// </summary>
        EditMethod = 0x40000000L,

        /// <summary>
        ///	 Allow user to change calculation
        /// </summary>
        Calculation = 0x80000000L,

        /// <summary>
        ///	 Allow user to change report settings
        /// </summary>
        PrintReport = 0x100000000L,

        /// <summary>
        ///	 Allow user to edit peak points
        /// </summary>
        EditPeakPoints = 0x200000000L,

        /// <summary>
        ///	 Allow user to edit component table
        /// </summary>
        EditComponentTable = 0x400000000L,

        /// <summary>
        ///	 Allow user to edit calibration
        /// </summary>
        EditGrad = 0x800000000L,

        /// <summary>
        ///	 Allow user to edit averages
        /// </summary>
        EditMidle = 0x1000000000L,

        /// <summary>
        ///	 Allow user to edit channel
        /// </summary>
        EditChannel = 0x2000000000L,

        /// <summary>
        ///	 Allow user to edit settings
        /// </summary>
        EditSettings = 0x4000000000L,

        /// <summary>
        ///	 Allow user to process groups
        /// </summary>
        GroupProcessing = 0x8000000000L,

        /// <summary>
        ///	 Allow user to delete groups
        /// </summary>
        GroupDelete = 0x10000000000L,

        /// <summary>
        ///	 User is administrator
        /// </summary>
        IsAdministrator = 0x20000000000L,

        /// <summary>
        ///	 Allow user to change chromatogram's purpose
        /// </summary>
        ChangePurpose = 0x40000000000L,

        /// <summary>
        ///	 Allow user to change sample name
        /// </summary>
        ChangeSampleName = 0x80000000000L,

        /// <summary>
        ///	 Allow user to change sample volume
        /// </summary>
        ChangeVolume = 0x100000000000L,

        /// <summary>
        ///	 Allow user to change user fields
        /// </summary>
        ChangeUserFields = 0x200000000000L,
    }
}
