/*
 * Wraps an object as a tree node whose children are its properties. The properties are found
 * through TypeDescriptor, filtered by PropertyFilter.Allow, and built by WrapperFactory. Each
 * child is keyed by its full path. Owners that are id items or plugin metadata show and address
 * themselves by id instead of by name.
 */
using System.Linq;
using System.ComponentModel;

namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    public class ClassWrapper : WrapperBase
    {
        /// <summary>
        /// Field initializers run before the base constructor, so this dictionary already exists
        /// when WrapperBase's constructor calls Initialize.
        /// </summary>
        private readonly PropertiesDictionary _properties = new PropertiesDictionary("Properties");

        public ClassWrapper(WrapperBase parent,string name, object owner)
            : base(parent,name, owner)
        {
        }

        protected override void Initialize(object owner)
        {
            var provider = TypeDescriptor.GetProvider(owner);
            var descriptor = provider.GetTypeDescriptor(owner);
            if(descriptor == null)return;
            
            var properties = descriptor.GetProperties();
            foreach (var property in properties.Cast<PropertyDescriptor>().Where(property=>PropertyFilter.Allow(property,owner)))
            {
                // A non-null descriptor always yields a wrapper. Its Path uses this node's path,
                // which is ready because WrapperBase assigns parent and name before calling
                // Initialize.
                var wrapper = WrapperFactory.CreateWrapper(this, property);
                var wp = wrapper as PropertyWrapper;
                // Read-only status comes from the property name. It is set after construction, so
                // it is still false while the child's own Initialize runs.
                if (wp != null) wp.IsReadOnly = PropertyFilter.IsReadOnly(property);
                // Dictionary.Add throws if two children produce the same path.
                _properties.Add(wrapper.Path,wrapper);
            }
        }

        public PropertiesDictionary Properties
        {
            get { return _properties; }
        }
        protected override string GetVisualName()
        {
            var idItem = Owner as Welnovel.Chromatogram.Model.IIdItem;
            // Example: a node named "Peak" whose owner has Id 3 shows "Peak [3]". The name part
            // comes from the resource lookup in the base class.
            if (idItem != null) return base.GetVisualName() + string.Format(" [{0}]", idItem.Id);
            var metadata = Owner as Welnovel.Chromatogram.Model.IPluginMetadata;
            if(metadata != null) return base.GetVisualName() +string.Format(" [{0}]",metadata.Id);
            return base.GetVisualName();
        }

        protected override string GetPathId()
        {
            var idItem = Owner as Welnovel.Chromatogram.Model.IIdItem;
            // The id replaces the name in the path. Under "Chrom" the node becomes "Chrom.[3]",
            // and its children become "Chrom.[3].Volume" and so on.
            if (idItem != null) return string.Format("[{0}]", (idItem).Id);
            var metadata = Owner as Welnovel.Chromatogram.Model.IPluginMetadata;
            if (metadata != null) return string.Format("[{0}]", metadata.Id);
            return base.GetPathId();
        }

    }
}
