using System;
using System.Text;

/// <summary>
/// CRC-32 of the UTF-8 text: equal texts give equal numbers in every process, so the number
/// can be kept in an ICHECKSUM column and compared later.
/// </summary>
public static class Checksum
{
    public static uint UintValue(string v)
    {
        uint crc = 0xFFFFFFFF;
        foreach (byte b in Encoding.UTF8.GetBytes(v))
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
        }
        return ~crc;
    }

    public static int Value(string v)
    {
        return unchecked((int)UintValue(v));
    }
}
