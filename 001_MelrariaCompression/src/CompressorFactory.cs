/*
 * Maps each CompressorType to one compressor instance created once in the static constructor.
 * GetCompressor gives every caller that same shared instance rather than a new one.
 */
using System.Collections.Generic;
using Melraria.Compression.Compressors;
using Melraria.Compression.Enums;

namespace Melraria.Compression
{
    public class CompressorFactory
    {
        private static readonly Dictionary<CompressorType, ICompressor> AvailableCompressors;

        static CompressorFactory()
        {
            AvailableCompressors = new Dictionary<CompressorType, ICompressor>();
            AvailableCompressors.Add(CompressorType.Lz4, new Lz4Compressor());
            AvailableCompressors.Add(CompressorType.MozLz4,new Mozlz4Compressor());
        }

        public static ICompressor GetCompressor(CompressorType type)
        {
            // The dictionary indexer throws KeyNotFoundException for a type that has no entry,
            // such as the unnamed value 0.
            return AvailableCompressors[type];
        }
    }
}
