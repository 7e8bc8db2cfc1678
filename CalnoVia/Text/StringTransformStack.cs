/*
 * Applies a lazily created stack of ICustomStringTransform objects as one chain, the most recently
 * pushed first. The inner stack exists only after the first Push. Count, Apply and enumeration
 * treat a missing stack as empty, while Peek and Pop throw InvalidOperationException.
 */
namespace CalnoVia.Text;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StringTransformStack : IEnumerable<ICustomStringTransform>
{
    /// <summary>
    /// Null until the first Push.
    /// </summary>
    private Stack<ICustomStringTransform>? transforms;

    public int Count
    {
        get { return transforms?.Count ?? 0; }
    }

    public string Apply(string s)
    {
        // With no transforms the input comes back as it was, null included.
        if (Count <= 0)
            return s;

        // Note: the C# stack move is "last in, first out", so
        // we use the stack enumeration order, rather than
        // popping each transform
        foreach (ICustomStringTransform i in transforms!)
        {
            // Example: Push(upper) then Push(wrap) makes Apply run wrap first, then upper, and
            // both stay on the stack for the next call.
            s = i.Transform(s);
        }

        return s;
    }

    public ICustomStringTransform Peek()
    {
        if (transforms == null || transforms.Count == 0)
            throw new InvalidOperationException("Peek() on null or empty StringTransformStack");

        return transforms.Peek();
    }

    public ICustomStringTransform Pop()
    {
        if (transforms == null || transforms.Count == 0)
            throw new InvalidOperationException("Pop() on null or empty StringTransformStack");

        return transforms.Pop();
    }

    public void Push(ICustomStringTransform transform)
    {
        transforms ??= [];

        transforms.Push(transform);
    }

    public IEnumerator<ICustomStringTransform> GetEnumerator()
    {
        if (transforms == null)
            return Enumerable.Empty<ICustomStringTransform>().GetEnumerator();

        return transforms.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        if (transforms == null)
            return Enumerable.Empty<ICustomStringTransform>().GetEnumerator();

        return transforms.GetEnumerator();
    }
}
