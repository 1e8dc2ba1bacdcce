namespace Welnovel.Periphery.Pal
{
    /// <summary>
    /// Enum действий с пользовательскими контролами.
    /// </summary>
    public enum PalUICommand
    {
        /// <summary> Выбрать режим инъекции. </summary>
        SelectInjectionMode,

        /// <summary> Нажата кнопка "Новый". </summary>
        NewMode,

        /// <summary> Нажата кнопка "Копировать". </summary>
        CopyMode,

        /// <summary> Нажата кнопка "Сохранить". </summary>
        SaveMode,

        /// <summary> Нажата кнопка "Загрузить". </summary>
        LoadMode,
    }
}
