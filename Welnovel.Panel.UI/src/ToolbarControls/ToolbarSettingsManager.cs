using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welnovel.Panel.UI.ToolbarControls
{
    /// <summary>
    /// Names (IToolbarControl.ControlName) of the controls on the left and upper toolbars, kept in
    /// the settings as one line each.
    /// </summary>
    public class ToolbarSettingsManager
    {
        private const char Separator = ';';

        public ObservableCollection<string> LeftBar { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> UpBar { get; } = new ObservableCollection<string>();

        public string Serialize(ObservableCollection<string> bar)
        {
            return string.Join(Separator.ToString(), bar);
        }

        public void Deserialize(string value, ObservableCollection<string> bar)
        {
            bar.Clear();
            foreach (var name in (value ?? string.Empty).Split(Separator).Where(n => n.Length > 0))
            {
                bar.Add(name);
            }
        }

        /// <summary>
        /// New instances of the controls that the bar's line names, in its order. While neither
        /// bar names any control, the left bar gets those visible by default, by Index.
        /// </summary>
        public IToolbarControl[] Arrange(IEnumerable<IToolbarControl> controls, ObservableCollection<string> bar)
        {
            var all = controls.ToArray();
            if (LeftBar.Count == 0 && UpBar.Count == 0)
            {
                foreach (var control in all.Where(c => c.DefaultVisibility).OrderBy(c => c.Index))
                {
                    LeftBar.Add(control.ControlName);
                }
            }
            return bar.Select(name => all.FirstOrDefault(c => c.ControlName == name)).Where(c => c != null).Select(c => c.GetControl()).ToArray();
        }
    }
}
