/*
 * Keeps a map from 16-bit code addresses to label names and stores it as text lines of the form
 * address|name, either through a StringBuilder and a string or through an ASCII file. Derived
 * classes have two hooks. SaveToFile(StreamWriter) writes extra lines before the entries, but only
 * on the file path. ProcessLine can claim a line on either load path, so that line is not parsed
 * as an entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;

namespace Welnovel.Periphery.Compilers
{
  public class DebugInfo
  {
    public const string Main = @"Main";

    /// <summary>
    /// Словарь для хранения дебаговых адресов
    /// </summary>
    private Dictionary<ushort, string> AddrDic { get; set; }

    public DebugInfo()
    {
      AddrDic = new Dictionary<ushort, string>();
    }

    [Localizable(false)]
    public string this[ushort key]
    {
      // Returns the name wrapped in angle brackets, e.g. <Main>, or an empty string for an address
      // without a label. The setter adds a new entry or overwrites an existing one.
      get
      {
        if (!AddrDic.ContainsKey(key))
          return string.Empty;
        return '<' + AddrDic[key] + '>';
      }

      set
      {
        if (AddrDic.ContainsKey(key))
          AddrDic[key] = value;
        else
          AddrDic.Add(key, value);
      }
    }

    public ushort CodeAddr
    {
      get
      {
        if (!AddrDic.Any())
          return 0;

        // Lowest labelled address, or 0 when there are no labels.
        return AddrDic.Min(a => a.Key);
      }
    }

    public void Clear()
    {
      AddrDic.Clear();
    }

    protected virtual void SaveToFile(StreamWriter writer)
    {
    }

    protected virtual bool ProcessLine(string line)
    {
      return false;
    }

    [Localizable(false)]
    public virtual void SaveTo(StringBuilder sb)
    {
      foreach (var item in AddrDic)
        sb.AppendLine(String.Format("{0}|{1}", item.Key, item.Value));
    }

    [Localizable(false)]
    public virtual void LoadFrom(string value)
    {
      if (string.IsNullOrEmpty(value))
        return;

      // Splits on '\n' and strips '\r', so both line-end styles load. Unlike LoadFromFile, this
      // does not clear first, so existing entries are kept and merged.
      var lines = value.Split('\n');
      foreach (var rawLine in lines)
      {
        var line = rawLine.Replace("\r", "");
        if (ProcessLine(line))
          continue;

        var parts = line.Split('|');
        ushort address;
        // Lines are ignored when they do not split into exactly two parts (blank lines, or names
        // containing '|') or when the address is not a valid ushort.
        if (parts.Count() == 2 && ushort.TryParse(parts[0], out address))
          this[address] = parts[1];
      }
    }

    [Localizable(false)]
    public void SaveToFile(string fileName)
    {
      // Encoding.ASCII writes '?' for any character in a name that falls outside ASCII.
      using (var sw = new StreamWriter(fileName, false, Encoding.ASCII))
      {
        SaveToFile(sw);
        foreach (var item in AddrDic)
          sw.WriteLine("{0}|{1}", item.Key, item.Value);
      }
    }

    public void LoadFromFile(string fileName)
    {
      // Clears first, so a missing file leaves the object empty rather than keeping old labels.
      Clear();

      if (!File.Exists(fileName))
        return;

      using (var sr = new StreamReader(fileName, Encoding.ASCII))
      {
        while (sr.Peek() >= 0)
        {
          var line = sr.ReadLine();
          if (ProcessLine(line))
            continue;
          var parts = line.Split('|');
          ushort address;
          if (parts.Count() == 2 && ushort.TryParse(parts[0], out address))
            this[address] = parts[1];
        }
      }
    }
  }
}
