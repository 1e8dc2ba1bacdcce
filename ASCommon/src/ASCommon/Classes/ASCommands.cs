using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Welnovel.Panel.Common.Helpers;

namespace ASCommon.Classes {
    /// <summary>
    /// Колекция команд.
    /// </summary>
    public class ASCommands : ObservableCollection<IPluginCommandEx> {
        /// <summary>
        /// Команды с админскими правами.
        /// </summary>
        private readonly System.Collections.Generic.IEnumerable<IPluginCommandEx> _adminCommands;

        /// <summary>
        /// Конструктор колекции команд по умолчанию.
        /// </summary>
        /// <param name="args">Команды.</param>
        public ASCommands(params object[] args) {
            // Cast throws InvalidCastException on enumeration if any argument does not implement
            // IPluginCommandEx. The query is deferred and runs again on each enumeration.
            var allCommands = args.Cast<IPluginCommandEx>();
            // This stays a lazy query over args, so AdminCommand is read anew every time
            // CheckForAdmin runs, not once at construction.
            _adminCommands = allCommands.Where(a => a.AdminCommand);
            var standartCommands = allCommands.Where(a => !a.AdminCommand);

            foreach (var comand in standartCommands) {
                Add(comand);
            }

            // Admin commands get icons here too, even though they are not added yet, so they are
            // ready when god mode turns on.
            foreach (var a in allCommands) {
                if (a.Icon != null)
                    continue;

                a.CreateIcon();
            }

            // Removing first stops the same handler from being subscribed twice. The singleton
            // holds a reference to this collection from then on.
            GlobalFlagsManager.Instance.PropertyChanged -= InstancePropertyChanged;
            GlobalFlagsManager.Instance.PropertyChanged += InstancePropertyChanged;

            CheckForAdmin();
        }
        
        /// <summary>
        /// Handles the PropertyChanged event of the Instance control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void InstancePropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Any property change on the flags manager triggers a recheck, not only GodMode.
            CheckForAdmin();
        }

        /// <summary>
        /// Сложить команды привилегированных пользователей.
        /// </summary>
        private void CheckForAdmin() {
            if (GlobalFlagsManager.Instance.GodMode) {
                foreach (var a in _adminCommands) {
                    // The Contains check keeps admin commands from being duplicated on repeated
                    // notifications. Remove on an absent item is harmless.
                    if (!Contains(a))
                        Add(a);
                }
            } else {
                foreach (var a in _adminCommands) {
                    Remove(a);
                }
            }
        }
    }
}
