/*
 * Pairs a byte array with a text name; the constructor stores both references as given, with no
 * checks.
 */
using System;

namespace Welnovel.VirtualChromatograph.Welnovel.LiquidAutoSampler.LASDataManager2
{
    public class CommandStructure
    {
        public byte[] Command { get; set; }

        public String Name { get; set; }

        public CommandStructure(byte[] command,String name)
        {
            this.Command = command;
            this.Name = name;
        }

    }
}
