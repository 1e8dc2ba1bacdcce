/*
 * Pairs a binding path with a display description. A null description falls back to the path, and
 * ToString returns the description, so lists and combo boxes show that text.
 */
namespace Welnovel.Analytic31.UserControls.Classes
{
    public class PathDesc
    {
        #region Конструкторы

        public PathDesc(string path, string desc)
        {
            Path = path;
            Desc = desc ?? path;
        }

        #endregion

        #region Свойства

        public string Path { get; private set; }
        public string Desc { get; private set; }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return Desc;
        }

        #endregion
    }
}
