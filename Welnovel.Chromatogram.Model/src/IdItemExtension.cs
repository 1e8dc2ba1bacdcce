namespace Welnovel.Chromatogram.Model
{
    /// <summary>Расширения для элементов с идентификатором</summary>
    public static class IdItemExtension
    {
        /// <summary>Равны ли идентификаторы item1 и item2? Если оба объекта равны null, они равны по идентификатору</summary>
        public static bool EqualIds<T>(this T item1, T item2) where T : IIdItem
        {
            // Two nulls count as equal, so two elements without an id match each other.
            if (item1 == null && item2 == null) return true;
            if (item1 == null || item2 == null) return false;
            return item1.Id == item2.Id;
        }
    }
}
