/*
 * Runs self-checks and code generation over CommandBuilder.AllCommands. Test throws when any
 * command byte occurs twice. BuildMainCycleParser writes source text for a switch on Prog[PC],
 * with one case per command headed by its hex value, mnemonic and comment.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Welnovel.Periphery.Compilers
{
  [Localizable(false)]
  public static class CommandBuilderTester
  {
    public static byte CheckUniqCommands(byte[] allCommands)
    {
      // Compares every pair of positions, so the cost is quadratic. It returns the first byte that
      // also appears at another index, or 0 (the FirstOrDefault default) when all are distinct.
      return allCommands.Where((t1, i) => allCommands.Where((t, j) => i != j).Any(t => t1 == t)).FirstOrDefault();
    }

    public static void Test()
    {
      var result = CheckUniqCommands(CommandBuilder.AllCommands);
      if (result != 0)
      {
        throw new Exception(string.Format("Команды не уникальны {0}", result.ToHex()));
      }
    }

    public static string BuildMainCycleParser()
    {
      var allCommands = CommandBuilder.AllCommands;
      var code = new StringBuilder();

      code.AppendLine("switch(Prog[PC])").
           AppendLine("{");
      foreach (var item in allCommands)
      {
        code.AppendLine("case " + item.ToHex() + "://" + CommandBuilder.CommandTo(item, CommandToStringType.Mnemonic) + " " + CommandBuilder.CommandTo(item, CommandToStringType.Comment)).
             AppendLine("{");

        // The as cast gives null for a non-string result, and appending null adds nothing, so such
        // a case gets an empty body.
        code.Append(CommandBuilder.CommandTo(item, CommandToStringType.Code) as string);

        code.
             AppendLine("break;").
             AppendLine("}");
      }
      code.AppendLine("}");

      return code.ToString();
    }
  }
}
