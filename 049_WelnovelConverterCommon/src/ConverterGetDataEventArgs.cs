using System;
using Welnovel.Converter.Common.ConverterObjects.Agents;

namespace Welnovel.Converter.Common
{
    /// <summary>
    /// Handler signature for data requests carried in GetDataEventArgs.
    /// </summary>
    public delegate void GetDataEventHandler(object sender, GetDataEventArgs eventArgs);
}
