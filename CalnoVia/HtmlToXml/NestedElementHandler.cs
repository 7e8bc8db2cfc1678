using System;
using CalnoVia.Utility;

namespace HtmlToXml
{
  /// <summary>
  /// Decides what happens to this element when a child opens: it is closed when the child is in
  /// closers, unless an element in parents is open closer to the top of the stack.
  /// </summary>
  internal class NestedElementHandler : IElementHandler
  {
    private readonly string[] peers;
    private readonly string[] parents;
    private readonly string[] closers;

    public NestedElementHandler(string elementName, string[] peers, string[] parents, string[] closers)
    {
      Name = elementName;
      this.peers = peers;
      this.parents = parents;
      this.closers = closers;
    }

    public string Name { get; }

    //
    // "openElements" has the element we MIGHT BE contained in 
    //
    public ElementHandlerResult AddChild(StackArray<string> openElements, string childName)
    {
      // is the child just a regular element?
      if (Array.IndexOf(closers, childName) == -1)
        return ElementHandlerResult.Continue;

      // search backward through the elements we're inside
      // for a disqualifying parent or a valid parent peer
      for (int i = openElements.Count; i > 0; i--)
      {
        // Names are matched exactly with Array.IndexOf; a parents match found before this
        // element's own name leaves it open.
        string parent = openElements[i - 1];

        // disqualifying parent type
        if (Array.IndexOf(parents, parent) != -1)
          return ElementHandlerResult.Continue;

        // qualified parent! (the "breaker" is closed)
        if (parent.Equals(Name))
          break;
      }

      // 1) we have a closing element and its peer (e.g. 'h1')
      if (Array.IndexOf(closers, childName) != -1)
      {
        // qualified close-peer! (we're already in it)
        if (Array.IndexOf(peers, childName) != -1)
          return ElementHandlerResult.CloseElementAndBreak;

        // qualified close-type!
        return ElementHandlerResult.CloseElement;
      }

      // not sure why we'd get here, since that means our list of closers is wrong
      return ElementHandlerResult.Continue;
    }
  }
}
