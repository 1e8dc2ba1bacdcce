/*
 * Leaf wrapper for one element of a plain-value sequence: Initialize casts the element to T and
 * keeps it with its ToString text, and setting Value afterwards does not touch the sequence.
 */
namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
  public class EnumerableItemWrapper<T> : WrapperBase, IPropertyWrapper
  {
    public EnumerableItemWrapper(WrapperBase parent, string name, object owner) : base(parent, name, owner)
    {
    }

    public object Value { get; set; }

    public string VisualValue { get; set; }

    protected override void Initialize(object owner)
    {
      Value = (T)owner;
      VisualValue = owner.ToString();
    }
  }
}
