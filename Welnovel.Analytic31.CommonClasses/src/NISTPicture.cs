/*
 * A result that carries an image, along with the success flag inherited from NISTBaseResult.
 */
using System.Drawing;

namespace Welnovel.Analytic31.CommonClasses
{
    public class NISTPicture : NISTBaseResult
    {
        /// <summary>
        /// Картинка
        /// </summary>
        public Bitmap Bitmap { get; set; }
    }
}
