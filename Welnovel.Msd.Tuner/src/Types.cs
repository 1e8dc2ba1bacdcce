/*
 * Enums shared by the tuner. Features is a combinable bit set. The others get their displayed text
 * from resources through ResourceEnumConverter, keyed by type and member name, such as
 * 'IonizationType_Chemical'.
 */
namespace Welnovel.Msd.Tuner
{
    using System;
    using System.ComponentModel;
    using Helpers;

    [Flags]
    public enum Features
    {
        Expert = 0x0001,
        Config = 0x0002,
        Debug = 0x8000
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    enum Polarity
    {
        Positive,
        Negative
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    enum LetterAb
    {
        None,
        A,
        B
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    public enum Number12
    {
        One,
        Two
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    enum ProcessingType
    {
        Profile,
        Electrometer
    }

    [TypeConverter(typeof(ResourceEnumConverter))]
    enum IonizationType
    {
        Electron,
        Chemical
    }
}
