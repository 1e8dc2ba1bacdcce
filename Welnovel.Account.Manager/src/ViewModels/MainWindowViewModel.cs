/*
 * View model for the account manager window. It holds the loaded account list, the selected
 * account and that account's permissions as EnumFlag toggles, and exposes each action as a Command
 * whose can-execute check depends on the selection, a stored certificate or administrator rights.
 * Selecting an account rebuilds the flag list, so commands that change Permissions directly
 * reassign SelectedAccount to refresh the bindings. Certificate commands share GetCertificate,
 * which keeps asking for a password until the stored bytes open or the user cancels. Saving
 * refuses duplicate names, then refreshes the account manager and checks admin rights again.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Welnovel.Account.Helpers;
using Welnovel.Account.Manager.Helpers;
using Welnovel.Account.Manager.Properties;
using Microsoft.Win32;

namespace Welnovel.Account.Manager.ViewModels
{
  public class MainWindowViewModel : NotifyPropertyChanged
  {
    /// <summary>
    /// Loaded once when the view model is built; edits stay in this list until OnSaveUsers calls
    /// Save.
    /// </summary>
    private readonly Accounts _accounts = Accounts.Load();
    private Account _selectedAccount;
    private System.Collections.Generic.IEnumerable<EnumFlag> _selectedPermissions;

    private static string Title
    {
      get { return Application.Current?.MainWindow?.Title; }
    }

    public static AccountManager AccountManager
    {
      get { return Welnovel.Account.AccountManager.Instance; }
    }

    public Accounts Accounts
    {
      get { return _accounts; }
    }

    public Account SelectedAccount
    {
      get { return _selectedAccount; }
      set
      {
        SetProperty(ref _selectedAccount, value);
        // The closures read the _selectedAccount field each time they run rather than holding the
        // account itself. A null selection gives a null list, which disables the bulk permission
        // commands.
        SelectedPermissions = _selectedAccount != null ? new EnumFlags(() => _selectedAccount.Permissions, v => _selectedAccount.Permissions = (Permissions) v) : null;
      }
    }

    public System.Collections.Generic.IEnumerable<EnumFlag> SelectedPermissions
    {
      get
      {
        // Hides every flag whose bits all lie within OpenPersonnelSettings, including a
        // zero-valued member if the enum has one. The bulk commands iterate this filtered
        // sequence, so they never touch those bits.
        return (_selectedPermissions == null) ? null : _selectedPermissions.Where(flag => !Permissions.OpenPersonnelSettings.HasFlag(flag.Value));
      }
      private set { SetProperty(ref _selectedPermissions, value); }
    }

    public MainWindowViewModel()
    {
      // Preselects the account whose name matches the active login; with no active login, nothing
      // is selected.
      var activeAccount = AccountManager.Active;
      if (activeAccount == null)
        return;

      SelectedAccount = Accounts.FirstOrDefault(item => item.Name == activeAccount.Name);
    }
    #region AddUser

    public ICommand AddUser
    {
      get { return new Command(OnAddUser); }
    }

    private void OnAddUser(object obj)
    {
      // The name is the resource format filled with the count plus one, so with 3 accounts it gets
      // 4. Names can still repeat, which OnSaveUsers reports.
      var account = new Account {Name = string.Format(Manager.Properties.Resources.Msg_NewAccount, Accounts.Count + 1)};
      // Assigning SelectedAccount first selects the new account and builds its flags, then the
      // same object is added to the list.
      Accounts.Add(SelectedAccount = account);
    }
    #endregion
    #region DeleteUser

    public ICommand DeleteUser
    {
      get { return new Command(obj => Accounts.Remove(SelectedAccount), obj => SelectedAccount != null); }
    }
    #endregion
    #region SetUserPassword

    public ICommand SetUserPassword
    {
      get { return new Command(OnSetUserPassword, obj => SelectedAccount != null); }
    }

    private void OnSetUserPassword(object obj)
    {
      var password = string.Empty;
      // When QueryPassword returns false, the account keeps its current password.
      if (!InputBox.QueryPassword(Title, Manager.Properties.Resources.Msg_InputNewPassword, ref password))
        return;

      SelectedAccount.SetPassword(password);
    }
    #endregion
    #region LoginUser

    public ICommand LoginUser
    {
      // Enabled only while the current user lacks Administrator rights.
      get { return new Command(obj => { CheckAdminPermissions(); }, obj => !AccountManager.CheckPermissions(Permissions.Administrator)); }
    }

    private static void CheckAdminPermissions()
    {
      // Each pass asks Yes/No. No ends the loop. A successful Login tests the rights again, so a
      // login without admin rights asks once more. A failed Login ends the loop.
      while (!AccountManager.CheckPermissions(Permissions.Administrator))
      {
        if (MessageBox.Show(Manager.Properties.Resources.Msg_LoginAsAdmin, Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
          break;
        if (AccountManager.Login())
          continue;
        break;
      }
    }
    #endregion
    #region SaveUsers

    public ICommand SaveUsers
    {
      get { return new Command(OnSaveUsers, obj => AccountManager.CheckPermissions(Permissions.Administrator)); }
    }

    private void OnSaveUsers(object obj)
    {
      // Names are grouped with the default string comparison. For example "A", "B", "A" gives
      // repeats ["A"]; that name is listed in the message and nothing is saved.
      var repeats = Accounts.GroupBy(account => account.Name).Where(g => g.Count() > 1).Select(g => g.Key).ToArray();
      if (repeats.Length > 0)
      {
        MessageBox.Show(Manager.Properties.Resources.Msg_Duplicates + System.Environment.NewLine + System.Environment.NewLine + string.Join(System.Environment.NewLine, repeats), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
        return;
      }

      Accounts.Save();
      // After saving, account manager listeners are refreshed and admin rights are checked again,
      // prompting for a login if the current user no longer has them.
      AccountManager.RaiseAllPropertyChanged();
      CheckAdminPermissions();
    }
    #endregion
    #region SetAssistantPermissions

    public ICommand SetAssistantPermissions
    {
      get { return new Command(OnSetAssistantPermissions, obj => SelectedAccount != null); }
    }

    private void OnSetAssistantPermissions(object obj)
    {
      SelectedAccount.Permissions = Account.DefaultPermissions;
      // Reassigning the same account rebuilds SelectedPermissions, so the toggles show the new
      // value.
      SelectedAccount = SelectedAccount;
    }
    #endregion
    #region SetMethodistPermissions

    public ICommand SetMethodistPermissions
    {
      get { return new Command(OnSetMethodistPermissions, obj => SelectedAccount != null && SelectedPermissions != null); }
    }

    private void OnSetMethodistPermissions(object obj)
    {
      // Sets every visible flag, then masks out Administrator, SetPassword and
      // OpenPersonnelSettings. OpenPersonnelSettings is not in the visible list, so only this mask
      // can change it here.
      OnEnableAllPermissions(obj);
      SelectedAccount.Permissions &= ~(Permissions.Administrator | Permissions.SetPassword | Permissions.OpenPersonnelSettings);
      SelectedAccount = SelectedAccount;
    }
    #endregion
    #region EnableAllPermissions

    public ICommand EnableAllPermissions
    {
      get { return new Command(OnEnableAllPermissions, obj => SelectedPermissions != null); }
    }

    private void OnEnableAllPermissions(object obj)
    {
      foreach (var flag in SelectedPermissions)
        flag.Flag = true;
    }
    #endregion
    #region DisableAllPermissions

    public ICommand DisableAllPermissions
    {
      get { return new Command(OnDisableAllPermissions, obj => SelectedPermissions != null); }
    }

    private void OnDisableAllPermissions(object obj)
    {
      foreach (var flag in SelectedPermissions)
        flag.Flag = false;
    }
    #endregion
    #region InvertAllPermissions

    public ICommand InvertAllPermissions
    {
      get { return new Command(OnInvertAllPermissions, obj => SelectedPermissions != null); }
    }

    private void OnInvertAllPermissions(object obj)
    {
      // Each flag reads its current bit through the getter before flipping, so a flag whose bits
      // overlap one already flipped sees the updated value.
      foreach (var flag in SelectedPermissions)
        flag.Flag = !flag.Flag;
    }
    #endregion

    /// <summary>
    /// Without bytes, uses the selected account's stored certificate and returns null if there is
    /// none. Returns null if the user cancels a password prompt.
    /// </summary>
    private System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificate(byte[] bytes = null)
    {
      if (bytes == null)
      {
        if (SelectedAccount == null)
          return null;
        if (!SelectedAccount.HasCertificate)
          return null;

        bytes = SelectedAccount.Certificate;
      }

      // The first attempt uses no password. The loop relies on DeserializeCertificate returning
      // null until a password opens the bytes.
      var crt = CertificateManager.DeserializeCertificate(bytes, null);
      while (crt == null)
      {
        System.Security.SecureString password;
        if (!InputBox.QueryPassword(Title, Manager.Properties.Resources.Msg_InputPassword, out password))
          return null;

        crt = CertificateManager.DeserializeCertificate(bytes, password);
      }
      return crt;
    }
    #region DisplayCertificate

    public ICommand DisplayCertificate
    {
      get { return new Command(OnDisplayCertificate, obj => SelectedAccount?.HasCertificate == true); }
    }

    private void OnDisplayCertificate(object obj)
    {
      var certificate = GetCertificate();
      if (certificate == null)
        return;

      // The main window's handle is passed so the certificate dialog is owned by it.
      var wih = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow);
      System.Security.Cryptography.X509Certificates.X509Certificate2UI.DisplayCertificate(certificate, wih.Handle);
    }
    #endregion
    #region CreateCertificate

    public ICommand CreateCertificate
    {
      get { return new Command(OnCreateCertificate, obj => SelectedAccount != null); }
    }

    private void OnCreateCertificate(object obj)
    {
      // Self-signed certificate with a subject built from the account name, valid from now for 100
      // years, stored without a password.
      var crt = CertificateManager.CreateSelfSignedCertificate(CertificateManager.CreateX500(SelectedAccount.Name, null, "Welnovel", null), System.DateTime.Now, System.DateTime.Now.AddYears(100));
      crt.FriendlyName = SelectedAccount.Name;
      SelectedAccount.Certificate = CertificateManager.SerializeCertificate(crt, null);
    }
    #endregion
    #region DeleteCertificate

    public ICommand DeleteCertificate
    {
      get { return new Command(obj => { SelectedAccount.Certificate = null; }, obj => SelectedAccount?.HasCertificate == true); }
    }
    #endregion
    #region SetCertificatePassword

    public ICommand SetCertificatePassword
    {
      get { return new Command(OnSetCertificatePassword, obj => SelectedAccount?.HasCertificate == true); }
    }

    private void OnSetCertificatePassword(object obj)
    {
      var certificate = GetCertificate();
      if (certificate == null)
        return;

      System.Security.SecureString password;
      // The old password was already taken in GetCertificate; the certificate is stored again
      // under the new one.
      if (!InputBox.QueryPassword(Title, Manager.Properties.Resources.Msg_InputNewPassword, out password))
        return;

      SelectedAccount.Certificate = CertificateManager.SerializeCertificate(certificate, password);
    }
    #endregion
    #region TrustCertificate

    public ICommand TrustCertificate
    {
      get { return new Command(OnTrustCertificate, obj => SelectedAccount?.HasCertificate == true); }
    }

    private void OnTrustCertificate(object obj)
    {
      var certificate = GetCertificate();
      if (certificate == null)
        return;

      CertificateManager.AddToTrustedCertificatesStore(certificate);
    }
    #endregion
    #region ImportCertificate

    public ICommand ImportCertificate
    {
      get { return new Command(OnImportCertificate, obj => SelectedAccount != null); }
    }

    private void OnImportCertificate(object obj)
    {
      var dialog = new OpenFileDialog {DefaultExt = ".pfx", Filter = Manager.Properties.Resources.Msg_FileDialogFilter};
      if (dialog.ShowDialog() != true)
        return;

      var bytes = System.IO.File.ReadAllBytes(dialog.FileName);
      const System.Security.Cryptography.X509Certificates.X509ContentType contentType = System.Security.Cryptography.X509Certificates.X509ContentType.Pfx;
      // Files whose content is not PFX are ignored without a message.
      if (System.Security.Cryptography.X509Certificates.X509Certificate2.GetCertContentType(bytes) != contentType)
        return;

      SelectedAccount.Certificate = bytes;
    }
    #endregion
    #region ExportCertificate

    public ICommand ExportCertificate
    {
      get { return new Command(OnExportCertificate, obj => SelectedAccount?.HasCertificate == true); }
    }

    private void OnExportCertificate(object obj)
    {
      var dialog = new SaveFileDialog {FileName = SelectedAccount.Name, DefaultExt = ".pfx", Filter = Manager.Properties.Resources.Msg_FileDialogFilter};
      if (dialog.ShowDialog() != true)
        return;

      // Writes the stored bytes unchanged, so the file keeps whatever password they were saved
      // with.
      System.IO.File.WriteAllBytes(dialog.FileName, SelectedAccount.Certificate);
    }
    #endregion

    internal void OnLoaded(object sender, System.EventArgs e)
    {
      // Asks for an administrator login as soon as the window loads.
      CheckAdminPermissions();
    }
  }
}
