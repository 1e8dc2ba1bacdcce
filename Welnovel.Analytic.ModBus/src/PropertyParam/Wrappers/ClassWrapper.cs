/*
 * Wraps an object as a node whose children are its filtered properties. Initialize runs from the
 * base constructor, asks PropertyFilter which properties to keep, has WrapperFactory build a
 * wrapper for each, and stores them under their full Path. Objects with an Id use "[Id]" as their
 * path segment.
 */
using System.ComponentModel;
using System.Linq;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
  public class ClassWrapper : WrapperBase
  {
    /// <summary>
    /// Field initializers run before the base constructor calls Initialize, so this dictionary
    /// already exists when it is filled.
    /// </summary>
    private readonly PropertiesDictionary _properties = new PropertiesDictionary("Properties");

    public ClassWrapper(WrapperBase parent, string name, object owner) : base(parent, name, owner)
    {
    }

    protected override void Initialize(object owner)
    {
      var description = TypeDescriptor.GetProvider(owner).GetTypeDescriptor(owner);
      if (description == null)
      {
        return;
      }

      var items = description.GetProperties()
                             .Cast<PropertyDescriptor>()
                             .Where(property => PropertyFilter.Allow(property, owner));
      foreach (var item in items)
      {
        var wrapper = WrapperFactory.CreateWrapper(this, item);
        var propertyWrapper = wrapper as PropertyWrapper;
        if (propertyWrapper != null)
        {
          // Only leaf wrappers carry the read-only flag; nested class and collection wrappers are
          // stored as they are.
          propertyWrapper.IsReadOnly = PropertyFilter.IsReadOnly(item);
        }

        // Dictionary.Add throws if two children produce the same Path.
        _properties.Add(wrapper.Path, wrapper);
      }
    }

    public PropertiesDictionary Properties
    {
      get { return _properties; }
    }

    /// <summary>
    /// Example: an owner with Id 7 shows as its localized name followed by " [7]".
    /// </summary>
    protected override string GetVisualName()
    {
      var entity = Owner as IIdItem;
      if (entity != null)
        return base.GetVisualName() + string.Format(" [{0}]", entity.Id);
      var pluginMetadata = Owner as IPluginMetadata;
      if (pluginMetadata != null)
      {
        return base.GetVisualName() + string.Format(" [{0}]", pluginMetadata.Id);
      }

      return base.GetVisualName();
    }

    /// <summary>
    /// Objects with an Id use "[Id]" instead of their name as the path segment, so the segment does
    /// not depend on the property name.
    /// </summary>
    protected override string GetPathId()
    {
      var entity = Owner as IIdItem;
      if (entity != null)
        return string.Format("[{0}]", entity.Id);
      var pluginMetadata = Owner as IPluginMetadata;
      if (pluginMetadata != null)
      {
        return string.Format("[{0}]", pluginMetadata.Id);
      }
      return base.GetPathId();
    }
  }
}
