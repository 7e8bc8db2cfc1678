/*
 * Contract for a named handler that, given the stack of open element names and a new child name,
 * returns one of three ElementHandlerResult values.
 */
using CalnoVia.Utility;

namespace HtmlToXml;

internal enum ElementHandlerResult
{
    Continue,
    CloseElement,
    CloseElementAndBreak
}

internal interface IElementHandler
{
    string Name { get; }

    ElementHandlerResult AddChild(StackArray<string> openElements, string childName);
}
