/*
 * Extends iTextSharp's TD handling. After the base processor builds the cell, each CSS property
 * whose value is exactly "dotted" is collected. The matching border sides are combined into a flag
 * mask for a DottedCell event, which draws them.
 */
using System.Collections.Generic;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.tool.xml;
using iTextSharp.tool.xml.html.table;

namespace Welnovel.ReportHelper
{
	public class TableDataProcessor : TableData
	{
		public override IList<IElement> End(IWorkerContext ctx, iTextSharp.tool.xml.Tag tag, IList<IElement> currentContent) {
			var retObj = base.End(ctx, tag, currentContent);
			var borders = new List<KeyValuePair<string, string>>();

			foreach (var style in tag.CSS) {
				if (style.Value == "dotted")
					borders.Add(style);
			}

			if (borders.Count < 1)
				return retObj;

			// The first element returned by the base processor is cast to PdfPCell.
			var cell = (PdfPCell)retObj[0];
			// Any cell event already set is replaced.
			cell.CellEvent = null;
			var def = 0;
			foreach (var border in borders) {
				// For example, dotted top and left styles give TOP_BORDER | LEFT_BORDER. A
				// "dotted" value under any other key adds nothing, so the mask can stay 0.
				switch (border.Key) {
					case "border-top-style":
						def |= Rectangle.TOP_BORDER;
						break;
					case "border-bottom-style":
						def |= Rectangle.BOTTOM_BORDER;
						break;
					case "border-left-style":
						def |= Rectangle.LEFT_BORDER;
						break;
					case "border-right-style":
						def |= Rectangle.RIGHT_BORDER;
						break;
					
				}
			}
			cell.CellEvent = new DottedCell(def);

			return retObj;
		}
	}
}
