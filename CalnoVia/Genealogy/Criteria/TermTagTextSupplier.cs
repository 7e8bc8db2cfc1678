/*
 * Delegate that tests a person's tag text using a supplied text predicate.
 */
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria;


internal delegate bool TermTagTextSupplier(Person person, Tag tag, TextPredicate textPredicate);
