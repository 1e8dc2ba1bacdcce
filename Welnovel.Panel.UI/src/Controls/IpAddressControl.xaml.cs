using System.Windows;

namespace Welnovel.Panel.UI.Controls
{
    /// <summary>
    /// Represent a delegate for method processed ClassChanged event.
    /// </summary>
    public delegate void ClassChangedEventHandler(object sender, IpClass newClass);

    /// <summary>
    /// IpAddressControl value
    /// </summary>
    public enum IpClass
    {
        /// <summary>
        /// IpClass ClassA
        /// </summary>
        ClassA,
        /// <summary>
        /// Ip class ClassB
        /// </summary>
        ClassB,
        /// <summary>
        /// IpClass ClassC
        /// </summary>
        ClassC,
        /// <summary>
        /// IpClass Undefined
        /// </summary>
        Undefined
    }
}
