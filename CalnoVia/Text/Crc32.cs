namespace CalnoVia.Text;

/// <summary>
/// IEEE CRC-32 (the zip and Ethernet polynomial) of a byte array.
/// </summary>
public static class Crc32
{
    public static uint Compute(byte[] bytes)
    {
        return System.IO.Hashing.Crc32.HashToUInt32(bytes);
    }
}
