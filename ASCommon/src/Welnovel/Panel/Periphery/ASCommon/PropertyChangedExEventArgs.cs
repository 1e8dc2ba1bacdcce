using PropertyChangedExEventArgs = Welnovel.Panel.Periphery.Common.PropertyChangedEventArgsEx;

namespace Welnovel.Panel.Periphery.ASCommon {
    /// <summary>
    /// Делегат обработкчика события изменения свойств c девиантным классом аргументов.
    /// </summary>
    public delegate void PropertyChangedExEventHandler(object sender, PropertyChangedExEventArgs e);
}
