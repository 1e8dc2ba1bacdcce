using System;
using System.Collections.Generic;
using System.Linq;

namespace Browser.Helpers
{
    /// <summary>
    /// Нечёткий поиск: слова, похожие на запрос не меньше чем на fuzzyness (1 - расстояние
    /// Левенштейна, делённое на длину более длинного слова).
    /// </summary>
    public static class FuzzySearch
    {
        public static List<string> Search(string word, List<string> wordList, double fuzzyness)
        {
            return wordList.Where(item =>
            {
                var length = Math.Max(word.Length, item.Length);
                // Only the candidate is lowered, so the query word has to be lower case already.
                // Two empty strings never match. "colour" against "color": distance 1, length 6,
                // similarity 0.83.
                return length > 0 && 1.0 - (double)LevenshteinDistance(word, item.ToLower()) / length >= fuzzyness;
            }).ToList();
        }

        private static int LevenshteinDistance(string source, string target)
        {
            // Row 0 and column 0 hold the distance from an empty prefix.
            var distance = new int[source.Length + 1, target.Length + 1];
            for (var i = 0; i <= source.Length; i++)
                distance[i, 0] = i;
            for (var j = 0; j <= target.Length; j++)
                distance[0, j] = j;
            for (var i = 1; i <= source.Length; i++)
                for (var j = 1; j <= target.Length; j++)
                    distance[i, j] = Math.Min(Math.Min(distance[i - 1, j] + 1, distance[i, j - 1] + 1),
                        distance[i - 1, j - 1] + (source[i - 1] == target[j - 1] ? 0 : 1));
            return distance[source.Length, target.Length];
        }
    }
}
