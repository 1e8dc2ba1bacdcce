using System.Threading;
using Welnovel.Chromatogram.Manager;
using Welnovel.CommonSettingsLibrary;

namespace Welnovel.GLPLibrary
{
  /// <summary>
  /// Таблица настроек GLP
  /// </summary>
  public class GLPSettings : BaseSettings
  {
    bool _isGLPSetuped;

    /// <summary>
    /// Имя параметра IsGLPActive
    /// </summary>
    public const string IsGLPActiveStr = "IsGLPActive";

    bool _isGLPActive;

    /// <summary>
    /// Имя параметра ActiveBackup
    /// </summary>
    public const string ActiveBackupStr = "ActiveBackup";

    bool _activeBackup;
    /// <summary>
    /// Конструктор GLP-настроек
    /// </summary>
    /// <param name="storage">Хранилище настроек</param>
    public GLPSettings(CSLUniversalStorage storage) : base(storage)
    {
    }

    /// <summary>
    /// Установен ли GLP-режим
    /// </summary>
    public bool IsGLPSetuped
    {
      get { return _isGLPSetuped; }
    }

    /// <summary>
    /// Установить GLP-режим
    /// </summary>
    public void SetIsGLPSetuped(bool value)
    {
      _isGLPSetuped = value;
    }

    /// <summary>
    /// Активен ли GLP-режим
    /// </summary>
    public bool IsGLPActive
    {
      // Both flags read false whenever GLP is not set up, whatever was stored.
      get { return _isGLPActive && IsGLPSetuped; }
      set
      {
        // Skips only an unchanged value while GLP is not set up; otherwise the change event fires
        // even for an unchanged value.
        if (_isGLPActive == value && !IsGLPSetuped)
          return;
        // Cannot be turned on while GLP is not set up.
        _isGLPActive = value && IsGLPSetuped;
        OnPropertyChanged(IsGLPActiveStr);
      }
    }

    /// <summary>
    /// Активно ли резервное копирование
    /// </summary>
    public bool ActiveBackup
    {
      get { return _activeBackup && IsGLPSetuped; }
      set
      {
        if (_activeBackup == value && !IsGLPSetuped)
          return;
        _activeBackup = value && IsGLPSetuped;
        OnPropertyChanged(ActiveBackupStr);
      }
    }

    /// <summary>
    /// Загрузить настройки из файла fileName
    /// </summary>
    /// <param name="fileName">Имя файла настроек</param>
    public override void Load(string fileName) 
    {
      // File access runs under the impersonated user, since the settings folder may be protected.
      using (SecureUser.TryImpersonate())
        base.Load(fileName);
    }

    /// <summary>
    /// Сохранить настройки в файл fileName
    /// </summary>
    /// <param name="fileName">Имя файла настроек</param>
    public override void Save(string fileName) 
    {
      using (SecureUser.TryImpersonate())
        base.Save(fileName);
    }

    /// <summary>
    /// Метод создания мьютекса на основе имени файла
    /// </summary>
    /// <param name="fileName">Имя файла</param>
    /// <returns>Мьютекс</returns>
    protected override Mutex CreateFileMutex(string fileName)
    {
      // The mutex is created outside impersonation, so it has the same name and access in every
      // process.
      using (SecureUser.DeImpersonate())
      {
        return CSLUtils.CreateFileMutex(fileName);
      }
    }

  }
}
