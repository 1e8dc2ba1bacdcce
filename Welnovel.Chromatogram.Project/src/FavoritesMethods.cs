/*
 * Holds one shared Methods list of type Favorites, created by the static constructor when the
 * class is first used.
 */
namespace Welnovel.Chromatogram.Project
{
    /// <summary>
    /// Избранное пользователя
    /// </summary>
    public static class FavoritesMethods
    {
        public static Methods Methods { get; private set; }

        static FavoritesMethods()
        {
            Methods = new Methods(MethodsType.Favorites);
        }
    }
}
