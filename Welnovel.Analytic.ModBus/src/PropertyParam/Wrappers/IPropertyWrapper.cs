/*
 * Holds a settable value together with a name and text for displaying it.
 */
namespace Welnovel.Analytic.ModBus.ModBusParams.PropertyParam.Wrappers
{
    public interface IPropertyWrapper
    {
        string VisualName { get; }
        string VisualValue { get; }
        /// <summary>
        /// 参数元对象
        /// </summary>
        object Value { get; set; }        
    }
}
