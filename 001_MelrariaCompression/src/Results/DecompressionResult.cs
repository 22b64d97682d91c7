/*
 * Holds either the decompressed text or the exception that stopped decompression. HasSucceeded
 * checks only ExceptionThrown and ignores Content.
 */
using System;

namespace Melraria.Compression.Results
{
    public class DecompressionResult
    {
        public string       Content         { get; set; }

        public Exception    ExceptionThrown { get; set; }

        public bool         HasSucceeded    => ExceptionThrown == null;

        public DecompressionResult(string content, Exception exceptionThrown)
        {
            Content = content;
            ExceptionThrown = exceptionThrown;
        }

        public DecompressionResult(string content)
        {
            Content = content;
            ExceptionThrown = null;
        }

        public DecompressionResult(Exception exceptionThrown)
        {
            // An empty string rather than null, the same value Lz4Compressor passes when its input
            // is null or empty.
            Content = string.Empty;
            ExceptionThrown = exceptionThrown;
        }
    }
}
