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
        Saved
    };

    /// <summary>
    ///	 Permissions for user to access to functions of applications
    /// </summary>
    [Flags, TypeConverter(typeof(ResourceEnumConverter))]
    public enum Permissions : int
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
    }
}
