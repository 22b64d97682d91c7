/*
 * Wraps LZ4-compressed UTF-8 text in a 12-byte header: the 8 bytes of _magicNumber, then the
 * uncompressed byte count as 4 bytes. Compress builds the header with GetContentLenghtInfo and
 * appends the codec output. Decompress skips the first 12 bytes with GetPartialArray, reads the
 * count back to size its output buffer, and decodes. Exceptions on every path are caught and
 * returned inside the result objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Melraria.Compression.Results;
using LZ4;

namespace Melraria.Compression.Compressors
{
    internal class Lz4Compressor : ICompressor
    {
        /// <summary>
        /// These eight bytes and the 4-byte length make up the 12 header bytes that Decompress
        /// skips.
        /// </summary>
        private readonly byte[] _magicNumber = UTF8Encoding.UTF8.GetBytes("mozLz40\0");
        private const string NullInputDataMsg = "Input data is null or size is 0";
        private const string NullEncodedDataMsg = "encoded data is null or size is 0";
        private const string FailedToDecodeMsg = "Failed to decode";

        public CompressionResult Compress(string input)
        {
            try
            {
                // This throw lands in the catch below and comes back as a failed
                // CompressionResult.
                if (string.IsNullOrEmpty(input))
                    throw new ArgumentException(NullInputDataMsg);

                var content = Encoding.UTF8.GetBytes(input);
                var output = LZ4Codec.Encode(content, 0, content.Length);

                // The order matters: Decompress expects the length at offset 8 and compressed data
                // from offset 12.
                var temp = new List<byte>();
                temp.AddRange(_magicNumber);
                temp.AddRange(GetContentLenghtInfo(content.Length));
                temp.AddRange(output);

                return new CompressionResult(temp.ToArray());
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
                return new CompressionResult(e);
            }
        }

        public DecompressionResult Decompress(byte[] input)
        {
            // input is not null or empty
            if (input == null ||
                input.Length == 0)
                return new DecompressionResult(String.Empty, new ArgumentException(NullEncodedDataMsg));

            // For input of 12 bytes or fewer, GetPartialArray returns a zero-filled array as long
            // as the whole input instead of throwing.
            var encodedData = GetPartialArray(input, 12);

            // With 12 bytes or fewer the output buffer is empty, so no positive length can come
            // back and the call ends as a failure.
            try
            {
                // The output buffer takes the original length stored in the header.
                var output = new byte[input.Length > 12 ? BitConverter.ToInt32(input, _magicNumber.Length) : 0];

                // actual uncompressed lenght is the number return from decompress operation
                var uncompressedLenght = LZ4Codec.Decode(encodedData, 0, encodedData.Length, output, 0, output.Length);

                byte[] arrayReturn;

                // verify there was no problem during decompression
                if (uncompressedLenght > 0)
                {
                    // Copies only the bytes the decoder actually wrote, even if the buffer sized
                    // from the header is larger.
                    arrayReturn = new byte[uncompressedLenght];
                    Array.Copy(output, arrayReturn, uncompressedLenght);
                }
                else
                {
                    // Caught below, like anything thrown by BitConverter or the codec, and
                    // returned as a failed DecompressionResult.
                    throw new InvalidOperationException(FailedToDecodeMsg);
                }
                return new DecompressionResult(Encoding.UTF8.GetString(arrayReturn));
            }
            catch (Exception e)
            {
                return new DecompressionResult(e);
            }
        }

        /// <summary>
        /// Returns the tail of originalArray starting at startIndex. For example, a 20-byte input
        /// with startIndex 12 gives the 8 bytes at indexes 12 to 19. A negative index, or one at or
        /// past the end, gives a zero-filled array the length of the whole input, never null.
        /// </summary>
        protected byte[] GetPartialArray(byte[] originalArray, int startIndex)
        {
            if (originalArray.Length < startIndex)
                return new byte[originalArray.Length];

            // if start index is negative or bigger than the actual length of array itself
            if (startIndex < 0 ||
                 startIndex > (originalArray.Length - 1))
                return new byte[originalArray.Length];

            var partialArray = new byte[originalArray.Length - startIndex];

            for (var i = 0; i<(originalArray.Length - startIndex); i++)
            {
                partialArray[i] = originalArray[i + startIndex];
            }

            return partialArray;
        }

        /// <summary>
        /// Each cast keeps only the low 8 bits of its quotient. Decompress reads the bytes back
        /// with BitConverter.ToInt32, which uses the machine's byte order.
        /// </summary>
        protected byte[] GetContentLenghtInfo(int contentLength)
        {
            byte[] buffer = new byte[4];
            // Little-endian bytes, e.g. 70000 gives 0x70, 0x11, 0x01, 0x00.
            buffer[0] = (byte) contentLength;
            buffer[1] = (byte) (contentLength/256);
            buffer[2] = (byte) (contentLength/65536);
            buffer[3] = (byte) (contentLength/16777216);

            return buffer;
        }
    }
}
