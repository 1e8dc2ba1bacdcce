using System;

namespace Welnovel.Periphery.TDS2
{
    /// <summary>
    /// The two values are fixed. Version = 0 is the default when no type is set.
    /// </summary>
    public enum FirmwareParamType
    {
        Version = 0,        //Перезагрузка версии
        Serial = 1          //Перезагрузка серийного номера
    }
}
