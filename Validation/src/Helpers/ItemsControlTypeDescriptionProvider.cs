/*
 * Replaces the ItemsSource property that the type descriptor reports for ItemsControl instances
 * with a copy marked DesignerSerializationVisibility.Visible and carrying an empty-string
 * DefaultValue. Register must run before any component-model consumer asks for ItemsControl
 * properties. The provider then returns the wrapping descriptor for each non-null instance.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
namespace Validation.Helpers {
 public class ItemsControlTypeDescriptionProvider : TypeDescriptionProvider
 {
    /// <summary>
    /// Captured once, when the class is first used. Every registered instance therefore wraps the
    /// original provider, and a repeated Register call does not wrap an earlier custom one.
    /// </summary>
    private static readonly TypeDescriptionProvider defaultTypeProvider = TypeDescriptor.GetProvider(typeof(ItemsControl));
    public ItemsControlTypeDescriptionProvider() : base(defaultTypeProvider) { }
    public static void Register(){
        TypeDescriptor.AddProvider(new ItemsControlTypeDescriptionProvider(),typeof(ItemsControl));
    }

	  public override ICustomTypeDescriptor GetTypeDescriptor(System.Type objectType, object instance)
	  {
		ICustomTypeDescriptor parentDescriptor = base.GetTypeDescriptor(objectType, instance);
		// Type-level requests, where no instance is given, keep the unmodified descriptor.
		if (instance == null)
		{
		  return parentDescriptor;
		}

		return new ItemsControlCustomTypeDescriptor(parentDescriptor);
	  }
	}

	internal class ItemsControlCustomTypeDescriptor : CustomTypeDescriptor
	{
	  public ItemsControlCustomTypeDescriptor(ICustomTypeDescriptor parent) : base(parent)
	  {
	  }

	  public override PropertyDescriptorCollection GetProperties()
	  {
		// The collection returned by the base is read-only, so its descriptors are copied into a
		// new, writable collection before ConvertPropertys adds and removes entries.
		PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(base.GetProperties().Cast<PropertyDescriptor>().ToArray());
		return this.ConvertPropertys(pdc);
	  }

	  public override PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
	  {
		PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(base.GetProperties(attributes).Cast<PropertyDescriptor>().ToArray());
		return this.ConvertPropertys(pdc);
	  }

	  private PropertyDescriptorCollection ConvertPropertys(PropertyDescriptorCollection pdc)
	  {
		PropertyDescriptor currentProperty = pdc.Find("ItemsSource", false);

		if (currentProperty != null )
		{
		 // The new descriptor keeps the original's name and behaviour and adds the two attributes.
		 // It is added before the original is removed, and a control without ItemsSource is
		 // returned unchanged.
		 PropertyDescriptor newProperty = TypeDescriptor.CreateProperty(typeof(ItemsControl), currentProperty,
																					 new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
														   new DefaultValueAttribute(""));
		  pdc.Add(newProperty);
		  pdc.Remove(currentProperty);
		}

		return pdc;
	  }
	}
  }
