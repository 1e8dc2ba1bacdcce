/*
 * String text box that filters typed characters by regex; any text parses as itself.
 */
namespace Welnovel.Reference.Dialog.Controls
{
	public class ChemicalFormulaTextBox : CustomTextBox<string>
	{
		public ChemicalFormulaTextBox() : base("^[0-9A-Za-z-=≡]$")
		{
		}

		protected override bool TryParse(out string val)
		{
			val = Text;
			return true;
		}
	}
}
