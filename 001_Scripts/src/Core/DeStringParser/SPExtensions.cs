/*
 * Appends the characters of str from continueFromIndex through toIndex, inclusive, and leaves
 * continueFromIndex at toIndex + 1. Nothing is appended when toIndex is below the start index.
 */
using System.Text;

namespace DG.Outspoken.Core.DeStringParser
{
    internal static class SPExtensions
    {
        public static void MoveTo(this StringBuilder strb, string str, ref int continueFromIndex, int toIndex)
        {
            while (continueFromIndex <= toIndex)
            {
                strb.Append(str[continueFromIndex]);
                ++continueFromIndex;
            }
        }
    }
}
