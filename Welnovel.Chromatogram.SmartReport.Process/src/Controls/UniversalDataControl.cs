/*
 * Draws a picture supplied by an IReportRender object as a FastReport component. GetData first
 * evaluates the Source expression and falls back to the current row of the parent DataBand. It
 * renders a bitmap at the component's size, and Draw scales that bitmap onto the page. Serialize
 * and Deserialize keep both Source and the last rendered bitmap, so a loaded component can draw
 * without rendering again.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using FastReport;
using FastReport.TypeEditors;
using FastReport.Utils;
using Welnovel.Chromatogram.Model;

namespace Welnovel.Chromatogram.SmartReport.Process.Controls
{
    public class UniversalDataControl : ReportComponentBase
    {
        /// <summary>
        /// Last rendered picture; null means nothing is available yet, which makes Draw call
        /// GetData.
        /// </summary>
        private Bitmap _image;

        private const string SourceKey = "SourceKey";
        private const string ImageKey = "ImageKey";

        [Editor(typeof(ExpressionEditor), typeof(UITypeEditor))]
        [Category("Data")]
        public string Source { get; set; }

        public override void GetData()
        {
            IReportRender p = null;

            if (!string.IsNullOrEmpty(Source))
            {
                try
                {
                    // Any exception from evaluating the expression is swallowed, leaving p null so
                    // the data-band fallback is tried.
                    p = Report.Calc(Source) as IReportRender;
                }
                catch { }
            }

            if (p == null)
            {
                var db = Parent as DataBand;
                if (db != null && db.DataSource != null)
                {
                    p = db.DataSource.CurrentRow as IReportRender;
                }
            }

            if (p == null)
            {
                _image = null;
                return;
            }

            // Width and Height are truncated to int, so a width of 100.7 renders a 100-pixel-wide
            // bitmap.
            _image = p.Render((int)Width, (int)Height);
        }

        public override void Draw(FRPaintEventArgs e)
        {
            var left = e.ScaleX * AbsLeft;
            var top = AbsTop * e.ScaleY;
            var width = e.ScaleX * Width;
            var height = e.ScaleY * Height;

            if (_image == null)
            {
                // Renders lazily when nothing was loaded or produced earlier; if that also yields
                // nothing, the component draws nothing.
                GetData();
            }

            if (_image != null)
            {
                e.Graphics.DrawImage(_image, left, top, width, height);
            }
        }

        public override void Serialize(FRWriter writer)
        {
            if (Source != null)
            {
                writer.WriteStr(SourceKey, Source);
            }
            if (_image != null)
            {
                writer.WriteValue(ImageKey, _image);
            }

            base.Serialize(writer);
        }

        public override void Deserialize(FRReader reader)
        {
            Source = reader.ReadStr(SourceKey);
            _image = (Bitmap)reader.ReadValue(ImageKey, typeof(Bitmap));

            base.Deserialize(reader);
        }
    }
}
