namespace Welnovel.Chromatogram.Model
{
    /// <summary>
    /// Возможность переопределить остальные поля после изменения пользователем хотя бы одного из полей
    /// Override method IsFieldUsing for filtering changed Extra fields
    /// </summary>
    public interface IPluginUserField
    {
        /// <summary>
        /// Return false for keys whose change should not trigger overriding the other fields.
        /// </summary>
        bool IsFieldUsing(string key);
    }
}
