/*
 * Login dialog whose password box text is exposed only through the explicit IPasswordHelper
 * member, which the login command reads.
 */
using System.Windows;
using Welnovel.Account.ViewModels;

namespace Welnovel.Account.Views
{
    public partial class LoginWindow : Window, IPasswordHelper
    {
        public LoginWindow()
        {
            InitializeComponent();
        }

        #region IPasswordHelper Members

        string IPasswordHelper.Password
        {
            get { return _passwordBox.Password; }
        }

        #endregion
    }
}
