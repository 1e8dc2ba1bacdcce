/*
 * Describes one extension by id, group, name and icon, all still writable after construction, plus
 * a visibility flag that starts true and reports each change.
 */
using System.ComponentModel;

namespace Welnovel.Analytic31.CommonClasses
{
    public class ExtensionInfo : BasePropertyChanged
    {
        private bool _isVisible = true;
        public ExtensionInfo(string id, string group, string name, string icon)
        {
            Id = id;
            Group = group;
            Name = name;
            Icon = icon;
        }
        /// <summary>
        /// Browsable(false) hides these four properties from property grids; IsVisible has no such
        /// attribute and stays shown there.
        /// </summary>
        [Browsable(false)]
        public string Id { get; set; }

        [Browsable(false)]
        public string Name { get; set; }

        /// <summary>
        /// Группа
        /// </summary>
        [Browsable(false)]
        public string Group { get; set; }

        /// <summary>
        /// Иконка
        /// </summary>
        [Browsable(false)]
        public string Icon { get; set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // The notification is raised on every set, even when the value did not change.
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }
    }
}
