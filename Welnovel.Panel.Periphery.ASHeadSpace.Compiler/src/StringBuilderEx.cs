/*
 * Gathers text in one StringBuilder, where each line append either ends with a semicolon or not,
 * and ToString returns all text added so far.
 */
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Welnovel.Panel.Periphery.ASHeadSpace {
  /// <summary>
  /// 用于表示字符串连接操作的类型。
  /// </summary>
  [Localizable(false)]
  public class StringBuilderEx {
    private readonly StringBuilder _sb = new StringBuilder();

    public void Append(string value) {
      _sb.Append(value);
    }

    public void AppendLine(string value) {
      // For "x" this adds "x;" plus a newline, and a null value adds only ";".
      _sb.AppendLine(value + ";");
    }

    public void AppendLineNoEnd(string value) {
      _sb.AppendLine(value);
    }

    public override string ToString() {
      return _sb.ToString();
    }
  }
}
