using System;
using System.Collections.Generic;
using Welnovel.Panel.Common;

namespace Welnovel.Panel.Profile
{
    /// <summary>
    /// Версии устройств
    /// </summary>
    [Serializable]
    public class UnitVersions : List<UnitVersion>
    {
    }
}
