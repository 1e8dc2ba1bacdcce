using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
namespace Welnovel.Converter.Tests {
public class Dbg { [Fact] public void D() {
  var dir = AppDomain.CurrentDomain.BaseDirectory;
  var msg = dir + "\n";
  foreach (var f in Directory.GetFiles(dir, "*Plugin.dll")) {
    try { Type[] types; try { types = Assembly.LoadFrom(f).GetTypes(); } catch (ReflectionTypeLoadException e) { msg += "RTLE " + string.Join(";", e.LoaderExceptions.Select(x=>x.Message).Take(3)) + "\n"; types = e.Types.Where(t => t != null).ToArray(); }
      var cat = new TypeCatalog(types); msg += f + " parts=" + cat.Parts.Count() + "\n";
      var c = new CompositionContainer(cat); msg += string.Join(",", c.GetExportedValues<Welnovel.Converter.CommonTypes.IConverterPlugin>().Select(p=>p.Id)) + "\n";
    } catch (Exception e) { msg += "EX " + e + "\n"; }
  }
  Assert.True(false, msg);
}}}
