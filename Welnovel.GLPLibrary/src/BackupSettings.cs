namespace Welnovel.GLPLibrary
{
  /// <summary>
  /// Настройки backup-менеджер <see cref="BackupManager"/>
  /// </summary>
  public class BackupSettings
  {
    /// <summary>
    /// Последний номер
    /// </summary>
    public int LastNumber { get; set; }
  }
}
