/*
 * Defines attached properties on DataGridColumn that carry the settings ColumnHandlers reads when
 * it builds a ColumnHandler: the Key that groups columns, name, group, format and visibility
 * defaults, and several flags. ColumnHandlers writes DataGrid back onto each keyed column it
 * processes. KeyLink differs from the rest: setting it also records the column in a static map, so
 * all columns sharing one link can be fetched later.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Analytic31.UserControls.Classes
{
	public static class ColumnHandlerProps
	{
		/// <summary>
		/// Columns with an unset or empty Key are skipped by ColumnHandlers; columns of one grid
		/// that share a Key are merged into one ColumnHandler.
		/// </summary>
		public static readonly DependencyProperty KeyProperty = DependencyProperty.RegisterAttached
			 (
				"Key",
				typeof(string), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(default(string))
			 );

		public static readonly DependencyProperty KeyLinkProperty = DependencyProperty.RegisterAttached
			 (
				"KeyLink",
				typeof(string),
				typeof(ColumnHandlerProps),
				new PropertyMetadata(default(string))
			 );

		/// <summary>
		/// Maps each KeyLink value to the columns registered under it, in registration order; being
		/// static, it spans every grid for the life of the process.
		/// </summary>
		private static readonly Dictionary<string, List<DataGridColumn>> DicKeyLink = new Dictionary<string, List<DataGridColumn>>();

		/// <summary>
		/// SetKey, SetName, SetDefaultName, SetDefaultVisible and SetDataGrid are extension
		/// methods, so they can be called as column.SetKey(value).
		/// </summary>
		public static void SetKey(this DataGridColumn element, string value)
		{
			element.SetValue(KeyProperty, value);
		}

		public static string GetKey(DataGridColumn element)
		{
			return (string) element.GetValue(KeyProperty);
		}

		/// <summary>
		/// Stores the value on the column and also registers the column in DicKeyLink; value must
		/// not be null, since the dictionary rejects null keys. A column set twice under the same
		/// link is listed once.
		/// </summary>
		public static void SetKeyLink(DataGridColumn element, string value)
		{
			element.SetValue(KeyLinkProperty, value);
			if (!DicKeyLink.TryGetValue(value, out var elements))
			{
				elements = new List<DataGridColumn>();
				DicKeyLink.Add(value, elements);
			}
			if (elements.Contains(element))return;
			    elements.Add(element);
		}

		public static string GetKeyLink(DataGridColumn element)
		{
			return (string) element.GetValue(KeyLinkProperty);
		}

		/// <summary>
		/// Returns the columns sharing this column's KeyLink, the column itself included, or an
		/// empty sequence when it has no link.
		/// </summary>
		public static IEnumerable<DataGridColumn> GetKeyLinkColumns(DataGridColumn dataGridColumn)
		{
			return GetKeyLinkColumns(GetKeyLink(dataGridColumn));
		}

		/// <summary>
		/// Returns the stored list itself rather than a copy, so columns registered later under the
		/// same link appear in it.
		/// </summary>
		public static IEnumerable<DataGridColumn> GetKeyLinkColumns(string keyLink)
		{
			if (string.IsNullOrEmpty(keyLink)) return Enumerable.Empty<DataGridColumn>();
			if (DicKeyLink.TryGetValue(keyLink, out var dataGridColumns))
			{
				return dataGridColumns;
			}

			return Enumerable.Empty<DataGridColumn>();
		}

		/// <summary>
		/// Display name; when unset, ColumnHandlers falls back to the column Header if that Header
		/// is a string.
		/// </summary>
		public static readonly DependencyProperty NameProperty = DependencyProperty.RegisterAttached
			 (
				"Name", 
				typeof(string), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(default(string))
			 );

		public static void SetName(this DataGridColumn element, string value)
		{
			element.SetValue(NameProperty, value);
		}

		public static string GetName(DataGridColumn element)
		{
			return (string) element.GetValue(NameProperty);
		}

		/// <summary>
		/// ColumnHandlers keeps the first non-null Group among the columns that share a handler.
		/// </summary>
		public static readonly DependencyProperty GroupProperty = DependencyProperty.RegisterAttached
			 (
				"Group", 
				typeof(string), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(default(string))
			 );

		public static void SetGroup(DataGridColumn element, string value)
		{
			element.SetValue(GroupProperty, value);
		}

		public static string GetGroup(DataGridColumn element)
		{
			return (string) element.GetValue(GroupProperty);
		}

		/// <summary>
		/// If any column of a handler is permanent, the handler becomes permanent, and later
		/// columns cannot set it back to false.
		/// </summary>
		public static readonly DependencyProperty IsPermanentProperty = DependencyProperty.RegisterAttached
			 (
				"IsPermanent",
				typeof(bool), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(false)
			 );

		public static void SetIsPermanent(DataGridColumn element, bool value)
		{
			element.SetValue(IsPermanentProperty, value);
		}

		public static bool GetIsPermanent(DataGridColumn element)
		{
			return (bool) element.GetValue(IsPermanentProperty);
		}

		public static readonly DependencyProperty DefaultNameProperty = DependencyProperty.RegisterAttached
			 (
				"DefaultName",
				typeof(string), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(default(string))
			 );

		public static void SetDefaultName(this DataGridColumn element, string value)
		{
			element.SetValue(DefaultNameProperty, value);
		}

		public static string GetDefaultName(DataGridColumn element)
		{
			return (string) element.GetValue(DefaultNameProperty);
		}

		/// <summary>
		/// Combined like IsPermanent: one column with true makes the handler's CanChangeName true.
		/// </summary>
		public static readonly DependencyProperty CanChangeNameProperty = DependencyProperty.RegisterAttached
			 (
				"CanChangeName",
				typeof(bool), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(false)
			 );

		public static void SetCanChangeName(DataGridColumn element, bool value)
		{
			element.SetValue(CanChangeNameProperty, value);
		}

		public static bool GetCanChangeName(DataGridColumn element)
		{
			return (bool) element.GetValue(CanChangeNameProperty);
		}

		/// <summary>
		/// A non-empty value is parsed with DigitFormat.FromString and marks the handler's format
		/// as fixed; from then on DefaultFormat is ignored for this and later columns.
		/// </summary>
		public static readonly DependencyProperty FixedFormatProperty = DependencyProperty.RegisterAttached
			 (
				"FixedFormat",
				typeof(string), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(default(string))
			 );

		public static void SetFixedFormat(DataGridColumn element, string value)
		{
			element.SetValue(FixedFormatProperty, value);
		}

		public static string GetFixedFormat(DataGridColumn element)
		{
			return (string) element.GetValue(FixedFormatProperty);
		}

		/// <summary>
		/// Applied only while the handler has no fixed format; each later column with a
		/// DefaultFormat overwrites the previous one.
		/// </summary>
		public static readonly DependencyProperty DefaultFormatProperty = DependencyProperty.RegisterAttached
			 (
				"DefaultFormat",
				typeof(string), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(default(string))
			 );

		public static void SetDefaultFormat(DataGridColumn element, string value)
		{
			element.SetValue(DefaultFormatProperty, value);
		}

		public static string GetDefaultFormat(DataGridColumn element)
		{
			return (string) element.GetValue(DefaultFormatProperty);
		}

		/// <summary>
		/// Defaults to true. While true, ColumnHandlers sets the handler's HaveFormat from whether
		/// the column has a non-null Format value; false leaves the column out of that check.
		/// </summary>
		public static readonly DependencyProperty HaveFormatProperty = DependencyProperty.RegisterAttached
			 (
				"HaveFormat",
				typeof(bool),
				typeof(ColumnHandlerProps),
				new PropertyMetadata(true)
			 );

		public static void SetHaveFormat(DataGridColumn element, bool value)
		{
			element.SetValue(HaveFormatProperty, value);
		}

		public static bool GetHaveFormat(DataGridColumn element)
		{
			return (bool) element.GetValue(HaveFormatProperty);
		}

		public static readonly DependencyProperty HaveErrorRoundProperty = DependencyProperty.RegisterAttached
			 (
				"HaveErrorRound",
				typeof(bool), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(false)
			 );

		public static void SetHaveErrorRound(DataGridColumn element, bool value)
		{
			element.SetValue(HaveErrorRoundProperty, value);
		}

		public static bool GetHaveErrorRound(DataGridColumn element)
		{
			return (bool) element.GetValue(HaveErrorRoundProperty);
		}

		/// <summary>
		/// Defaults to true. A false value, like a Collapsed column, turns the handler's IsVisible
		/// off, and ColumnHandlers never turns it back on.
		/// </summary>
		public static readonly DependencyProperty DefaultVisibleProperty = DependencyProperty.RegisterAttached
			 (
				"DefaultVisible",
				typeof(bool), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(true)
			 );

		public static void SetDefaultVisible(this DataGridColumn element, bool value)
		{
			element.SetValue(DefaultVisibleProperty, value);
		}

		public static bool GetDefaultVisible(DataGridColumn element)
		{
			return (bool) element.GetValue(DefaultVisibleProperty);
		}

		public static readonly DependencyProperty IsPermanentHideProperty = DependencyProperty.RegisterAttached
			 (
				"IsPermanentHide",
				typeof(bool), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(false)
			 );

		public static void SetIsPermanentHide(DataGridColumn element, bool value)
		{
			element.SetValue(IsPermanentHideProperty, value);
		}

		public static bool GetIsPermanentHide(DataGridColumn element)
		{
			return (bool) element.GetValue(IsPermanentHideProperty);
		}

		/// <summary>
		/// The ColumnHandler a column belongs to; ColumnHandlers.GetFrom reads it to list a grid's
		/// distinct handlers. Its default is null.
		/// </summary>
		public static readonly DependencyProperty ColumnHandlerProperty = DependencyProperty.RegisterAttached
			 (
				"ColumnHandler",
				typeof(ColumnHandler), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(default(string))
			 );

		public static void SetColumnHandler(DataGridColumn element, ColumnHandler value)
		{
			element.SetValue(ColumnHandlerProperty, value);
		}

		public static ColumnHandler GetColumnHandler(this DataGridColumn element)
		{
			return (ColumnHandler) element.GetValue(ColumnHandlerProperty);
		}

		/// <summary>
		/// Set by ColumnHandlers to the grid in whose Columns the keyed column was found.
		/// </summary>
		public static readonly DependencyProperty DataGridProperty = DependencyProperty.RegisterAttached
			 (
				"DataGrid",
				typeof(DataGrid), 
				typeof(ColumnHandlerProps),
				new PropertyMetadata(default(string))
			 );

		public static void SetDataGrid(this DataGridColumn element, DataGrid value)
		{
			element.SetValue(DataGridProperty, value);
		}

		public static DataGrid GetDataGrid(DataGridColumn element)
		{
			return (DataGrid) element.GetValue(DataGridProperty);
		}
	}
}
