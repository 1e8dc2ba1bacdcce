using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Welnovel.Account.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    public class Resources
    {
        static ResourceManager resourceMan;
        static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Welnovel.Account.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Msg_ActiveUser
        {
            get { return ResourceManager.GetString("Msg_ActiveUser", resourceCulture); }
        }

        public static string Msg_Cancel
        {
            get { return ResourceManager.GetString("Msg_Cancel", resourceCulture); }
        }

        public static string Msg_EditUsers
        {
            get { return ResourceManager.GetString("Msg_EditUsers", resourceCulture); }
        }

        public static string Msg_LoginUser
        {
            get { return ResourceManager.GetString("Msg_LoginUser", resourceCulture); }
        }

        public static string Msg_LogoutUser
        {
            get { return ResourceManager.GetString("Msg_LogoutUser", resourceCulture); }
        }

        public static string Msg_Name
        {
            get { return ResourceManager.GetString("Msg_Name", resourceCulture); }
        }

        public static string Msg_NoActiveUser
        {
            get { return ResourceManager.GetString("Msg_NoActiveUser", resourceCulture); }
        }

        public static string Msg_Password
        {
            get { return ResourceManager.GetString("Msg_Password", resourceCulture); }
        }

        public static string Permissions_ChangeCalculation
        {
            get { return ResourceManager.GetString("Permissions_ChangeCalculation", resourceCulture); }
        }

        public static string Permissions_ChangeGlobals
        {
            get { return ResourceManager.GetString("Permissions_ChangeGlobals", resourceCulture); }
        }

        public static string Permissions_ChangeMethod
        {
            get { return ResourceManager.GetString("Permissions_ChangeMethod", resourceCulture); }
        }

        public static string Permissions_ChangeReport
        {
            get { return ResourceManager.GetString("Permissions_ChangeReport", resourceCulture); }
        }

        public static string Permissions_CorrectAverages
        {
            get { return ResourceManager.GetString("Permissions_CorrectAverages", resourceCulture); }
        }

        public static string Permissions_CorrectCalibration
        {
            get { return ResourceManager.GetString("Permissions_CorrectCalibration", resourceCulture); }
        }

        public static string Permissions_CorrectComponents
        {
            get { return ResourceManager.GetString("Permissions_CorrectComponents", resourceCulture); }
        }

        public static string Permissions_CorrectPeaks
        {
            get { return ResourceManager.GetString("Permissions_CorrectPeaks", resourceCulture); }
        }

        public static string Permissions_DeleteChromatograms
        {
            get { return ResourceManager.GetString("Permissions_DeleteChromatograms", resourceCulture); }
        }

        public static string Permissions_EditChannels
        {
            get { return ResourceManager.GetString("Permissions_EditChannels", resourceCulture); }
        }

        public static string Permissions_EditChromatogramPurpose
        {
            get { return ResourceManager.GetString("Permissions_EditChromatogramPurpose", resourceCulture); }
        }

        public static string Permissions_EditConfiguration
        {
            get { return ResourceManager.GetString("Permissions_EditConfiguration", resourceCulture); }
        }

        public static string Permissions_EditPlan
        {
            get { return ResourceManager.GetString("Permissions_EditPlan", resourceCulture); }
        }

        public static string Permissions_EditRegime
        {
            get { return ResourceManager.GetString("Permissions_EditRegime", resourceCulture); }
        }

        public static string Permissions_EditSampleName
        {
            get { return ResourceManager.GetString("Permissions_EditSampleName", resourceCulture); }
        }

        public static string Permissions_EditSampleVolume
        {
            get { return ResourceManager.GetString("Permissions_EditSampleVolume", resourceCulture); }
        }

        public static string Permissions_EditUserFields
        {
            get { return ResourceManager.GetString("Permissions_EditUserFields", resourceCulture); }
        }

        public static string Permissions_ManageUserFields
        {
            get { return ResourceManager.GetString("Permissions_ManageUserFields", resourceCulture); }
        }

        public static string Permissions_ManageUsers
        {
            get { return ResourceManager.GetString("Permissions_ManageUsers", resourceCulture); }
        }

        public static string Permissions_ProcessGroups
        {
            get { return ResourceManager.GetString("Permissions_ProcessGroups", resourceCulture); }
        }
    }
}
