using System;

namespace CalnoVia.TMG
{
    /// <summary>
    /// Represents a  parent-couple relationship in the family tree.
    /// </summary>
    internal class ParentOrCouple
    {
        private readonly TMG.TmgRelationshipRow parentRow;
        /// <summary>
        /// Stays null until AddSpouse runs, so a parent with no spouse reports a null Spouse and a
        /// null SpouseRow together.
        /// </summary>
        private TMG.TmgRelationshipRow? spouseRow;

        /// <summary>
        /// Initializes a new instance of the ParentOrCouple class with the specified parent and spouse.
        /// </summary>
        /// <remarks>Every parent must have a parent node.
        /// A spouse node is optional.</remarks>
        /// <param name="parent">The parent to associate with this couple.</param>
        /// <param name="parentRow">The row in the table that describes the relationship between the parent and the children</param>
        public ParentOrCouple(Genealogy.Person parent, TMG.TmgRelationshipRow parentRow)
        {
            // Parent and parentRow are set only here and never change afterwards, so every
            // instance has its parent row from construction on.
            this.Parent = parent;
            this.parentRow = parentRow;
        }

        /// <summary>
        /// Gets a reference to the first parent in the couple, or parent tuple.
        /// </summary>
        public Genealogy.Person Parent { get; }

        /// <summary>
        /// Gets a reference to the table entry that describes the relationship between the parent and the children.
        /// </summary>
        public TMG.TmgRelationshipRow ParentRow { get => this.parentRow; }

        /// <summary>
        /// Gets a reference to the second parent in the couple, or parent tuple.
        /// </summary>
        public Genealogy.Person? Spouse { get; private set; }

        /// <summary>
        /// Gets a reference to the table entry that describes the relationship between the two spouses.
        /// </summary>
        public TMG.TmgRelationshipRow? SpouseRow { get => this.spouseRow; private set => this.spouseRow = value; }

        /// <summary>
        /// Adds the row and person that describes the spouse to the parent, completing the couple.
        /// </summary>
        /// <param name="spouse">The person that is the spouse of the parent</param>
        /// <param name="spouseRow">The row in the table that describes the relationship between the two spouses</param>
        public void AddSpouse(Genealogy.Person spouse, TMG.TmgRelationshipRow spouseRow)
        {
            // Only the spouse is null-checked; spouseRow is stored as given. Calling this again
            // replaces both the spouse and its row, so the couple holds at most one spouse. If the
            // check throws, neither property changes, because the throw happens before either
            // assignment.
            this.Spouse = spouse ?? throw new ArgumentNullException(nameof(spouse));
            this.SpouseRow = spouseRow;
        }
    }
}
