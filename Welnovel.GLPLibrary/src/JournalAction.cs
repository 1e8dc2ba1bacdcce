namespace Welnovel.GLPLibrary
{
  /// <summary>
  /// Тип действия над файлом в журнале
  /// </summary>
  public enum JournalAction
  {
    /// <summary>
    /// Действие
    /// </summary>
    None,
    /// <summary>
    /// Создание файла
    /// </summary>
    Created,
    /// <summary>
    /// Удаление файла
    /// </summary>
    Removed,
    /// <summary>
    /// Изменение файла
    /// </summary>
    Changed,
    /// <summary>
    /// Старт
    /// </summary>
    Start,
    /// <summary>
    /// Стоп
    /// </summary>
    Stop,
    /// <summary>
    /// Ошибка
    /// </summary>
    Error,
    /// <summary>
    /// Пользователь вошёл
    /// </summary>
    Login,
    /// <summary>
    /// Пользователь вышел
    /// </summary>
    Logout,
    /// <summary>
    /// Активация
    /// </summary>
    Activation,
    /// <summary>
    /// Доступ администратора разрешён
    /// </summary>
    RootAccessAllow,
    /// <summary>
    /// Доступ администратора запрещён
    /// </summary>
    RootAccessDeny,
    /// <summary>
    /// Добавление
    /// </summary>
    Added,
    /// <summary>
    /// Подписание файла
    /// </summary>
    Signing,
    /// <summary>
    /// Запись файла
    /// </summary>
    Writing,
    /// <summary>
    /// Файл из программы Аналитик
    /// </summary>
    FileFromAnalytic,
    /// <summary>
    /// Файл сохранён из программы Аналитик
    /// </summary>
    FileSavedFromAnalytic
  }
}
