/*
 * Persists the whole account list as one XML-serialized byte blob in the default value of a
 * LocalMachine registry key. Load reads it, or gives an empty list when nothing is stored. Save
 * writes it back and reports every account's name and permissions through AccountManager's
 * AccountChanged. The private constructor leaves Load as the public way to get an instance.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Welnovel.Account.Helpers;

namespace Welnovel.Account
{
    public sealed class Accounts : ObservableCollection<Account>
    {
        internal const string RegKey = @"Software\Welnovel\Accounts";
        /// <summary>
        /// A null value name selects the key's default value.
        /// </summary>
        const string RegVal = null;

        public static Accounts Load()
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(RegKey))
                {
                    // A missing key or value gives an empty list, so until the first save
                    // CheckPermissions allows everything.
                    if (key != null && key.GetValue(RegVal) != null)
                    {
                        var bytes = (byte[])key.GetValue(RegVal);
                        using (var stream = new MemoryStream(bytes))
                        {
                            return stream.DeserializeFromXml<Accounts>();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Corrupt data becomes an InvalidDataException wrapping the cause rather than an
                // empty list, so a bad read cannot silently drop every account.
                throw new InvalidDataException("Stored accounts could not be read.", ex);
            }
            return new Accounts();
        }

        public void Save()
        {
            // Not caught here, so the caller must handle missing write access to LocalMachine.
            using (var key = Registry.LocalMachine.CreateSubKey(RegKey))
            {
                if (key != null)
                {
                    using (var stream = new MemoryStream())
                    {
                        this.SerializeToXml(stream);
                        key.SetValue(RegVal, stream.ToArray());
                    }
                }
            }
            {
                // Builds one "Name: Flag, Flag" entry per account. The verbatim string appends the
                // two characters backslash and n between entries, not a line break.
                var permissionsConverter = TypeDescriptor.GetConverter(typeof(Permissions));
                var permissionsFlags = Enum.GetValues(typeof(Permissions));
                var changesText = new StringBuilder(1024);
                foreach (var account in Items)
                {
                    if (changesText.Length > 0) changesText.Append(@"\n");
                    changesText.Append(account.Name).Append(@": ");
                    changesText.Append(string.Join(", ", permissionsFlags
                        .Cast<Permissions>().Where(flag => account.Permissions.HasFlag(flag))
                        .Select(flag => permissionsConverter.ConvertToString(flag))));
                }
                // Reported only after the registry write. This creates the AccountManager
                // singleton if it does not exist yet.
                AccountManager.Instance.RaiseAccountChanged(AccountActivity.Saved, changesText.ToString());
            }
        }

        Accounts()
        {
        }
    }
}
