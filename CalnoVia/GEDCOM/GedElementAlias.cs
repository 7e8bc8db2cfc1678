using CalnoVia.Text;


namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// Processes a GEDCOM ALIAS element. Which might be a link to a person or a different name.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("GedElementAlias {Tag,nq} {val,nq}")]
    public class GedElementAlias : GedElement
    {
        /// <inheritdoc/>
        public override bool AddToParent()
        {
            // This element is never kept; Loaded puts a link or name element in its place under
            // the same parent.
            return false;
        }

        /// <summary>
        /// Invoked in GEDCOM post-load processing.
        /// </summary>
        public override void Loaded ()
        {
            // A pointer value is treated as a link to another person, any other value as an
            // alternate name.
            if (this.ValueIsPointer ())
            {
                var newElement = new GedElementLinkAsEvent ();
                newElement.ReplaceElement (this);
                newElement.SetTagType(Root.GetTagType(this, "Alias", "Other"));
                newElement.Loaded ();
            }
            else
            {
                var newElement = new GedElementName ();
                newElement.ReplaceElement (this);
                newElement.SetTagType(Root.GetTagType(this, "Name-AKA", "Name"));
                newElement.Loaded ();

                // When the rule asks for it, an alias name with no surname takes the surname of
                // the person's NAME element.
                if (Rule.Attributes["surname"] == "y" && newElement.NameParts ["Surname"].IsNullOrEmpty ())
                {
                    newElement.NameParts ["Surname"] = GetPersonSurname ();
                }
            }
        }

        /// <summary>
        /// Gets the surname from the parent's NAME element, if any.
        /// </summary>
        private string GetPersonSurname()
        {
	        return Parent?.GetSingleChild ("NAME")
				           is GedElementName genElem ? genElem.NameParts ["Surname"] : string.Empty;
        }
    }


}
