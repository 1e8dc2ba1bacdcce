using System.Windows.Controls;

namespace Welnovel.Analytic31.UserControls.SetupControls.Table
{
	/// <summary>
	/// Логика взаимодействия для FormatEdit.xaml
	/// </summary>
	public partial class FormatEdit : UserControl
	{
		/// <summary>
		/// Pure view; editing is done entirely by bindings in the markup.
		/// </summary>
		public FormatEdit()
		{
			InitializeComponent();
		}
	}
}
