using System.Collections.Generic;
using System.Linq;
using Welnovel.Chromatogram.Checkup.Process.Properties;
using ReferencePackage = Welnovel.Reference.ReferencePackage;
using ReferenceManager = Welnovel.Reference.ReferenceManager;

namespace Welnovel.Chromatogram.Checkup.Process
{
  /// <summary>
  /// Справочники поверки
  /// </summary>
  public static class Reference
  {
    /// <summary>
    /// Менеджер справочников
    /// </summary>
    public static readonly ReferenceManager Manager = new ReferenceManager(Resources.Checkup);

    /// <summary>
    /// Имена встроенных справочников поверки
    /// </summary>
    public static IEnumerable<string> EmbeddedReferenceNames
    {
      get
      {
        // A new array is built on each read; the embedded names come from resources.
        return new[]
        {
          Resources.Reference_EmbeddedReferenceNames
        };
      }
    }

    /// <summary>
    /// Имена справочников поверки
    /// </summary>
    public static IEnumerable<string> Names
    {
      // Embedded names come first, then the names the manager knows; a duplicate name would appear
      // twice.
      get { return EmbeddedReferenceNames.Concat(Manager.ReferenceNames); }
    }

    /// <summary>
    /// Загрузить справочник с именем
    /// </summary>
    /// <param name="name">Имя справочника</param>
    public static ReferencePackage Load(string name)
    {
      // Embedded names are never looked up through the manager; they always give the basic
      // package.
      if (!EmbeddedReferenceNames.Contains(name))
      {
        return Manager.GetReference(name);
      }
      return ReferencePackage.Basic;
    }

    /// <summary>
    /// Справочник встроенный
    /// </summary>
    /// <param name="name">Имя справочника</param>
    public static bool IsEmbedded(string name)
    {
      return EmbeddedReferenceNames.Contains(name);
    }
  }
}
