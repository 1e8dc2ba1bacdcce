using System.IO;
using System.Linq;
using Microsoft.Win32;
using Welnovel.Account;
using Welnovel.Account.Helpers;
using Welnovel.GLPLibrary;
using Xunit;

namespace Welnovel.Base.Tests
{
    using Account = Welnovel.Account.Account;

    // AccountManager (login, CheckPermissions, auto-logout) holds WPF windows, which Mono cannot load: the tests
    // go through the accounts store and the GLP rules beneath it.
    public class AccountTests
    {
        /// <summary>
        /// The accounts are serialized into the key's default (unnamed) value. The tests save that
        /// value and put it back afterwards.
        /// </summary>
        const string AccountsKey = @"Software\Welnovel\Accounts";

        [Fact]
        public void AccountsKeepPasswordsAndPermissionsInTheRegistry()
        {
            byte[] previous;
            using (var key = Registry.LocalMachine.OpenSubKey(AccountsKey))
                previous = key == null ? null : key.GetValue(null) as byte[];
            try
            {
                var accounts = Accounts.Load();
                // Cleared so that the store written below holds only the two test accounts.
                accounts.Clear();
                var operatorAccount = new Account { Name = "Tests operator", Permissions = Account.DefaultPermissions | Permissions.ApplyGLP };
                operatorAccount.SetPassword("secret");
                accounts.Add(operatorAccount);
                // Stored without SetPassword, so HasPassword must read back false.
                accounts.Add(new Account { Name = "Tests guest" });
                using (var stream = new MemoryStream())
                using (var key = Registry.LocalMachine.CreateSubKey(AccountsKey))
                {
                    accounts.SerializeToXml(stream);
                    key.SetValue(null, stream.ToArray());
                }

                var loaded = Accounts.Load();

                var loadedOperator = loaded.Single(account => account.Name == "Tests operator");
                Assert.True(loadedOperator.HasPassword);
                Assert.Equal(Account.DefaultPermissions | Permissions.ApplyGLP, loadedOperator.Permissions);
                Assert.False(loaded.Single(account => account.Name == "Tests guest").HasPassword);
            }
            finally
            {
                // If the key held no accounts before, the whole key is deleted rather than left
                // with the test's accounts.
                if (previous != null)
                    using (var key = Registry.LocalMachine.CreateSubKey(AccountsKey))
                        key.SetValue(null, previous);
                else
                    Registry.LocalMachine.DeleteSubKeyTree(AccountsKey, false);
            }
        }

        [Fact]
        public void AccountsThatCannotBeReadAreNotTakenForNoAccounts()
        {
            byte[] previous;
            using (var key = Registry.LocalMachine.OpenSubKey(AccountsKey))
                previous = key == null ? null : key.GetValue(null) as byte[];
            try
            {
                // the key holds only the auto-logout time: no accounts are stored yet
                using (var key = Registry.LocalMachine.CreateSubKey(AccountsKey))
                {
                    // "" is the default value. The false argument stops DeleteValue from throwing
                    // when the value is absent.
                    key.DeleteValue("", false);
                    key.SetValue("AutoLogoutTime", 30);
                }
                Assert.Empty(Accounts.Load());

                using (var key = Registry.LocalMachine.CreateSubKey(AccountsKey))
                    key.SetValue(null, new byte[] { 1, 2, 3 });
                // Bytes that cannot be read must throw rather than give an empty list, so a
                // damaged store is not taken for no accounts at all.
                Assert.Throws<InvalidDataException>(() => Accounts.Load());
            }
            finally
            {
                // Deleting the whole key also removes the AutoLogoutTime value this test added,
                // before the previous accounts are written back.
                Registry.LocalMachine.DeleteSubKeyTree(AccountsKey, false);
                if (previous != null)
                    using (var key = Registry.LocalMachine.CreateSubKey(AccountsKey))
                        key.SetValue(null, previous);
            }
        }

        [Fact]
        public void NothingIsJournaledWhileGlpIsNotSetUp()
        {
            // Preconditions of the test machine: with GLP not set up, AddToJournal returns false
            // and writes nothing.
            Assert.False(GLPCommon.Settings.IsGLPSetuped);
            Assert.False(GLPCommon.Settings.IsGLPActive);
            Assert.False(WelnovelJournal.AddToJournal("journal.txt", "Tests", JournalAction.Activation));
        }
    }
}
