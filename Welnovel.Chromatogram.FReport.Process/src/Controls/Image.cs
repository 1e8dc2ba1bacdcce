/*
 * A custom FastReport object that draws a picture produced by the report expression in DrawFunc,
 * which must evaluate to a function taking width and height and returning a Bitmap. GetData runs
 * that function at the object's own size and caches the result. Serialize and Deserialize carry
 * both the expression and the cached bitmap. Draw prefers the cache, then a fresh call at the
 * scaled size, then a placeholder icon.
 */
using System;
using System.ComponentModel;
using FastReport;
using FastReport.TypeEditors;
using FastReport.Utils;

namespace Welnovel.Chromatogram.FReport.Process.Controls
{
    /// <summary>
    /// Represents custom report object
    /// </summary>
    public class Image:ReportComponentBase
    {
        private const string DrawFuncKey="DrawFunc";
        private const string ImageKey="Image";
        /// <summary>
        /// Set by GetData or Deserialize; while it stays null, Draw re-evaluates DrawFunc on every
        /// paint.
        /// </summary>
        private System.Drawing.Bitmap _cachedImage;
        /// <summary>
        /// Gets or sets a String
        /// </summary>
        [Editor(typeof(ExpressionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Data")]
        public string DrawFunc {get;set;}
             
        public override void Serialize(FRWriter writer)
        {

            // A null expression writes no attribute at all.
            if (DrawFunc !=null)
            {
                writer.WriteStr(DrawFuncKey,DrawFunc);
            }
            // Storing the rendered bitmap lets a loaded report show the picture without evaluating
            // DrawFunc again.
            if (_cachedImage != null)
            {
                writer.WriteValue(ImageKey,_cachedImage);
            }
            base.Serialize(writer);
        }

        public override void Deserialize(FRReader reader)
        {
            DrawFunc=reader.ReadStr(DrawFuncKey);
            // The as cast leaves the cache null when the stored value is not a Bitmap.
            _cachedImage=(reader.ReadValue(ImageKey, typeof(System.Drawing.Bitmap)) as System.Drawing.Bitmap);
            base.Deserialize(reader);
        }

        public override void GetData()
        {
            // Renders at the unscaled Width and Height, unlike Draw's fallback path.
            _cachedImage=this.GetImage(this.Width, this.Height);
            base.GetData();
        }

        public override void Draw(FRPaintEventArgs e)
        {
            float left=e.ScaleX*AbsLeft;
            float top=AbsTop*e.ScaleY; 
            // Example: ScaleX 2 and Width 100 give 200, which is what a DrawFunc call would
            // receive.
            float width=e.ScaleX*Width;
            float height=e.ScaleY*Height;
            System.Drawing.Bitmap picture = _cachedImage??GetImage(width, height)??Properties.Resources.ShowImageIcon;
            if (picture==null){return;}
            e.Graphics.DrawImage(picture, left, top, width, height);
        }
        

        /// <summary>
        ///   Calculate img, Prepare data for drawing img with report expressions parsing
        /// </summary>
        /// <returns>	function that draws the image for a given size</returns>
        private Func<double, double, System.Drawing.Bitmap> GetFunc()
        {
            if (String.IsNullOrEmpty(DrawFunc))
            {
                return null;
            }
            var envalued = Report.Calc(DrawFunc);
            // Any other result type yields null here, so Draw falls back to the icon.
            return envalued as Func<double, double, System.Drawing.Bitmap>;
            
        }

        private System.Drawing.Bitmap GetImage(double width, double height)
        {
            var read = GetFunc();
            return read==null?null:read(width, height);
        }
    }
}
