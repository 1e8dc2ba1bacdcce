using System.Windows;
using System.Windows.Controls;
using System.Security;

using Welnovel.Account.Properties;
using Welnovel.Account.Helpers;
using Welnovel.Account;

namespace Welnovel.Account.ViewModels
{
    /// <summary>
    ///	  Helper interface to have access to password box not weakly
    /// </summary>
    interface IPasswordHelper
    {
        /// <summary>
        ///	  Get password for checking
        /// </summary>
        string Password { get; }
    }
}
