/*
 * Wraps a StringBuilder so that lines added with AppendLine end with ';', while AppendLineNoEnd
 * and Append add text without it.
 */
using System.ComponentModel;
using System.Text;

namespace Welnovel.Periphery.Compilers
{
  [Localizable(false)]
  public class StringBuilderEx
  {
    private readonly StringBuilder _sb = new StringBuilder();

    public void Append(string value)
    {
      _sb.Append(value);
    }

    public void AppendLine(string value)
    {
      _sb.AppendLine(value + ";");
    }

    public void AppendLineNoEnd(string value)
    {
      _sb.AppendLine(value);
    }

    public override string ToString()
    {
      return _sb.ToString();
    }
  }
}
