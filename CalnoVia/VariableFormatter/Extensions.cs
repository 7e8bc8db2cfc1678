using System;
using System.Text;

namespace CalnoVia.VariableFormatter
{
    /// <summary>
    /// Only when the first appended character is punctuation does the seam get inspected.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Adjust the contents of a StringBuilder at a position where appended text is adjacent
        /// to existing content.  An extension procedure.
        /// </summary>
        /// <param name="sb">A StringBuilder object</param>
        /// <param name="seamPosition">An integer position in the StringBuilder</param>
        /// <param name="seamHandler">An IPunctuationHandler</param>
        public static void AdjustSeamPunctuation(this StringBuilder sb, int seamPosition, IPunctuationHandler seamHandler)
        {
            // If the first character of the appended text is not exactly an item that calls for
            // taking action about the seam...
            if (!seamHandler.IsPunctuation(sb[seamPosition])) return;

            // Adjust seamPosition to be sensitive to the other character on the left of the seam.
            int seamCharacterCount = 0;
            // Spaces before the seam are counted so they can be removed. For example, "end ,"
            // gives one space, and KeepBoth yields "end,".
            int firstSeamPosition = seamPosition;
            while ((seamPosition > 0) && (sb[seamPosition - 1] == ' '))
            {
                seamPosition--;
                seamCharacterCount++;
            }

            // Don't do anything if the position is at the start of the line.
            if (seamPosition <= 0) return;

            // Figure out what to do.
            switch (seamHandler.GetAction(sb[seamPosition - 1], sb[firstSeamPosition]))
            {
                case SeamAction.KeepBoth: // Keep both things, remove any intervening white space.
                    sb.Remove(seamPosition, seamCharacterCount);
                    break;
                case SeamAction.KeepLeft: // Remove the 2nd thing, and any intervening white space.
                    // The extra 1 removes the new punctuation mark at the seam.
                    sb.Remove(seamPosition, seamCharacterCount + 1);
                    break;
                case SeamAction.KeepRight: // Remove the 1st thing, and any intervening white space.
                    // Starts one left to drop the earlier character along with the spaces.
                    sb.Remove(seamPosition - 1, seamCharacterCount + 1);
                    break;
                case SeamAction.KeepNeither: // Remove both things and any white space
                    sb.Remove(seamPosition - 1, seamCharacterCount + 2);
                    break;
                default:
                    throw new ArgumentException("Unexpected SeamAction");
            }
            return;
        }
    }
}
