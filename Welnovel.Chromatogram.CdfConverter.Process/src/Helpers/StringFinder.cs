/*
 * Pairs an index in a dimension list with a string length; VariableCollection uses such pairs to
 * choose a string dimension.
 */
namespace Welnovel.Chromatogram.CdfConverter.Process.Helpers
{
    [System.Serializable]
    public class StringFinder
    {
        /// <summary>
        ///     第几个维度
        /// </summary>
        public int NumberInDimList;
        /// <summary>
        ///     长度
        /// </summary>
        public int Len;

        /// <summary>
        /// number is stored as NumberInDimList and length as Len.
        /// </summary>
        public StringFinder(int number, int length)
        {
            NumberInDimList = number;
            Len = length;
        }
    }
}
