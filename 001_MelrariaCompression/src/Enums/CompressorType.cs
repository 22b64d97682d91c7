/*
 * Keys for CompressorFactory. Lz4 is implicitly 2, and 0 names no compressor.
 */
namespace Melraria.Compression.Enums
{
    public enum CompressorType
    {
        MozLz4 = 1,

        Lz4
    }
}
