using System;
using System.Linq;

namespace GasCalculator2.Helpers
{
	/// решение вопроса "как получить из энумы её ApplicationUnit.descriptions, чтобы не "хардкодить"" взято с http://stackoverflow.com/questions/479410/enum-tostring-with-user-friendly-strings

	public static class EnumHelper
	{
		/// <summary>
		/// Takes the first DescriptionAttribute, so LocalizedDescription values resolve through
		/// resources; a member without one yields an empty string.
		/// </summary>
		public static string Description(this Enum value)
		{
			// GetField fails for values that are not a single named member, such as combined
			// flags.
			var attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(
				typeof(System.ComponentModel.DescriptionAttribute), false);

			return attributes.Any()
				? (attributes.First() as System.ComponentModel.DescriptionAttribute).Description
				: string.Empty;
		}

        /// <summary>
        /// А тут мы получим Descroption из enum'a в виде списка с ключом в виде самого ENUM
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<object, string>> GetAllValuesAndDescriptions(Type t)
        {
            if (t.IsEnum == false)
            {
                throw new ArgumentException($"{nameof(t)} должен быть типа enum");
            }

            // Keys are the boxed enum values themselves, ready for a combo box to bind
            // SelectedValue to the enum.
            return Enum.GetValues(t).Cast<Enum>().Select((e) => new System.Collections.Generic.KeyValuePair<object, string>(e, e.Description())).ToList();
        }
	}
}
