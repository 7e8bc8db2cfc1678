/// <summary>
/// The kind of a collection element, read from its "u" value.
/// </summary>
enum OraTemplateType
{
    Text,
    AutoType,
    Property,
}
