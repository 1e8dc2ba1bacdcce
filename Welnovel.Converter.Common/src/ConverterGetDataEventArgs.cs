/*
 * Handler signature that passes a GetDataEventArgs to each subscriber.
 */
using System;

namespace Welnovel.Converter.Common
{
    public delegate void GetDataEventHandler(object sender, GetDataEventArgs eventArgs);
}
