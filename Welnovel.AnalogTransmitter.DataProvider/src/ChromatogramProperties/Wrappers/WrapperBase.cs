/*
 * Base of every tree node. It stores parent, name and owner, then calls the abstract Initialize
 * from the constructor. During Initialize, derived fields set by field initializers already exist,
 * but fields set in derived constructor bodies do not. Path and FullVisualName are rebuilt on each
 * read by joining the parent's value, a ".", and this node's path id or visual name, so renaming
 * an ancestor's id changes every descendant path.
 */
using System.ComponentModel;
using Welnovel.AnalogTransmitter.DataProvider.Helpers;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    public abstract class WrapperBase: INotifyPropertyChanged
    {
        public const string PropertySplitter = ".";

        private readonly WrapperBase _parent;
        private readonly string _name;
        private readonly object _owner;
        private bool _isSelected;

        protected abstract void Initialize(object owner);

        
        
        /// <summary>
        /// The fields are set before Initialize so that children created inside it can read this
        /// node as Parent and build their Path from it.
        /// </summary>
        protected WrapperBase(WrapperBase parent,string name,object owner)
        {
            _parent = parent;
            _name = name;
            _owner = owner;
            Initialize(owner);
        }

        protected string GetPath()
        {
            string item = GetPathId();
            // Example: a root "Chrom", a child with path id "[3]" and a property "Volume" give
            // "Chrom.[3].Volume".
            return (Parent == null ? item : Parent.Path + PropertySplitter + item);
        }

        public string FullVisualName
        {
            get
            {
                return Parent == null
                           ? VisualName
                           : Parent.FullVisualName + PropertySplitter + VisualName;
            }
        }

        public string Name { get { return _name; } }
        public WrapperBase Parent { get { return _parent; } }
        public string Path { get { return GetPath(); } }
        
        public object Owner { get { return _owner; } }

        public string VisualName { get { return GetVisualName(); } }

        protected virtual string GetVisualName()
        {
            return PropertyDictionary.GetName(Name);
        }

        protected virtual string GetPathId()
        {
            return _name;
        }

        #region IsSelected Property

        public bool IsSelected
        {
            get { return _isSelected; }
            // The change event is raised on every assignment, even when the value is unchanged.
            set
            {
                _isSelected = value;
                
                PropertyChanged.Raise(this, "IsSelected");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
