using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Welnovel.Controls.Common;

namespace Welnovel.Periphery.AS2M.UI
{
	/// <summary>
	/// Колонка, которая редактируется с помощью комбобокса.
	/// Пока использую для этого баночки.
	/// </summary>
	public class DataGridVialColumn : DataGridBaseColumn
	{
		/// <summary>
		/// The binding is built once per column and reused by every editing cell, so each combo box
		/// follows the column's current ItemsSource.
		/// </summary>
		private readonly Binding ItemsSourceBinding;

		/// <summary>
		/// Список вариантов.
		/// </summary>
		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		/// <summary>
		/// <see cref="ItemsSource"/>.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
			"ItemsSource", typeof(IEnumerable), typeof(DataGridVialColumn), new PropertyMetadata(default(IEnumerable)));

		/// <summary>
		/// Конструктор.
		/// </summary>
		public DataGridVialColumn()
		{
			// OneWay with Source set to the column itself: a later change to ItemsSource reaches
			// combo boxes that are already open, and edits never write back to the column.
			ItemsSourceBinding = new Binding("ItemsSource") { Mode = BindingMode.OneWay, Source = this };
		}

		/// <summary>
		/// Генерация элемента для отображения.
		/// </summary>
		/// <param name="cell">Ячейка.</param>
		/// <param name="dataItem">Элемент источника.</param>
		/// <returns>Элемент управления.</returns>
		protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
		{
			// The new-row placeholder gets an empty, unbound TextBlock, because binding to it
			// would fail.
			if (dataItem == CollectionView.NewItemPlaceholder) return new TextBlock();

			var tb = new TextBlock();
			SyncProperties(tb);
			ApplyStyle(false, false, tb);
			ApplyBinding(tb, TextBlock.TextProperty);
			return tb;
		}

		/// <summary>
		/// Генерация элемента для редактирования.
		/// </summary>
		/// <param name="cell">Ячейка.</param>
		/// <param name="dataItem">Элемент источника.</param>
		/// <returns>Элемент управления.</returns>
		protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
		{
			// A read-only column has no editing element, so the cell stays in display mode.
			if (IsReadOnly) return null;
			// The combo box is editable, so the cell accepts typed text as well as a choice from
			// the list.
			var cb = new ComboBox { IsEditable = true };
			SetupBorderThickness(cb);
			SyncProperties(cb);
			ApplyStyle(true, false, cb);
			ApplyBinding(cb, ItemsControl.ItemsSourceProperty, ItemsSourceBinding);
			ApplyBinding(cb, Selector.SelectedItemProperty);
			return cb;
		}

	}
}
