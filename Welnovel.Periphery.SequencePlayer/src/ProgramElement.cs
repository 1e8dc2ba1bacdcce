/*
 * One device command. Command selects the action, and Options packs its arguments, which the Get
 * accessors read back. Stage tags the program stage, OriginalOptions keeps the vial set a cycle
 * move was chosen from, and Alt holds per-error fallback sequences that FinishProgram attaches.
 */
using System.Collections.Generic;

// ReSharper disable CheckNamespace
namespace Welnovel.Periphery.SequencePlayer
// ReSharper restore CheckNamespace
{
    public class ProgramElement : SeqObject
    {
        public ProgramElement(ASCommands command, long options)
        {
            Command = command;
            Options = options;
        }

        /// <summary>
        /// Copies Command, Options, Stage and OriginalOptions only, so Alt and AuxData start empty
        /// on the copy.
        /// </summary>
        internal ProgramElement(ProgramElement pg)
        {
            Command = pg.Command;
            Options = pg.Options;
            Stage = pg.Stage;
            OriginalOptions = pg.OriginalOptions;
        }


        public ASCommands Command { get; set; }
        public int Stage { get; set; }
        public long Options { get; set; }
        public long OriginalOptions { get; set; }

        private Dictionary<SeqenceErrors, ProgramElement[]> _alt;

        /// <summary>
        /// Created on first read, so reading Alt alone makes AltToString show the marker.
        /// GetAltVariants checks the field instead and returns null without creating it.
        /// </summary>
        public Dictionary<SeqenceErrors, ProgramElement[]> Alt
        {
            get { return _alt ?? (_alt = new Dictionary<SeqenceErrors, ProgramElement[]>()); }
        }

        public object AuxData { get; set; }

        public ProgramElement[] GetAltVariants(SeqenceErrors error)
        {
            ProgramElement[] variants;
            return _alt == null ? null : (_alt.TryGetValue(error, out variants) ? variants : null);
        }

        /// <summary>
        /// The position sits above bit 16, and the arithmetic shift keeps its sign. Options (1200
        /// &lt;&lt; 16) | 5 = 78643205 gives 1200, and (-1 &lt;&lt; 16) | 5 = -65531 gives -1,
        /// while GetSpeed still gives 5.
        /// </summary>
        public int GetPosition()
        {
            return (int)(Options >> 16);
        }

        public ushort GetSpeed()
        {
            return (ushort)Options;
        }

        /// <summary>
        /// Low 32 bits; a cassette move stores the vial number alone, with no speed field.
        /// </summary>
        public int GetCassetePosition()
        {
            return (int)Options;
        }

        public byte GetValve()
        {
            return (byte)Options;
        }

        private string AltToString()
        {
            return _alt == null ? string.Empty : "*";
        }

        public override string ToString()
        {
            switch (Command)
            {
                case ASCommands.MoveCarret:
                    return string.Format("{3}Каретка {0} ({1}) {2}",
                        GetPosition(),
                        GetSpeed(),
                        Stage,
                        AltToString());
                case ASCommands.MovePiston:
                    return string.Format("{3}Поршень {0} ({1}) {2}",
                        GetPosition(),
                        GetSpeed(),
                        Stage,
                        AltToString());
                case ASCommands.MoveCassete:
                    return string.Format("{2}Касета  {0} {1}",
                        GetCassetePosition(), Stage, AltToString());
                case ASCommands.Valve:
                    return string.Format("{2}Клапан  {0} {1}",
                        GetValve(), Stage, AltToString());
                case ASCommands.Wait:
                    return string.Format("{2}Ожидание {0} {1}",
                        Options, Stage, AltToString());
                default:
                    return Command.ToString();
            }
        }
   }
}
