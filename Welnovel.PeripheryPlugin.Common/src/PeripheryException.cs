/*
 * An exception for periphery method errors that writes itself to the static log when constructed,
 * even if never thrown.
 */
using System;
using Welnovel.Analytic31.CommonClasses;

namespace Welnovel.PeripheryPlugin.Common
{
    public class PeripheryException : Exception
    {
        public PeripheryException(string text) : base(text)
        {
            StaticLog.Log(this, false);
        }

        public string[] Parameters { get; set; } = new string[0];
    }
}
