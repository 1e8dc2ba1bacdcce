namespace Welnovel.Analytic31.CommonClasses
{
    /// <summary>
    /// Тип хранилища, откуда читаются значения переменных. Анализ: переменная будет читаться из текущего анализа, при обращении к другому анализу в хранилище для другого анализа обращения не будет: дефолтное значение; В случае проекта - преременная будет читаться из проекта.
    /// </summary>
    public enum StorageType
    {
        /// <summary>
        /// Project is the default value, so unset storage reads from the project.
        /// </summary>
        Project,
        Global,
        Permanent,
        MSDSettings,
    }
}
