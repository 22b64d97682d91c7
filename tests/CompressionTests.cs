/*
 * Checks the two compressors from CompressorFactory against each other and on edge inputs. Both
 * write the same 12-byte header: the magic "mozLz40\0" and then a four-byte length, low byte
 * first. Each can read the other's output, and text survives round trips. Empty input gives failed
 * results, and the MozLz4 reader rejects data without the magic.
 */
using System.Linq;
using System.Text;
using Melraria.Compression;
using Melraria.Compression.Enums;
using Xunit;

namespace Melraria.Tests
{
    public class CompressionTests
    {
        /// <summary>
        /// The text is ASCII and shorter than 256 characters, so (byte)Text.Length is its full byte
        /// count and fits in the header's first length byte.
        /// </summary>
        const string Text = "The quick brown fox jumps over the lazy dog; the quick brown fox jumps again.";

        [Theory]
        [InlineData(CompressorType.Lz4)]
        [InlineData(CompressorType.MozLz4)]
        public void RoundTripWritesTheMozLz4Layout(CompressorType type)
        {
            var compressor = CompressorFactory.GetCompressor(type);

            var compressed = compressor.Compress(Text);

            Assert.True(compressed.HasSucceeded, compressed.ExceptionThrown?.ToString());
            // For this 77-character text the expected prefix is the eight magic bytes followed by
            // 77, 0, 0, 0.
            Assert.Equal(Encoding.UTF8.GetBytes("mozLz40\0").Concat(new byte[] { (byte)Text.Length, 0, 0, 0 }),
                compressed.Content.Take(12));
            var decompressed = compressor.Decompress(compressed.Content);
            Assert.True(decompressed.HasSucceeded, decompressed.ExceptionThrown?.ToString());
            Assert.Equal(Text, decompressed.Content);
        }

        [Theory]
        [InlineData(CompressorType.Lz4, CompressorType.MozLz4)]
        [InlineData(CompressorType.MozLz4, CompressorType.Lz4)]
        public void EachReadsTheOthersOutput(CompressorType writer, CompressorType reader)
        {
            // HasSucceeded isn't checked here; a failed compress gives empty Content, which would
            // show up as a mismatch in the next assertion.
            var compressed = CompressorFactory.GetCompressor(writer).Compress(Text);

            Assert.Equal(Text, CompressorFactory.GetCompressor(reader).Decompress(compressed.Content).Content);
        }

        [Theory]
        [InlineData(CompressorType.Lz4)]
        [InlineData(CompressorType.MozLz4)]
        public void RoundTripKeepsNonAsciiAndLargeRepetitiveText(CompressorType type)
        {
            // The mixed-script string checks that characters needing several bytes come back
            // intact.
            var compressor = CompressorFactory.GetCompressor(type);

            // 16 MiB of one letter needs the header's fourth length byte and far more than ten
            // times the compressed size.
            foreach (var text in new[] { "Grüße, 你好 ✓", new string('a', 1 << 24) })
                Assert.Equal(text, compressor.Decompress(compressor.Compress(text).Content).Content);
        }

        [Theory]
        [InlineData(CompressorType.Lz4)]
        [InlineData(CompressorType.MozLz4)]
        public void EmptyInputGivesFailedResults(CompressorType type)
        {
            var compressor = CompressorFactory.GetCompressor(type);

            var compressed = compressor.Compress("");
            // Both directions are tried on empty input: Compress gets an empty string and
            // Decompress an empty array.
            var decompressed = compressor.Decompress(new byte[0]);

            // A failed result still has non-null Content: an empty array from Compress and an
            // empty string from Decompress.
            Assert.False(compressed.HasSucceeded);
            Assert.Empty(compressed.Content);
            Assert.False(decompressed.HasSucceeded);
            Assert.Equal("", decompressed.Content);
        }

        [Fact]
        public void MozLz4RefusesBytesWithoutTheMagic()
        {
            var compressed = CompressorFactory.GetCompressor(CompressorType.Lz4).Compress(Text).Content;
            // Only the first magic byte is changed, so the rest of the stream is still valid
            // compressor output.
            compressed[0] = (byte)'X';

            Assert.False(CompressorFactory.GetCompressor(CompressorType.MozLz4).Decompress(compressed).HasSucceeded);
        }
    }
}
