/*
 * Lends shared, reusable StringBuilder instances and takes them back cleared; each builder
 * obtained with Get should be passed to Return once and not used afterward.
 */
using Microsoft.Extensions.ObjectPool;
using System.Text;

namespace CalnoVia.Text;

public static class StringBuilderPool
{
  private static readonly DefaultObjectPoolProvider _provider = new();
  /// <summary>
  /// New builders start at capacity 256, and the pool policy discards any returned builder whose
  /// capacity has grown past 4096.
  /// </summary>
  private static readonly ObjectPool<StringBuilder> _pool = _provider.CreateStringBuilderPool(256, 4096);

  public static StringBuilder Get(int capacity)
  {
    var sb = _pool.Get();
    if (sb.Capacity < capacity)
    {
      sb.EnsureCapacity(capacity);
    }
    return sb;
  }
  public static StringBuilder Get() => _pool.Get();
  public static void Return(StringBuilder? sb)
  {
    if (sb is null) return;
    sb.Clear();
    _pool.Return(sb);
  }
}
