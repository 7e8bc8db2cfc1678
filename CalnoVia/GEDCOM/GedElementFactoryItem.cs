/*
 * Pairs the element class chosen by a factory rule with the rule itself, so created elements can
 * keep their rule.
 */
using System;
using System.Diagnostics;

namespace CalnoVia.GEDCOM;

public class GedElementFactoryItem
{
    private Type? _elementType;
    public Type? ElementType
    {
        [DebuggerStepThrough]
        get => _elementType;
        set => _elementType = value;
    }

    private GedcomLoaderRule _rule;
    public GedcomLoaderRule Rule
    {
        [DebuggerStepThrough]
        get => _rule;
        set => _rule = value;
    }

    public GedElementFactoryItem(Type? elementType, GedcomLoaderRule rule)
    {
        _elementType = elementType;
        _rule = rule;
    }
}
