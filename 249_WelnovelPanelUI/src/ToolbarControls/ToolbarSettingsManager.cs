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
    }
}
