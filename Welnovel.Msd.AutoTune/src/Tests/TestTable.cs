/*
 * Holds test results for display and export. A cell keeps one measured value, whether it passed
 * and a limit text, and a row groups named cells. An extension turns a row into web table cells
 * with the name first. The Set methods work out the pass flag, and a default limit text, from the
 * bounds they are given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Web;
using CultureInfo = System.Globalization.CultureInfo;
using Resources = Welnovel.Msd.AutoTune.Properties.Resources;

namespace Welnovel.Msd.AutoTune.Tests
{
	public class TestTableCell : NotifyPropertyChanged
	{
		private const string RangeSign = "..";
		private const string DeltaSign = "±";

		private static readonly string TrueSign = Resources.Sign_True;
		private static readonly string FalseSign = Resources.Sign_False;

		private object _value;
		private bool _isValid;
		private string _message;

		public object Value
		{
			get { return _value; }
			private set { SetProperty(ref _value, value); }
		}

		public bool IsValid
		{
			get { return _isValid; }
			private set { SetProperty(ref _isValid, value); }
		}

		public string Message
		{
			get { return _message; }
			private set { SetProperty(ref _message, value); }
		}

		public void SetValue(object value, bool isValid = true, string message = null)
		{
			// All three properties are assigned between the base class's BeginInit and EndInit
			// calls.
			BeginInit();

			Value = value;
			IsValid = isValid;
			Message = message;

			EndInit();
		}

		public void SetRangeValue(double value, double min, double max, string message = null)
		{
			if (message == null)
				message = min + RangeSign + max;

			SetValue(value, value.IsInRange(min, max), message);
		}

		public void SetDeltaValue(double value, double target, double delta, string message = null)
		{
			if (message == null)
				message = target + DeltaSign + delta;

			SetValue(value, value.IsInRange(target - delta, target + delta), message);
		}

		public void SetBoolValue(bool value, string message = null)
		{
			// The cell shows the localized true or false sign text, and its validity equals value.
			SetValue(value ? TrueSign : FalseSign, value, message);
		}

		public void Clear()
		{
			BeginInit();

			Value = null;
			IsValid = false;
			Message = null;

			EndInit();
		}
	}

	public class TestTableRow
	{
		private readonly string _name;
		private readonly ReadOnlyCollection<TestTableCell> _cells;

		public string Name { get { return _name; } }

		/// <summary>
		/// There is always a first cell, since the constructor rejects fewer than one.
		/// </summary>
		public TestTableCell Cell { get { return Cells[0]; } }

		public IList<TestTableCell> Cells { get { return _cells; } }

		/// <summary>
		/// Cells start out invalid and Clear makes them invalid again, so a new or cleared row is
		/// not valid.
		/// </summary>
		public bool IsValid { get { return Cells.All(cell => cell.IsValid); } }

		public void Clear()
		{
			foreach (var cell in Cells)
			{
				cell.Clear();
			}
		}

		public TestTableRow(string name, int cells = 1)
		{
			if (cells < 1)
				throw new ArgumentOutOfRangeException("cells");

			_name = name;

			var tableCells = new TestTableCell[cells];
			for (var i = 0; i < tableCells.Length; i++)
			{
				tableCells[i] = new TestTableCell();
			}
			_cells = Array.AsReadOnly(tableCells);
		}
	}

	public static class TestTableRowExtension
	{
		internal static TableCell[] WebTableCells(this TestTableRow row)
		{
			// Returns one more cell than the row has: the row name first, then each cell with its
			// message as info and a colour from its validity.
			var cells = new List<TableCell>(row.Cells.Count + 1)
			{
				new TableCell
				{
					Value = row.Name
				}
			};

			foreach (var cell in row.Cells)
			{
				var formattable = cell.Value as IFormattable;
				// Formattable values get one decimal in the current culture, so 12.345 shows as
				// 12.3; sign strings use ToString, and null stays null.
				var value = formattable != null ? formattable.ToString("f1", CultureInfo.CurrentCulture) : (cell.Value == null ? null : cell.Value.ToString());

				cells.Add(new TableCell
				{
					Value = value,
					Info = cell.Message,
					Color = Color.FromBool(cell.IsValid)
				});
			}

			return cells.ToArray();
		}

	}
}
