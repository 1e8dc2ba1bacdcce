namespace Welnovel.GLPLibrary
{
  /// <summary>
  /// Stores numbered copies of files before they are replaced; one implementation does nothing.
  /// </summary>
  public interface IBackupProjectManager
  {
    /// <summary>
    /// Блокировать ли backup
    /// </summary>
    bool BlockBackup { get; set; }
    /// <summary>
    /// Сделать резервную копию
    /// </summary>
    /// <param name="fileName">Имя файла резервной копии</param>
    /// <param name="copy">Копировать или перемещать</param>
    void Backup(string fileName, bool copy = false);
  }
}
