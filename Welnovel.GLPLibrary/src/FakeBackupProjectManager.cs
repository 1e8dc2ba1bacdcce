namespace Welnovel.GLPLibrary
{
  /// <summary>
  /// «Поддельный» класс-менеджер резервным копированием проекта
  /// </summary>
  public class FakeBackupProjectManager : IBackupProjectManager
  {
    /// <summary>
    /// Блокировать ли backup
    /// </summary>
    public bool BlockBackup { get; set; }

    /// <summary>
    /// Сделать резервную копию
    /// </summary>
    /// <param name="fileName">Имя файла резервной копии</param>
    /// <param name="copy">Копировать или перемещать</param>
    public void Backup(string fileName, bool copy)
    {
      
    }
  }
}
