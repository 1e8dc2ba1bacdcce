/*
 * Leaf node for one element of a sequence. The base constructor's Initialize call stores the
 * element, cast to T, and its ToString text.
 */
namespace Welnovel.AnalogTransmitter.DataProvider.ChromatogramProperties.Wrappers
{
    public class EnumerableItemWrapper<T>:WrapperBase, IPropertyWrapper
    {
        public EnumerableItemWrapper(WrapperBase parent, string name, object owner):base(parent,name,owner)
        {
            
        }

        public object Value { get; set; }

        public string VisualValue { get; set; }
        protected override void Initialize(object owner)
        {
            // Unboxing to T throws InvalidCastException when the element is not exactly T.
            Value = (T) owner;
            VisualValue = owner.ToString();
        }
    }
}
