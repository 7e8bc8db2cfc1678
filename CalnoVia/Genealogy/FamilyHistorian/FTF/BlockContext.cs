/*
 * Collects the block-level state for one line: the paragraph classes, joined by spaces, and a
 * stack of open tags whose initial size is eight.
 */
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.FamilyHistorian.FTF
{
    sealed class BlockContext
    {
        public BlockContext()
        {
            OpenTags = new StackArray<HtmlTag>(8);
        }

        public string ParagraphClass
        {
            get;
            private set;
        }

        /// <summary>
        /// Joins the classes with a space, so "a" and then "b" gives "a b". The property starts out
        /// null, so the first call just assigns.
        /// </summary>
        public void AddParagraphClass(string className)
        {
            if (!ParagraphClass.IsNullOrEmpty())
            {
                ParagraphClass = ParagraphClass + " " + className;
                return;
            }
            ParagraphClass = className;
        }

        public StackArray<HtmlTag> OpenTags
        {
            get;
            private set;
        }
    }
}
