/*
 * Validates tree-node ids: AssertId calls AssertionTools.AssertString, then throws
 * ExceptionNotSupported for ids longer than 100 characters, so 100 passes and 101 fails.
 */
namespace Welnovel.Analytic31.UserControls.Classes {
    public static class TreeNodeAssertions {
        const int DefaultMaxLength = 100;

        private static void AssertLength(string id, int maxLength) {
            AssertionTools.AssertString(id);
            if (id.Length > maxLength)
                throw new ExceptionNotSupported("Длина идентификатора не может превышать " + maxLength + " символа.");
        }

        public static void AssertId(string id) {
            AssertLength(id, DefaultMaxLength);
        }
    }
}
