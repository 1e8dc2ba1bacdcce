/*
 * Prepares a NISTMSCL.STDATA record for native calls. The circle and string counts are recomputed
 * from the coordinate arrays, radpix is set to 10, and every array is copied into a fixed-size
 * TagSTDATA whose layout matches the native structure. ConvertToTagStdata runs CorrectStdata
 * first, so the source record is changed in place.
 */
using System;

namespace Welnovel.Analytic31.NIST.Classes
{
	public static class NISTCommon
	{
		static void CorrectStdata(NISTMSCL.STDATA std)
		{
			std.radpix = 10;

			// The count is the index of the first pair of consecutive (0,0) points; e.g.
			// xc=[5,7,0,0,...] with matching yc zeros gives 2.
			int i = 0;
			for (; i < std.xc.Length - 1; i++)
				if (std.xc[i] == 0 && std.yc[i] == 0 && std.xc[i+1] == 0 && std.yc[i+1] == 0)
					break;

			// The scan found no double-zero pair, so a nonzero last point is counted as well, and
			// a full array counts every element.
			if (i == std.xc.Length - 1)
			{
				if (std.xc[i] != 0 || std.yc[i] != 0)
					i++;
			}
			std.num_circs = i;

			i = 0;
			for (; i < std.xs.Length - 1; i++)
				if (std.xs[i] == 0 && std.ys[i] == 0 && std.xs[i+1] == 0 && std.ys[i+1] == 0)
					break;

			if (i == std.xs.Length - 1)
			{
				if (std.xs[i] != 0 || std.ys[i] != 0)
					i++;
			}
			std.num_strs = i;
		}

		internal static TagSTDATA ConvertToTagStdata(NISTMSCL.STDATA stdata)
		{
			CorrectStdata(stdata);
			var res = new TagSTDATA
			          {
			          	xl = new int[254],
			          	yl = new int[254],
			          	num_line_points = stdata.num_line_points,
			          	num_points = stdata.num_points,
			          	bond_type = new char[254],
			          	xc = new int[254],
			          	yc = new int[254],
			          	num_circs = stdata.num_circs,
			          	xs = new int[254],
			          	ys = new int[254],
			          	num_strs = stdata.num_strs,
			          	radpix = stdata.radpix,
			          	str_point = new char[254],
			          	str = new char[254*6]
			          };
			Array.Copy(stdata.xl, res.xl, 254);
			Array.Copy(stdata.yl, res.yl, 254);
			Array.Copy(Array.ConvertAll(stdata.bond_type, SbyteToChar), res.bond_type, 254);
			Array.Copy(stdata.xc, res.xc, 254);
			Array.Copy(stdata.yc, res.yc, 254);
			Array.Copy(stdata.xs, res.xs, 254);
			Array.Copy(stdata.ys, res.ys, 254);
			Array.Copy(Array.ConvertAll(stdata.str_point, SbyteToChar), res.str_point, 254);
			for (var i = 0; i < 254; i++)
			{
				// str is flattened row by row at six chars per row, so str[2,3] lands at 2*6+3 =
				// 15.
				for (var j = 0; j < 6; j++)
				{
					res.str[i * 6 + j] = stdata.str[i, j];
				}
			}
			return res;
		}

		static char SbyteToChar(sbyte n)
		{
			return (char)n;
		}
	}
}
