/*
 * Reads one template's name from "r" and its text from "t" of a JSON element. When "r" is missing,
 * the name falls back to a numbered default by template type. When "t" is missing, the text is
 * empty.
 */
using System.Text.Json;

sealed class CollectionTemplate
{
    public CollectionTemplate(JsonElement templateElement, OraTemplateType templateType, int index)
    {
        Index = index;
        TemplateType = templateType;

        if (templateElement.TryGetProperty("r", out var nameElement))
        {
            Name = nameElement.GetString() ?? "";
        }
        else if (TemplateType == OraTemplateType.Text)
        {
            // Index is zero-based, so the first unnamed text template becomes "Text Template 1".
            Name = "Text Template " + (Index + 1).ToString();
        }
        else
        {
            Name = "Auto Type Template " + (Index + 1).ToString();
        }

        if (templateElement.TryGetProperty("t", out var templateText))
        {
            Template = templateText.GetString() ?? "";
            return;
        }

        Template = "";
    }

    public int Index { get; }
    public string Name { get; }
    public string Template { get; }
    public OraTemplateType TemplateType { get; }
}
