/*
 * A settings tree node that carries a display Name, a list of storage elements and an optional
 * edit control. Add appends every element of the given sequence, keeping duplicates and ignoring a
 * null sequence. SetEditControl replaces the stored control, which stays null until it is called.
 */
using System.Collections.Generic;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.UserControls.SpecialControls.SettingsWindowControls {
    public class SettingsNodeView : BaseTreeNode<SettingsNodeView> {
        public SettingsNodeView(string id) : base(id) {
            Elements = new List<IUniversalStorageElement>();
        }

        string _name;
        
        public string Name {
            get { return _name; }
            set {
                // Unlike IsSelected in the base class, this raises the notification even when the
                // value has not changed.
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public List<IUniversalStorageElement> Elements { get; private set; }
        
        public object EditControl { get; private set; }

        public void Add(IEnumerable<IUniversalStorageElement> elements) {
            if (elements == null) return;
            foreach (var element in elements) {
                Elements.Add(element);
            }
        }

        public void SetEditControl(object editControl) {
            EditControl = editControl;
        }
    }
}
