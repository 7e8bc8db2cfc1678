namespace CalnoVia.Genealogy;

public static class TextHandlerUtility
{
    // Returns "for person #N" and, when the context also carries a tag, "(TypeName)"; otherwise empty.
    public static string GetPersonTagContext(CalnoVia.VariableFormatter.IVariableDispatcher dispatcher)
    {
        // Stays empty when the context has no subject, so callers can append the result to a
        // message unconditionally.
        string context = string.Empty;

        if (dispatcher.AppContext is ISubject subject && subject.Subject != null)
        {
            // The "N0" format adds group separators, so person 12345 reads "#12,345" under an
            // English culture.
            context = " for person #" + subject.Subject.ID.ToString("N0");

            // The tag suffix is only added after a subject was found; a tag without a subject
            // yields an empty string.
            if (dispatcher.AppContext is ITag tag && tag.Tag != null)
            {
                context += " (" + tag.Tag.TagType.Name + ")";
            }
        }

        return context;
    }
}
