// Stand-in for MessagingToolkit.QRCode's QRCodeEncoder: encodes text as a QR code bitmap; the symbol is
// computed by QRCoder and drawn here in black modules on white.
using System.Drawing;
using System.Text;
using QRCoder;

namespace MessagingToolkit.QRCode.Codec
{
    public class QRCodeEncoder
    {
        /// <summary>
        /// 0 lets the encoder take the smallest version that holds the text.
        /// </summary>
        public int QRCodeVersion { get; set; }

        // Pixels per module.
        private const int QRCodeScale = 4;

        public Bitmap Encode(string content, Encoding encoding)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.M, encoding is UTF8Encoding, false,
                       QRCodeGenerator.EciMode.Default, QRCodeVersion > 0 ? QRCodeVersion : -1))
            {
                var matrix = data.ModuleMatrix;
                var size = matrix.Count * QRCodeScale;
                var bitmap = new Bitmap(size, size);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    for (int y = 0; y < matrix.Count; y++)
                        for (int x = 0; x < matrix[y].Count; x++)
                            if (matrix[y][x])
                                graphics.FillRectangle(Brushes.Black, x * QRCodeScale, y * QRCodeScale, QRCodeScale, QRCodeScale);
                }
                return bitmap;
            }
        }
    }
}
