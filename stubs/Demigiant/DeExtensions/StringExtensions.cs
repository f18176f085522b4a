// Stand-in for DG.DeExtensions string extensions (Demigiant DeExtensions): the string checks the project calls.
namespace DG.DeExtensions
{
    public static class StringExtensions
    {
        /// <summary>True if the string is null or empty (or, when considerWhitespaceEmpty is set, only whitespace)</summary>
        public static bool IsNullOrEmpty(this string s, bool considerWhitespaceEmpty = false)
        {
            return considerWhitespaceEmpty ? string.IsNullOrWhiteSpace(s) : string.IsNullOrEmpty(s);
        }
    }
}
