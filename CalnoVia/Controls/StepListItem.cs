/*
 * Holds one step's title, subtitle and selection flag for a StepList; changing the title or
 * subtitle repaints the owning list, but setting Selected does not repaint it.
 */
using System.Windows.Forms.Design;

namespace CalnoVia.Controls
{
    public class StepListItem
    {
        private string _title;
        private string _subTitle;

        public StepListItem(StepList owner, string title, string subTitle)
        {
            Owner = owner;
            _title = title;
            _subTitle = subTitle;
        }

        public StepList Owner { get; }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                // Owner must be non-null here, or this setter throws.
                Owner.Invalidate();
            }
        }

        public string SubTitle
        {
            get => _subTitle;
            set
            {
                _subTitle = value;
                Owner.Invalidate();
            }
        }

        public bool Selected { get; set; }
    }
}
