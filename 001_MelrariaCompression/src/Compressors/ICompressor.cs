/*
 * Both implementations turn text into bytes and back, and return failures inside the result
 * objects rather than throwing them.
 */
using Melraria.Compression.Results;

namespace Melraria.Compression.Compressors
{
    public interface ICompressor
    {
        CompressionResult Compress(string input);

        DecompressionResult Decompress(byte[] input);
    }

}
