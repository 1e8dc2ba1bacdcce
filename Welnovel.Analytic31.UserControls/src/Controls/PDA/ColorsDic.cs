/*
 * Hands out fixed palettes of opaque colors and maps any index onto one of them by wrapping
 * around. The constructor is private, so every instance comes from CreateLibDic or
 * CreateComponentDic, which fill _colors before returning it; GetColorByIndex then only reads that
 * array.
 */
using System.Windows.Media;

namespace Welnovel.Analytic31.UserControls.Controls.PDA
{
    /// <summary>
    /// Словарь цветов
    /// </summary>
    public class ColorsDic
    {
        /// <summary>
        /// Список цветов
        /// </summary>
        private Color[] _colors;

        /// <summary>
        /// Создать словарь цветов для библиотеки
        /// </summary>
        public static ColorsDic CreateLibDic()
        {
            var res = new ColorsDic();

            // Six entries, each with alpha 255; their order decides which color index 0, 1, 2 and
            // so on receives.
            res._colors = new[]
                                {
                                    new Color {A = 255, R = 0, G = 0, B = 255},
                                    new Color {A = 255, R = 0, G = 128, B = 0},
                                    new Color {A = 255, R = 0, G = 128, B = 128},
                                    new Color {A = 255, R = 190, G = 0, B = 0},
                                    new Color {A = 255, R = 200, G = 100, B = 0},
                                    new Color {A = 255, R = 0, G = 128, B = 255}
                                };
            return res;
        }

        /// <summary>
        /// Создать словарь цветов для компоненты
        /// </summary>
        public static ColorsDic CreateComponentDic()
        {
            var res = new ColorsDic();

            // Also six opaque entries, so component indexes wrap with the same period as library
            // indexes.
            res._colors = new[]
                                {
                                    new Color {A = 255, R = 0, G = 0, B = 0},
                                    new Color {A = 255, R = 255, G = 0, B = 0},
                                    new Color {A = 255, R = 128, G = 0, B = 128},
                                    new Color {A = 255, R = 0, G = 0, B = 128},
                                    new Color {A = 255, R = 128, G = 128, B = 0},
                                    new Color {A = 255, R = 128, G = 0, B = 0},
                                };
            return res;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        private ColorsDic() { }

        /// <summary>
        /// Вернуть цвет по индексу
        /// </summary>
        public Color GetColorByIndex(int idx)
        {
            // Modulo wraps the index: with six colors, index 7 gives 7 % 6 = 1, the second entry.
            // A negative remainder such as -1 % 6 = -1 is not a valid array position, so idx must
            // be zero or greater.
            return _colors[idx % _colors.Length];
        }
    }
}
