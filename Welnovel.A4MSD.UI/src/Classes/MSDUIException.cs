/*
 * Exception type for UI errors that carries only a message.
 */
using System;

namespace Welnovel.A4MSD.UI.Classes
{
    public class MSDUIException : Exception
    {
        public MSDUIException(string message) : base(message)
        {
        }
    }
}
