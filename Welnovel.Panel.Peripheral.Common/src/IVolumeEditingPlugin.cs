namespace Welnovel.Panel.Peripheral.Common
{
    /// <summary>
    /// Плагин, для устройства которого объём пробы редактируется в строке планировщика.
    /// </summary>
    public interface IVolumeEditingPlugin
    {
    }
}
