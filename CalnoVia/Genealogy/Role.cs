/*
 * Describes a named role with a display label, a GEDCOM-origin flag and three sentence templates
 * chosen by gender. The shorter constructors default the label to the name and the flag to false.
 * All three templates are required members, set in an object initializer.
 */
namespace CalnoVia.Genealogy;

public sealed class Role
{
    public Role(string name, string label, bool isFromGedcom)
    {
        Name = name;
        Label = label;
        IsFromGedcom = isFromGedcom;
    }
    
    public Role(string name) : this(name, name, false)
    {
    }
    
    public Role(string name, string label) : this(name, label, false)
    {
    }

    public Role(string name, bool isFromGedcom) : this(name, name, isFromGedcom)
    {
    }
    
    public static Role NoTemplateRole(string name) => NoTemplateRole(name, name);
    
    /// <summary>
    /// All three templates share one RoleTemplate instance built on an empty string.
    /// </summary>
    public static Role NoTemplateRole(string name, string label)
    {
        var emptyTemplate = new RoleTemplate(string.Empty);
        return new Role(name, label)
        {
            AllTemplate = emptyTemplate,
            FemaleTemplate = emptyTemplate,
            MaleTemplate = emptyTemplate,
        };
    }

    public string Name { get; private set; }

    public string Label { get; set; }

    public bool IsFromGedcom { get; set; }

    public required IRoleTemplate MaleTemplate { get; set; }

    public required IRoleTemplate FemaleTemplate { get; set; }
    
    public required IRoleTemplate AllTemplate { get; set; }

    public void SetName(string name)
    {
        Name = name;
    }

    /// <summary>
    /// Only upper-case 'M' and 'F' pick a gendered template, falling back to AllTemplate when that
    /// one is null; any other character, such as 'm' or 'U', gets AllTemplate.
    /// </summary>
    public IRoleTemplate GetSentenceByGender(char gender)
    {
        IRoleTemplate sentence = gender switch
        {
            'M' => MaleTemplate ?? AllTemplate,
            'F' => FemaleTemplate ?? AllTemplate,
            _ => AllTemplate
        };

        return sentence;
    }
    
    public override string ToString() => $"Name={Name}, Label={Label}";
}
