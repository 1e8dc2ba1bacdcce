/*
 * Runs checks and code generation over ASParofazCommandBuilder.AllCommands: it detects duplicated
 * opcode bytes and builds switch-statement text that dispatches on each opcode.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Text;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    [Localizable(false)]
    public static class ASParofazTester
    {
        /// <summary>
        /// Compares every pair and returns the first byte that occurs more than once, or 0 when all
        /// differ, so a duplicated 0 also yields 0.
        /// </summary>
        public static byte CheckUniqCommands(byte[] allCommands)
        {
            return allCommands.Where((t1, i) => allCommands.Where((t, j) => i != j).Any(t => t1 == t)).FirstOrDefault();
        }

        public static void Test()
        {
            byte wrongCommand = CheckUniqCommands(ASParofazCommandBuilder.AllCommands);
            if (wrongCommand != 0)
                System.Windows.MessageBox.Show(string.Format("Команды не уникальны {0}", wrongCommand.ToHex()));
        }

        public static string BuildMainCycleParser()
        {
            var commands = ASParofazCommandBuilder.AllCommands;
            var sb = new StringBuilder();
            sb.AppendLine("switch(Prog[PC])");
            sb.AppendLine("{");
            foreach (var command in commands)
            {
                // Each case gets the opcode in hex, a comment with its mnemonic and description,
                // and the builder's code text for that command.
                sb.AppendLine("case " + command.ToHex() + "://" + ASParofazCommandBuilder.CommandTo(command, CommandToStringType.Mnemonic, null) + " " + ASParofazCommandBuilder.CommandTo(command, CommandToStringType.Comment, null));
                sb.AppendLine("{");
                sb.Append(ASParofazCommandBuilder.CommandTo(command, CommandToStringType.Code, null) as String);
                sb.AppendLine("break;");
                sb.AppendLine("}");
            }
            sb.AppendLine("}");
            return sb.ToString();
        }
    }
}
