/*
 * Stores a fixed number of booleans packed eight per byte, with Or, And and XOr combining another
 * array into this one in place.
 */
using System;

namespace CalnoVia.Utility;

public class BooleanBitArray
{
    private const int kBitsPerByte = 8;
    private readonly int _lengthInBytes;
    private readonly byte[] _values;

    public BooleanBitArray(int length)
    {
        Length = length;
        _lengthInBytes = OtherExtensions.RoundUpToMultiple(length, kBitsPerByte) / kBitsPerByte;
        _values = new byte[_lengthInBytes];
    }

    /// <summary>
    /// Copies the bytes into a new array, so later changes to either instance do not affect the
    /// other.
    /// </summary>
    public BooleanBitArray(BooleanBitArray other)
    {
        _lengthInBytes = other._lengthInBytes;
        _values = new byte[_lengthInBytes];
        other._values.CopyTo(_values, 0);
        Length = other.Length;
    }

    public int Length { get; private set;}

    public bool this[int index] 
    {
        get
        {
            // Index 13 lives in byte 1 at bit 5, mask 0x20. Integer division truncates toward
            // zero, so index -1 gives byte 0 and needs the separate negative check.
            int valueIndex = index / kBitsPerByte;
            // The bound is whole bytes, not Length, so indices past Length inside the last byte
            // read and write normally. Out-of-range reads return false, while writes throw.
            if (valueIndex >= _lengthInBytes || index < 0)
            {
                return false;
            }
            int bitIndex = index % kBitsPerByte;
            byte mask = (byte)(1 << bitIndex);
            return (_values[valueIndex] & mask) != 0;
        }
        set
        {
            int valueIndex = index / kBitsPerByte;
            if (valueIndex >= _lengthInBytes || index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            int bitIndex = index % kBitsPerByte;
            byte mask = (byte)(1 << bitIndex);
            if (value)
            {
                _values[valueIndex] |= mask;
            }
            else
            {
                _values[valueIndex] &= (byte)~mask;
            }
        }
    }

    public void Or(BooleanBitArray other)
    {
        // Only bytes that both arrays have are combined. Bytes beyond the shorter array keep their
        // values, even for And.
        int least = Math.Min(_lengthInBytes, other._lengthInBytes);
        for (int index = 0; index < least; index++)
        {
            _values[index] |= other._values[index];
        }
    }

    public void And(BooleanBitArray other)
    {
        int least = Math.Min(_lengthInBytes, other._lengthInBytes);
        for (int index = 0; index < least; index++)
        {
            _values[index] &= other._values[index];
        }
    }

    public void XOr(BooleanBitArray other)
    {
        int least = Math.Min(_lengthInBytes, other._lengthInBytes);
        for (int index = 0; index < least; index++)
        {
            _values[index] ^= other._values[index];
        }
    }
}
