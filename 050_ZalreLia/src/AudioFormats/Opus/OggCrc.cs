/*
 * Computes a table-driven, MSB-first CRC-32 with polynomial 0x04C11DB7, no reflection and no final
 * XOR; passing an earlier result as crc continues it over the next chunk.
 */
using System;

namespace ZalreLia.AudioFormats.Opus;

public static class OggCrc
{
    static uint[] CreateTable()
    {
        var table=new uint[256];
        for(uint b=0;b<256;b++)
        {
            var r=b << 24;
            for(var i=0;i<8;i++)r=(r&0x80000000)!=0?(r << 1)^0x04c11db7:r << 1;
            table[b]=r;
        }
        return table;
    }
    static readonly uint[] Table=CreateTable();
    public static uint Compute(ReadOnlySpan<byte>data,uint crc=0)
    {
        foreach(var b in data)crc=(crc << 8)^Table[((int)(crc>>>24)^b)];
        return crc;
    }
}
