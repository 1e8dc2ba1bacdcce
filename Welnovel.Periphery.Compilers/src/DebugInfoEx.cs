/*
 * Extends the address map with a list of vial numbers. The list is saved as a single line made of
 * '#Vials=' followed by the numbers joined by '|'. On load, ProcessLine consumes that line before
 * the base parser sees it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.Periphery.Compilers
{
  public class DebugInfoEx : DebugInfo
  {
    private const string VialsTag = @"#Vials=";

    public List<int> Vials { get; private set; }

    protected override bool ProcessLine(string line)
    {
      if (!line.StartsWith(VialsTag))
        return false;

      // Each tagged line replaces the whole list. Items that are not integers are dropped, so
      // '#Vials=1|x|3' yields 1 and 3.
      var arr = line.Substring(VialsTag.Length, line.Length - VialsTag.Length);
      Vials.Clear();
      foreach (var item in arr.Split('|'))
      {
        int temp;
        if (int.TryParse(item, out temp))
          Vials.Add(temp);
      }
      return true;
    }

    [Localizable(false)]
    private string VialToString()
    {
      var rez = new StringBuilder();
      rez.Append(VialsTag);

      foreach (var item in Vials)
        rez.Append(String.Format("{0}|", item));

      // Removes the trailing '|'. With no vials the result is empty rather than the bare tag.
      return Vials.Any() ? rez.ToString(0, rez.Length - 1) : String.Empty;
    }

    protected override void SaveToFile(StreamWriter writer)
    {
      var vials = VialToString();
      if (Vials.Any())
        writer.WriteLine(vials);
    }

    public DebugInfoEx()
    {
      Vials = new List<int>();
    }

    public override void SaveTo(StringBuilder sb)
    {
      base.SaveTo(sb);
      // Appends a line even when the list is empty; LoadFrom later ignores that blank line because
      // it does not split into two parts.
      sb.AppendLine(VialToString());
    }
  }
}
