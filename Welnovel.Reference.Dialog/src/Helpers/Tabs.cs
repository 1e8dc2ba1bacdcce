/*
 * Tab models that tell bindings when they change. The table tab also renames its table in the
 * owning ReferencePackage when its name changes.
 */
using System.ComponentModel;
using Welnovel.Reference.Helpers;

namespace Welnovel.Reference.Dialog.Helpers
{
    abstract class TabData : INotifyPropertyChanged
    {
        private object _data;

        public virtual string Name { get; set; }

        public object Data 
        {
            get { return _data; }
            set 
            { 
                _data = value; 
                PropertyChanged.Raise(this, "Data"); 
            } 
        }

        public ReferencePackage Package { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged.Raise(this, propertyName);
        }
    }

    class ComponentsTabData : TabData
    {
        public ComponentsTabData() { }
    }

    class ExTableTabData : TabData
    {
        private string _name;
        
        public override string Name
        {
            get { return _name; }
            set 
            {
                var oldName = _name;
                _name = value;

                // A first name, or one set over an empty name, is only stored. Changing "T1" to
                // "T2" calls RenameTable("T1", "T2"), and by then the field already holds "T2".
                if (Package != null && !string.IsNullOrEmpty(oldName) && oldName != value)
                    Package.RenameTable(oldName, value);

                // Raised even when the new name equals the old one.
                OnPropertyChanged("Name");
            }
        }
    }
}
