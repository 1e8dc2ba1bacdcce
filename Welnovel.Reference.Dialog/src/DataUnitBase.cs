using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welnovel.Reference.Dialog
{
	/// <summary>
	///   Базовый пользовательский элемент управления. Нужен для определения области, в которой можно запрашивать свойства зависимостей и маршрутизированные события по отношению к родительскому элементу.
    /// </summary>
    public class DataUnitBase : UserControl
    {
		#region Public properties

		/// <summary>
		///   Description property.
		/// </summary>
		public static readonly DependencyProperty DescriptionProperty =
			DependencyProperty.Register("Description", typeof (string), typeof (DataUnitBase),
			                            new FrameworkPropertyMetadata("Description"));

		/// <summary>
		///   Text displayed in front of value control.
		/// </summary>
		public string Description
		{
			get { return (string) GetValue(DescriptionProperty); }
			set { SetValue(DescriptionProperty, value); }
		}

		/// <summary>
		///   Value property.
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof (object), typeof (DataUnitBase), new FrameworkPropertyMetadata(null,FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		///   Текущее значение
		/// </summary>
		public object Value
		{
            get { return GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		/// <summary>
		///   ValueTemplate property.
		/// </summary>
		public static readonly DependencyProperty ValueTemplateProperty =
			DependencyProperty.Register("ValueTemplate", typeof (DataTemplate), typeof (DataUnitBase),
			                            new FrameworkPropertyMetadata(new DataTemplate(), ValueTemplateChangedCallback));

		private static void ValueTemplateChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		    var unitBase = (DataUnitBase) d;
		    var template = unitBase.ValueTemplate;
		    var templateContent = template.Template;
		}

	    /// <summary>
		///   Template for value to be set.
		/// </summary>
		public DataTemplate ValueTemplate
		{
			get { return (DataTemplate) GetValue(ValueTemplateProperty); }
			set { SetValue(ValueTemplateProperty, value); }
		}

		/// <summary>
		///   IsReadOnly property.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty =
			DependencyProperty.Register("IsReadOnly", typeof (bool), typeof (DataUnitBase), new FrameworkPropertyMetadata(false, IsReadOnlyChangedCallback));

		/// <summary>
		///   IsReadOnly property.
		/// </summary>
		public bool IsReadOnly
		{
			get { return (bool) GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		private static void IsReadOnlyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Runs on every later change of IsReadOnly; the first value is applied by the Loaded
			// handler, because before loading the visual tree may still be empty.
			ReadOnlyChange(d, (bool)e.NewValue);
		}
		#endregion

		#region Loaded event handler

		/// <summary>
		/// DataUnitBase constructor.
		/// </summary>
		public DataUnitBase()
		{
			Loaded += DataUnitLoaded;
		}

		/// <summary>
		///   Событие, возникающее при загрузке страницы. Используется для инициализации IsReadOnly текущего пользовательского элемента и его дочерних элементов.
		/// </summary>
		/// <param name="sender">An instance of DataUnitBase.</param>
		/// <param name="e">RoutedEventArgs.</param>
		private void DataUnitLoaded(object sender, RoutedEventArgs e)
		{
			// Reapplies the current flag once the template's children exist, so a value set in
			// XAML before loading also reaches the inner controls.
			ReadOnlyChange(this, (bool) GetValue(IsReadOnlyProperty));
		}

		#endregion

		/// <summary>
		/// Процедура смены элементов управления на только-для-чтения.
		/// </summary>
		/// <param name="d">Зависимый объект.</param>
		/// <param name="isReadOnly">Признак "Только для чтения"?</param>
		protected static void ReadOnlyChange(DependencyObject d, bool isReadOnly)
		{
			var dataUnitBase = d as DataUnitBase;
			// Only a DataUnitBase is walked; any other object passed in is left alone.
			if (dataUnitBase == null)
			{
				return;
			}
			// The walk covers the whole visual subtree, nested DataUnitBase controls included, so
			// an outer read-only setting also overrides the inner ones.
			foreach (UIElement ui in FindVisualChildren<UIElement>(dataUnitBase))
			{
				// Buttons have no IsReadOnly property, so they are disabled instead; a button
				// therefore follows the flag through IsEnabled.
				if (ui is Button)
				{
					ui.IsEnabled = !isReadOnly;
				}

				// Any control with a public writable IsReadOnly property is switched by
				// reflection, whatever its type, for example TextBox, ComboBox or DataGrid.
				var readOnly = ui.GetType().GetProperty("IsReadOnly");
				if (readOnly == null)
				{
					continue;
				}
				if (readOnly.CanWrite)
				{
					readOnly.SetValue(ui, isReadOnly, null);
				}
			}
		}

		/// <summary>
		/// Нахождение элементов управления-детей.
		/// </summary>
		/// <typeparam name="T">Тип элемента управления.</typeparam>
		/// <param name="depObj">Зависимый объект.</param>
		/// <returns>Все дочерние элементы управления.</returns>
		public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
		{
			if (depObj != null)
			{
				// Depth-first and pre-order: each child is yielded before its own descendants. The
				// iterator is lazy, so the tree is read as the caller enumerates it.
				for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
				{
					var child = VisualTreeHelper.GetChild(depObj, i);
					if (child != null && child is T)
					{
						yield return (T)child;
					}

					foreach (T childOfChild in FindVisualChildren<T>(child))
					{
						yield return childOfChild;
					}
				}
			}
		}
    }
}
