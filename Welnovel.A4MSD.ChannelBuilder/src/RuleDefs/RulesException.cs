/*
 * Exception type that carries only a message text.
 */
using System;

namespace Welnovel.A4MSD.ChannelBuilder.RuleDefs
{
    public class RulesException : Exception
    {
        public RulesException(string text) : base(text)
        {
        }
    }
}
