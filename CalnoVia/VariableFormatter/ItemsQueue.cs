/*
 * Walks a fixed list of emitters with a cursor. Pop returns items in order and Reset restarts at
 * the first one. Jump moves the cursor to a given index. Pop past the end and Jump to an index at
 * or beyond Count both throw FormatterException.
 */
using System.Diagnostics;

namespace CalnoVia.VariableFormatter;

[DebuggerDisplay("ItemQueue, next={next}/{items.Count}")]
public sealed class ItemsQueue
{
    private const string kErrorNoItemToPop = "No item to pop";

    private readonly List<IEmitter> _items;
    private int _next;

    public ItemsQueue( List<IEmitter> items )
    {
        _items = items;
        Reset();
    }

    public void Reset()
    {
        _next = 0;
    }

    public IEmitter Pop()
    {
        if ( _next < _items.Count )
        {
            return _items[_next++];
        }

        throw new FormatterException( kErrorNoItemToPop );
    }

    public void Jump( int index )
    {
        if ( index < _items.Count )
        {
            _next = index;
            return;
        }

        throw new FormatterException( kErrorNoItemToPop );
    }
}
