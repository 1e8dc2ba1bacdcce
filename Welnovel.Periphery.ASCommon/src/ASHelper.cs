/*
 * Extension that copies length elements of an array, starting at startIndex, into a new array; a
 * span past the source end throws.
 */
namespace Welnovel.Periphery.ASCommon
{
    public static class ASHelper
    {
        public static T[] SubArray<T>(this T[] mus, int startIndex, int length)
        {
            var data = new T[length];
            for (var i = 0; i < length; i++)
            {
                data[i] = mus[i + startIndex];
            }
            return data;
        }
    }
}
