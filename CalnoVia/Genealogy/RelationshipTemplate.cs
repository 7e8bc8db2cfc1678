/*
 * Holds a relationship phrase as up to three template strings and turns them into emitter lists on
 * first use. GetTemplate compiles all of them with the given parser once. It then returns the
 * female or male list by the person's gender code, and the shared list for any other code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CalnoVia.VariableFormatter;

namespace CalnoVia.Genealogy;

public sealed class RelationshipTemplate
{
    public RelationshipTemplate(string allTemplate, string? femaleTemplate, string? maleTemplate)
    {
        this.allTemplate = allTemplate;
        this.femaleTemplate = femaleTemplate;
        this.maleTemplate = maleTemplate;
    } // public RelationshipTemplate(string, string?, string?)

    /// <summary>
    /// The parser is used only on the first call; later calls return the lists already built.
    /// 'F'/'f' and 'M'/'m' choose by gender.
    /// </summary>
    public List<IEmitter> GetTemplate(IParser parser, Person person)
    {
        if (all == null)
            CompileTemplates(parser);

        List<IEmitter> list;
        switch (person.Gender)
        {
            case 'F':
            case 'f':
                list = female!;
                break;
            case 'M':
            case 'm':
                list = male!;
                break;
            default:
                list = all;
                break;
        } // switch

        return list;
    } // public List<IEmitter> GetTemplate(IParser, Person)

    [MemberNotNull(nameof(all))]
    private void CompileTemplates(IParser parser)
    {
        if (all != null)
            return;

        all = parser.ParseFormat(allTemplate!);
        // Each source string is cleared once parsed, leaving only the compiled lists here.
        allTemplate = null;

        // A null or empty gendered template reuses the shared list instead of being parsed.
        female = string.IsNullOrEmpty(femaleTemplate) ? all : parser.ParseFormat(femaleTemplate);
        femaleTemplate = null;

        male = string.IsNullOrEmpty(maleTemplate) ? all : parser.ParseFormat(maleTemplate);
        maleTemplate = null;
    } // private void CompileTemplates(IParser)

    private string? allTemplate;

    private List<IEmitter>? all;
    private string? femaleTemplate;
    private List<IEmitter>? female;
    private string? maleTemplate;
    private List<IEmitter>? male;
} // public sealed class RelationshipTemplate

public class RelationshipTemplateException : Exception
{
    public RelationshipTemplateException()
    {
    } // public RelationshipTemplateException()

    public RelationshipTemplateException(string message)
        : base(message)
    {
    } // End RelationshipTemplateException(string)

    public RelationshipTemplateException(string message, Exception inner)
        : base(message, inner)
    {
    } // End RelationshipTemplateException(string, Exception)
} // End class RelationshipTemplateException : Exception
