using System;
using System.IO;
using Welnovel.Chromatogram.Manager;

namespace Welnovel.GLPLibrary
{
  /// <summary>
  /// Вспомогательный класс для <see cref="BackupProjectManager"/>
  /// </summary>
  public static class BackupManager
  {
    /// <summary>
    /// Последняя ошибка
    /// </summary>
    // ReSharper disable once InconsistentNaming
    static Exception exception;

    /// <summary>
    /// Переместить файл
    /// </summary>
    /// <param name="source">Имя исходного файла</param>
    /// <param name="dest">Имя файла-назначения</param>
    public static void Move(string source, string dest)
    {
      // Both folders are created first, since the version folder may not exist yet.
      using (SecureUser.TryImpersonate())
      {
        CheckFolder(source);
        CheckFolder(dest);
        try
        {
          File.Move(source, dest);
        }
        catch (IOException)
        {
          try
          {
            File.Copy(source, dest);
          }
          catch (Exception e)
          {
            exception = e;
            throw;
          }
        }
        catch (Exception e)
        {
          exception = e;
          throw;
        }
      }
    }

    /// <summary>
    /// Скопировать файл
    /// </summary>
    /// <param name="source">Имя исходного файла</param>
    /// <param name="dest">Имя файла-назначения</param>
    public static void Copy(string source, string dest)
    {
      using (SecureUser.TryImpersonate())
      {
        CheckFolder(source);
        CheckFolder(dest);
        try
        {
          File.Copy(source, dest);
        }
        catch (Exception e)
        {
          exception = e;
          throw;
        }
      }
    }

    /// <summary>
    /// Creates the folder that will hold the file; any failure is ignored and shows up later in the
    /// copy or move.
    /// </summary>
    internal static void CheckFolder(string fileName)
    {
      try
      {
        string folderName = Path.GetDirectoryName(fileName);
        if (!Directory.Exists(folderName))
          Directory.CreateDirectory(folderName);
      }
      catch (Exception)
      {
        // ignored
      }
    }
  }
}
