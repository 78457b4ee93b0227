namespace GoldenEye.Common
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// A TcxID holds letters, digits and underscores, and may hold ${...} properties.
    /// </summary>
    public static class PropertyValidator
    {
        private static readonly Regex Property = new Regex(@"\$\{[^}]*\}");
        private static readonly Regex PropertyOrInvalidCharacter = new Regex(@"(\$\{[^}]*\})|\W");

        /// <summary>
        /// Returns the ID with every character dropped that a TcxID may not hold.
        /// </summary>
        public static string ValidationForSaveAndRename(string tcxId)
        {
            return PropertyOrInvalidCharacter.Replace(tcxId, match => match.Groups[1].Value);
        }

        public static bool ValidationForLoad(string tcxId)
        {
            return ValidationForSaveAndRename(tcxId) == tcxId;
        }

        public static bool DoesContainProperty(string text)
        {
            return Property.IsMatch(text);
        }

        /// <summary>
        /// Returns the first ${...} property in the text, or an empty string.
        /// </summary>
        public static string GetTopCatProperty(string text)
        {
            return Property.Match(text).Value;
        }
    }
}
