/*
 * Parameter contracts: an id with an untyped value, then one with a size placed at a position in a
 * byte array via Init, then a typed variant exposing Value.
 */
namespace Welnovel.PeripheryPlugin.Common
{
    public interface IParameter
    {
        int Id { get; }

        object ObjectValue { get; set; }
    }

    public interface ICadrParameter : IParameter
    {
        int Size { get; }

        int Position { get; set; }

        void Init(int position, byte[] ar);
    }

    public interface ICadrParameter<T> : ICadrParameter, IParameter
    {
        T Value { get; set; }
    }
}
