/*
 * Draws dotted borders on PDF table cells. The constructor takes a mask of Rectangle side flags,
 * and when iTextSharp lays out the cell, a dashed line is drawn along each flagged side.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace Welnovel.ReportHelper
{
	public class DottedCell : IPdfPCellEvent
	{
		private readonly int _border;

		public DottedCell(int border) { _border = border; }

		public void CellLayout(PdfPCell cell, Rectangle position, PdfContentByte[] canvases) {
			// Drawing happens on the table's line canvas. SaveState and RestoreState keep the dash
			// pattern from affecting any later drawing.
			var cb = canvases[ PdfPTable.LINECANVAS ];
			cb.SaveState();
			cb.SetLineDash(0, 1.5f, 1);

			// Clears the cell's own border flags, so only the dashed sides are drawn.
			cell.Border = Rectangle.NO_BORDER;
			if ((_border & Rectangle.TOP_BORDER) == Rectangle.TOP_BORDER) {
				cb.MoveTo(position.GetRight(0), position.GetTop(0));
				cb.LineTo(position.GetLeft(0), position.GetTop(0));
			}
			if ((_border & Rectangle.BOTTOM_BORDER) == Rectangle.BOTTOM_BORDER) {
				cb.MoveTo(position.GetRight(0), position.GetBottom(0));
				cb.LineTo(position.GetLeft(0), position.GetBottom(0));
			}
			if ((_border & Rectangle.LEFT_BORDER) == Rectangle.LEFT_BORDER) {
				cb.MoveTo(position.GetLeft(0), position.GetTop(0));
				cb.LineTo(position.GetLeft(0), position.GetBottom(0));
			}
			if ((_border & Rectangle.RIGHT_BORDER) == Rectangle.RIGHT_BORDER) {
				// The right side is drawn 0.5 units inside the cell's right edge.
				cb.MoveTo(position.GetRight(0.5f), position.GetTop(0));
				cb.LineTo(position.GetRight(0.5f), position.GetBottom(0));
			}
			// A single Stroke paints every side path added above.
			cb.Stroke();

			cb.RestoreState();
		}

	}
}
