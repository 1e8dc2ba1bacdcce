/*
 * Combo box that lists every project from ProjectManager and shows each one by its short name. The
 * list is read and copied once at initialization, so projects created later appear only in boxes
 * built after that. All boxes share one lazily built template whose TextBlock binds to the item
 * itself and formats it through ProjectConverter.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Welnovel.Chromatogram.Project;
using Welnovel.Controls.Common;

namespace Welnovel.Analytic31.UserControls.Controls.ProjectControls
{
	public class ProjectComboBox : ComboBox
	{
		protected override void OnInitialized(System.EventArgs e)
		{
			base.OnInitialized(e);
			ItemsSource = ProjectManager.GetAllProjects().ToList();
			ItemTemplate = DataTemplate;
		}

		private static DataTemplate _dataTemplate;

		public static DataTemplate DataTemplate
		{
			get
			{
				// ReSharper disable HeuristicUnreachableCode

				if (_dataTemplate != null) return _dataTemplate;

				var ft = new FrameworkElementFactory(typeof(TextBlock));
				ft.SetValue(TextBlock.TextProperty, new Binding { Converter = ProjectConverter.Instance});

				_dataTemplate = new DataTemplate {VisualTree = ft};

				return _dataTemplate;

				// ReSharper restore HeuristicUnreachableCode
			}
		}
	}

	/// <summary>
	/// Turns a project path into its short name; a value that is not a string reaches
	/// GetShortProjectName as null.
	/// </summary>
	internal class ProjectConverter : ValueConverter
	{
		private static ProjectConverter _instance;

		public static ProjectConverter Instance
		{
			get { return _instance ?? (_instance = new ProjectConverter()); }
		}

		public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return ProjectManager.GetShortProjectName(value as string);
		}
	}
}
