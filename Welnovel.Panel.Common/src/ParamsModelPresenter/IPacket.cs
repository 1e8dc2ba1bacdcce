using System;
using System.ComponentModel;

namespace Welnovel.Panel.Common.ParamsModelPresenter
{
    /// <summary>
    /// Пакет данных: Id is the identifier written in the header, MaxLength the size of its body.
    /// </summary>
    public interface IPacket<T> : INotifyPropertyChanged, IBinarySerializable
    {
        T Id { get; }
        byte MaxLength { get; }
        event EventHandler Updated;
    }

    /// <summary>
    /// Пакет, с переменным количеством данных; the length comes from the header.
    /// </summary>
    public interface IVariableLengthPacket
    {
        int Length { get; set; }
    }

    /// <summary>
    /// Описывает пакет, который может быть проигнорирован при разборе.
    /// </summary>
    public interface IIgnorablePacket<T> : IPacket<T>
    {
        bool Ignore { get; set; }
    }

    /// <summary>
    /// Пакет, который выбирает среди пакетов с тем же Id по дополнительному идентификатору в данных.
    /// </summary>
    public interface IExtraIdPacket<T> : IPacket<T>
    {
        IPacket<T> SelectPacket(System.Collections.Generic.IEnumerable<IPacket<T>> source, Wrapper wrapper);
        bool IsEqualsWith(IPacket<T> packet);
    }

    /// <summary>
    /// Which types are written with their bytes reversed (big-endian on the wire).
    /// </summary>
    [Flags]
    public enum ReverseFlag
    {
        None = 0,
        UInt16 = 1,
        Int16 = 2,
        UInt32 = 4,
        Int32 = 8,
        Single = 16,
        Double = 32,
        All = UInt16 | Int16 | UInt32 | Int32 | Single | Double
    }
}
